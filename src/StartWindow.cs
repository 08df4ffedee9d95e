using UnityEngine;

/// <summary>
/// The start screen, opened after the first configs: the start button enters the game
/// (NoServerUtil.enterGame) and hides the window, the notice button opens AnnouncementWindow.
/// </summary>
public class StartWindow : Window
{
    public StartWindow()
    {
        _showBg = false;
        _showClose = false;
        _isModel = false;
    }

    protected override void buildShowItem()
    {
        base.buildShowItem();
        UICreate.createUIAtlasImage(content, "login", "startBtn", 0, -200, 240, 70).addClickFuntion(onStart);
        UICreate.createLabel(content, LanUtil.getValue(105031), 0, -200, 240, 30, 28).setDepth(1);
        UICreate.createUIAtlasImage(content, "login", "noticeBtn", 400, 250, 120, 50).addClickFuntion(onNotice);
        UICreate.createLabel(content, LanUtil.getValue(123604), 400, 250, 120, 30, 22).setDepth(1);
    }

    private void onStart(GameObject go)
    {
        hide();
        NoServerUtil.enterGame();
    }

    private void onNotice(GameObject go)
    {
        MsgUtil.callFunc("WIN_SHOW_HIDE", WinParam.getWinParam("AnnouncementWindow", WinParam.ACTION_OPEN));
    }
}
