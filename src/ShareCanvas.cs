/*
 * Inspector references to the share image's score text and skin image.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShareCanvas : MonoBehaviour {

    public Text ScoreText;
    public Image Skin;
}
