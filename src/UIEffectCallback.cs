/// <summary>Called by a UIEffect once its model is loaded and set up.</summary>
public delegate void UIEffectCallback(UIEffect effect);
