/*
 * Holds a pack number, inspector-assigned buttons and a time text, plus a dark grey color.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelPack : MonoBehaviour
{
    private int levelPack;
    [SerializeField] private Button[] buttons;
    [SerializeField] private Text remainingTimeText;
    
    private Color greyColor = new Color32(57, 55, 47, 255); // 0x39372FFF
}
