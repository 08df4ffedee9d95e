/*
 * Shows a non-modal announcement popup. buildShowItem lays out a close button, a click mask, a
 * background image, a title, a confirm button and a vertically dragged text area whose label
 * starts with a fallback text. doShowData either puts the given value's string into that label or,
 * when given null, requests the notice as JSON from the configured center server, passing channel,
 * server sign and program version as query values. initContent writes the reply's content into the
 * label or the fallback, then returns the loaded resource.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.game.manager;



public class AnnouncementWindow : Window
{
    private TextField txtContent;
    private AtlasImage sureBtn;
    private DragContainer dragContainer;
    /// <summary>
    /// Fixes the size and clears the base flags for background, close button and modal mode;
    /// buildShowItem adds its own close button and mask.
    /// </summary>
    public AnnouncementWindow()
    {
        winWidth = 1006;
        winHeight = 579;
        _showBg = false;
        _showClose = false;
        _isModel = false;
    }

    protected override void buildShowItem()
    {
        base.buildShowItem();
        btnClose = UICreate.createUIAtlasImage(content, "login", "announcementCloseBtn", 0, 0, 0, 0);
        btnClose.SetDimensions(53, 48);
        btnClose.addClickFuntion(onClose);
        // With the 1006 by 579 size this gives (425, 219), as integer division halves 579 to 289.
        btnClose.setLocation(winWidth / 2 - 78,winHeight/2 -70);
        btnClose.depth = 3;

        maskBg = UICreate.createUIAtlasImage(content, "login", "announcementBlackBg", 0, 0, 0, 0);
        maskBg.setDepth(-10);
        // A 4000 by 4000 image at the lowest depth (-10) covering the area around the panel; its
        // clicks go to OnWindowPress.
        maskBg.SetDimensions(4000, 4000);
        maskBg.alpha = maskBgAlpha;
        maskBg.addClickFuntion(OnWindowPress);

        Image bg = UICreate.createImage(content, "/images/loading/announcementWindowBg.png", 0, 0, 0, 0);
        bg.setDepth(-1);

        TextField title = UICreate.createLabel(content, LanUtil.getValue(123604), 3, winHeight / 2 - 70, 300, 30, 28);
        title.setDepth(2);
        title.pivot = UIWidget.Pivot.Center;
        title.color = new Color(0.24705882f, 0.38039216f, 0.5019608f, 1f);

        // Sits at y = -289 + 76 = -213, near the bottom edge, and closes the window like the close
        // button.
        sureBtn = UICreate.createUIAtlasImage(content, "login", "announcementSureBtn", 3, -winHeight / 2 + 76, 155, 55);
        sureBtn.addClickFuntion(onClose);
        sureBtn.setDepth(1);
        TextField txtSureBtn = UICreate.createLabel(content, LanUtil.getValue(123606), 3, -winHeight / 2 + 76, 200, 30, 26);
        txtSureBtn.setDepth(2);
        txtSureBtn.pivot = UIWidget.Pivot.Center;
        txtSureBtn.color = new Color(0.45490196f, 0.17254902f, 0f, 1f);

        dragContainer = new DragContainer(content, new Vector4(3, 8, 880, 350), DragContainer.Vertical);


        // Anchored top-left at (-430, 175) inside the 880 by 350 drag area; ResizeHeight lets the
        // label grow with its text so long notices scroll rather than being cut off.
        txtContent = UICreate.createLabel(dragContainer.container, "", 0, 0, 100, 30, 20);
        txtContent.SetDimensions(870, 350);
        txtContent.overflowMethod = UILabel.Overflow.ResizeHeight;
        txtContent.pivot = UIWidget.Pivot.TopLeft;
        txtContent.setLocation(-430, 175, 0);
        txtContent.fontSize = 24;
        txtContent.spacingY = 5;
        txtContent.text = LanUtil.getValue(123605);


    }


    protected override void doShowData(object val)
    {
        base.doShowData(val);

        if (val != null)
        {
            string contentText = val.ToString();
            txtContent.text = contentText;
            // Re-measures the drag container against the new label height, as initContent also
            // does.
            dragContainer.resetSize();
        }
        else
        {
            string notice_url = "http://" + ServerConfig.center_server + "/hhsy/center/api.php?r=notice&channel=" + ServerConfig.channel + "&server=" + ServerConfig.sign + "&version=" + Version.PROGRAM_VERSION;
            // The reply arrives in initContent; until then the fallback text from buildShowItem
            // stays shown.
            LoadManager.getInstance().LoadJson(notice_url, new DownCompleteDelegate(initContent), null, null, null, 300);
        }
    }

    private void initContent(LoadRequest lr, object paramObj)
    {
        JsonLoadParam jlp = LoadManager.getInstance().getResource(lr, "annou") as JsonLoadParam;
        Dictionary<string, object> dic = jlp.jsonObj;
        // A reply without the content key shows the fallback text as well.
        if (dic != null && dic.ContainsKey("content") && dic["content"] != null)
        {
            // Wraps the server text in an inline colour tag closed by [-], so the colour covers
            // only this text.
            txtContent.text = "[192e41]" + dic["content"].ToString() + "[-]";
        }
        else
        {
            txtContent.text = LanUtil.getValue(123605);
        }
        dragContainer.resetSize();
        LoadManager.getInstance().returnResource(jlp, "annou");
    }

    private void onBtnClick(GameObject go)
    {
        Debug.Log("onBtnClick");
    }
}
