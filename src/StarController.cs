/*
 * Greys all three star images, then colours the first starCount gold, so a value of 2 shows two
 * earned stars.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarController : MonoBehaviour 
{
	[SerializeField]
	private	Image[]	StarImages;

	Color successColor = new Color32(216, 156, 46, 255);
	Color disableColor = new Color32(186, 182, 175, 255);

	public void SetStar ( int starCount )
	{
		for(int i = 0; i<3; i++)
		{
			StarImages[i].color = disableColor;
		}

		for(int j = 0; j<starCount; j++)
		{
			StarImages[j].color = successColor;
		}
	}
}
