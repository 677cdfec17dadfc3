using UnityEngine;

/// <summary>
/// The on and off icons of a toggle button, set in the inspector.
/// </summary>
[System.Serializable]
public class ToggleSprites
{
    public Sprite onSprite;
    public Sprite offSprite;
}
