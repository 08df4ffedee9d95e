using UnityEngine;

/// <summary>The blob shadow under a player.</summary>
public class ShadowSprite
{
    private GameObject go = new GameObject("shadow");

    public ShadowSprite(GameObject parent)
    {
        // Child of the player's root, so it follows and is destroyed with it.
        go.transform.parent = parent.transform;
    }

    public void setEnable(bool value)
    {
        go.SetActive(value);
    }
}
