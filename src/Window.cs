using UnityEngine;

/// <summary>
/// A window under the UI Root container. The window manager builds it on its first show
/// (buildShowItem) and hands each show's data to doShowData. By default it has a modal mask that
/// closes it when clicked, a background and a close button.
/// </summary>
public class Window : UIComponent
{
    protected int winWidth = 800;
    protected int winHeight = 600;
    protected bool _showBg = true;
    protected bool _showClose = true;
    protected bool _isModel = true;
    protected float maskBgAlpha = 0.5f;
    protected AtlasImage btnClose;
    protected AtlasImage maskBg;

    public bool isShow { get { return mainContent != null && mainContent.activeSelf; } }

    protected override void buildShowItem()
    {
        parent = ContainerUtil.getConainer("UI Root");
        base.buildShowItem();
        if (_isModel)
        {
            maskBg = UICreate.createUIAtlasImage(content, "common", "maskBg", 0, 0, 4000, 4000);
            maskBg.setDepth(-10);
            maskBg.alpha = maskBgAlpha;
            maskBg.addClickFuntion(OnWindowPress);
        }
        if (_showBg) UICreate.createUIAtlasImage(content, "common", "windowBg", 0, 0, winWidth, winHeight).setDepth(-1);
        if (_showClose)
        {
            btnClose = UICreate.createUIAtlasImage(content, "common", "closeBtn", winWidth / 2 - 30, winHeight / 2 - 30, 0, 0);
            btnClose.addClickFuntion(onClose);
        }
    }

    protected virtual void doShowData(object val) { }

    public void show(object data)
    {
        if (mainContent == null) buildShowItem();
        mainContent.SetActive(true);
        doShowData(data);
    }

    public void hide()
    {
        if (mainContent != null) mainContent.SetActive(false);
    }

    public void onClose(GameObject go)
    {
        hide();
    }

    public void OnWindowPress(GameObject go)
    {
        hide();
    }
}
