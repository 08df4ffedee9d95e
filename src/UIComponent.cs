using System;
using UnityEngine;

/// <summary>
/// Base of the UI wrappers. buildShowItem creates mainContent, the component's root, under the
/// parent; a component whose getPoolType is not null goes back to its pool on dispose.
/// </summary>
public class UIComponent
{
    protected GameObject parent;
    private GameObject _mainContent;
    public GameObject mainContent { get { return _mainContent; } }
    protected GameObject content { get { return _mainContent; } }

    public UIComponent() { }

    public UIComponent(GameObject go)
    {
        parent = go;
    }

    protected virtual void buildShowItem()
    {
        _mainContent = new GameObject(GetType().Name);
        if (parent != null) _mainContent.transform.SetParent(parent.transform, false);
    }

    public virtual void setGray(bool val) { }

    public void setSacle(float x, float y, float z)
    {
        _mainContent.transform.localScale = new Vector3(x, y, z);
    }

    public virtual Type getPoolType()
    {
        return null;
    }

    public virtual void doWhenReturnPool() { }

    /// <summary>Pooled components are hidden and kept for UICreate; others are destroyed.</summary>
    public void dispose()
    {
        if (getPoolType() == null)
        {
            GameObject.Destroy(_mainContent);
            return;
        }
        doWhenReturnPool();
        _mainContent.SetActive(false);
        UICreate.returnPool(this);
    }
}
