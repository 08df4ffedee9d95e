/*
 * Creates the game's UI widgets and keeps pools of disposed components, keyed by pool type. Atlas
 * images, images, labels and inputs go through place, which sets their location and, only when a
 * size is given, their dimensions. Buttons, check boxes and progress bars take their size in their
 * constructors and are moved by setting their root's localPosition. createUIEffect is the only
 * factory that uses the pools: it reuses a UIEffect that UIComponent.dispose returned through
 * returnPool, or builds a new one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Creates UI components under a parent at local x, y, and keeps the component pools.</summary>
public class UICreate
{
    /// <summary>
    /// One list per pool type, shared by all callers; returnPool adds entries and only takePool
    /// removes them.
    /// </summary>
    private static Dictionary<Type, List<UIComponent>> pools = new Dictionary<Type, List<UIComponent>>();

    public static void returnPool(UIComponent c)
    {
        List<UIComponent> list;
        if (!pools.TryGetValue(c.getPoolType(), out list)) pools[c.getPoolType()] = list = new List<UIComponent>();
        // The Contains check keeps a component that is disposed twice from being pooled twice and
        // handed to two callers.
        if (!list.Contains(c)) list.Add(c);
    }

    /// <summary>A pooled component moved under parent, or null; ones whose objects were destroyed are dropped.</summary>
    private static UIComponent takePool(Type t, GameObject parent)
    {
        List<UIComponent> list;
        if (!pools.TryGetValue(t, out list)) return null;
        while (list.Count > 0)
        {
            // Takes from the end, so the most recently returned component is reused first.
            UIComponent c = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
            // A component whose root was destroyed compares equal to null under Unity's ==
            // operator, so it is dropped and the search goes on.
            if (c.mainContent == null) continue;
            // Undoes dispose: the component is put under the new parent, keeping its local values,
            // reset to the parent's origin and shown again.
            c.mainContent.transform.SetParent(parent.transform, false);
            c.mainContent.transform.localPosition = Vector3.zero;
            c.mainContent.SetActive(true);
            return c;
        }
        return null;
    }

    private static T place<T>(T c, int x, int y, int width, int height) where T : SimpleComponent
    {
        c.setLocation(x, y);
        // 0 x 0 keeps the widget's own size.
        if (width > 0 || height > 0) c.SetDimensions(width, height);
        return c;
    }

    public static GameObject createGameObject(GameObject parent, float x, float y, float z)
    {
        GameObject go = new GameObject("GameObject");
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    public static AtlasImage createUIAtlasImage(GameObject parent, string atlas, string spriteName, int x, int y, int width, int height)
    {
        return place(new AtlasImage(parent, atlas, spriteName), x, y, width, height);
    }

    public static Image createImage(GameObject parent, string url, int x, int y, int width, int height)
    {
        return place(new Image(parent, url), x, y, width, height);
    }

    public static TextField createLabel(GameObject parent, string text, int x, int y, int width, int height, int fontSize)
    {
        return place(new TextField(parent, text, fontSize), x, y, width, height);
    }

    public static TextInput createInput(GameObject parent, string text, int x, int y, int width, int height, int fontSize)
    {
        return place(new TextInput(parent, text, fontSize), x, y, width, height);
    }

    public static Button createButton(GameObject parent, string text, int x, int y, int width, int height)
    {
        Button b = new Button(parent, text, width, height);
        b.mainContent.transform.localPosition = new Vector3(x, y, 0);
        return b;
    }

    public static CheckBox createCheckBox(GameObject parent, string text, int x, int y, int width, int height)
    {
        CheckBox c = new CheckBox(parent, text, width, height);
        c.mainContent.transform.localPosition = new Vector3(x, y, 0);
        return c;
    }

    public static ProgressBar createProgressBar(GameObject parent, string bgAtlas, string bgSprite, string barAtlas, string barSprite, int x, int y, int width, int height)
    {
        ProgressBar pb = new ProgressBar(parent, bgAtlas, bgSprite, barAtlas, barSprite, width, height);
        pb.mainContent.transform.localPosition = new Vector3(x, y, 0);
        return pb;
    }

    public static UIEffect createUIEffect(GameObject parent)
    {
        // takePool returns null when no live UIEffect is pooled, and a new one is built then.
        UIEffect e = takePool(typeof(UIEffect), parent) as UIEffect;
        return e != null ? e : new UIEffect(parent);
    }
}
