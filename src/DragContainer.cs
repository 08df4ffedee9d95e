using System;
using UnityEngine;

/// <summary>
/// A scroll area rect (x, y, w, h) under parent: content goes in container, which a drag moves
/// along the direction within the bounds resetSize measures.
/// </summary>
public class DragContainer
{
    public const int Horizontal = 1;
    public const int Vertical = 2;

    public GameObject container;
    private Vector4 rect;
    private int direction;
    private float range;

    public DragContainer(GameObject parent, Vector4 rect, int direction)
    {
        this.rect = rect;
        this.direction = direction;
        GameObject root = UICreate.createGameObject(parent, rect.x, rect.y, 0);
        root.name = "DragContainer";
        root.AddComponent<UIPanel>();
        root.AddComponent<UIWidget>().SetDimensions((int)rect.z, (int)rect.w);
        UIEventListener.Get(root).onDrag = onDrag;
        container = UICreate.createGameObject(root, 0, 0, 0);
        container.name = "container";
    }

    /// <summary>Measures the content against the view and goes back to the start.</summary>
    public void resetSize()
    {
        float size = 0;
        foreach (UIWidget w in container.GetComponentsInChildren<UIWidget>())
            size = Math.Max(size, direction == Horizontal ? w.width : w.height);
        range = Math.Max(0, size - (direction == Horizontal ? rect.z : rect.w));
        container.transform.localPosition = Vector3.zero;
    }

    private void onDrag(GameObject go, Vector2 delta)
    {
        Vector3 p = container.transform.localPosition;
        if (direction == Horizontal) p.x = Math.Clamp(p.x + delta.x, -range, 0);
        else p.y = Math.Clamp(p.y + delta.y, 0, range);
        container.transform.localPosition = p;
    }
}
