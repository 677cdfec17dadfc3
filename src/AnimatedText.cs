/*
 * Animates a UI Text's number toward a new integer with an eased tween, starting from whatever
 * integer the text shows now.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimatedText : MonoBehaviour {
  Text animatedText;
  int targetValue;
  [SerializeField]
  float animDuration = 0.5f;

  void Start() {
    animatedText = this.gameObject.GetComponent<Text>();
  }

  public void SetInt(int value) {
    targetValue = value;
    LeanTween.value(
      this.gameObject,
      int.Parse(animatedText.text),
      value,
      animDuration
    ).setEase(LeanTweenType.easeInOutQuad).setOnUpdate( (float val) => {
      int current = int.Parse(animatedText.text);
      // A tween writes only while moving toward both its own value and the latest target, so an
      // older tween going the other way stops overwriting.
      if (value > current && targetValue > current) {
        this.animatedText.text = ((int) val).ToString();
      } else if (value < current && targetValue < current) {
        this.animatedText.text = ((int) val).ToString();
      }
    });
  }
}
