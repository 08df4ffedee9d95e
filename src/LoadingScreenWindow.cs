/*
 * Shows a loading tip and a "current/total" count on a window with no background, no close button
 * and no modal mode.
 */
using UnityEngine;

/// <summary>The loading screen: shows a LoadingScreenData's tip and current/total.</summary>
public class LoadingScreenWindow : Window
{
    private TextField txtTip;
    private TextField txtProgress;

    public LoadingScreenWindow()
    {
        _showBg = false;
        _showClose = false;
        _isModel = false;
    }

    protected override void buildShowItem()
    {
        base.buildShowItem();
        // The tip label sits 250 units below the content origin, and the count label 40 units
        // lower in a narrower box.
        txtTip = UICreate.createLabel(content, "", 0, -250, 800, 30, 22);
        txtProgress = UICreate.createLabel(content, "", 0, -290, 200, 30, 22);
    }

    protected override void doShowData(object val)
    {
        LoadingScreenData d = val as LoadingScreenData;
        // Any value that is not LoadingScreenData leaves both labels unchanged.
        if (d == null) return;
        txtTip.text = d.tip;
        // For example, current 3 and total 10 show as "3/10".
        txtProgress.text = d.current + "/" + d.total;
    }
}
