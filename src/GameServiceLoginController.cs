/*
 * Asks the platform game service to authenticate once at start and sets the button image to the
 * Google Play sprite.
 */
using UnityEngine;
using UnityEngine.UI;



public class GameServiceLoginController : MonoBehaviour
{
	[SerializeField]
	private Sprite _googlePlayIcon;
	[SerializeField]
	private Sprite _gameCenterIcon;

	[SerializeField]
	private Image _buttonImage;


	private void Start ()
	{
		GameServices.GetGameService().Authenticate();
		_buttonImage.sprite = _googlePlayIcon;
	}
}
