using UnityEngine;

/// <summary>A text entry field: a label whose text the player edits.</summary>
public class TextInput : TextField
{
    public TextInput(GameObject parent, string text, int fontSize) : base(parent, text, fontSize) { }
}
