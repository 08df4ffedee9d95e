using UnityEngine;

/// <summary>A check box: a box sprite (the style) with its label.</summary>
public class CheckBox : Button
{
    public CheckBox(GameObject parent, string text, int width, int height) : base(parent, text, width, height) { }
}
