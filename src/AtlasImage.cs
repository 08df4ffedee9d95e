/*
 * Wraps an atlas UISprite and splits NGUI's single press callback into two handler chains: a press
 * (state true) runs the click handlers and a release runs the mouse-up ones.
 */
using UnityEngine;

/// <summary>
/// A sprite from an atlas. Click handlers run on press, mouse-up handlers on release.
/// </summary>
public class AtlasImage : SimpleComponent
{
    private UIEventListener.VoidDelegate clickFn;
    private UIEventListener.VoidDelegate upFn;

    public AtlasImage(GameObject parent, string atlas, string spriteName) : base(parent)
    {
        buildShowItem();
        if (spriteName != null) mainContent.name = spriteName;
        UISprite s = mainContent.AddComponent<UISprite>();
        s.atlasName = atlas;
        s.spriteName = spriteName;
        widget = s;
        // Only onPress is set, so Program's click fires both chains, press then release.
        UIEventListener.Get(mainContent).onPress = onPress;
    }

    private void onPress(GameObject go, bool state)
    {
        UIEventListener.VoidDelegate fn = state ? clickFn : upFn;
        if (fn != null) fn(go);
    }

    /// <summary>
    /// Delegates combine, so a handler added twice runs twice.
    /// </summary>
    public void addClickFuntion(UIEventListener.VoidDelegate fn) { clickFn += fn; }
    public void addMouseUpFuntion(UIEventListener.VoidDelegate fn) { upFn += fn; }
    public void removeClickFuntion(UIEventListener.VoidDelegate fn) { clickFn -= fn; }
    public void removeMouseUpFuntion(UIEventListener.VoidDelegate fn) { upFn -= fn; }

    public void clearListener()
    {
        clickFn = null;
        upFn = null;
    }
}
