/*
 * Shows a credits text that scrolls upward every frame until it reaches a fixed height. Closing by
 * button or back key puts the label back at its start height and pops the menu.
 */
using System;
using MenuSystem;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class CreditsMenu : Menu
{

	public Image Background;
	public Button CloseButton;
	public Text label;
	
	/// <summary>
	/// The label position is driven by hand. It starts at zero because the field is never
	/// initialised.
	/// </summary>
	private Vector3 labelPos;

	private string creditsText = @"Aaron Vale
Bella Stone
Carl Brook
Dana Frost
Eli Marsh
Fay Holm
Gus Reed
Hana Quill
Ivo Lark
Jana Pike
Kai Dorne
Lena Moss
Milo Fenn
Nia Crest
Otto Wren
Pia Thorne
Quinn Ashby
Rita Vane
Sam Harlow
Tess Rowe
Uli Brand
Vera Knoll
Wes Calder
Xena Flint
Yuri Dale
Zoe Hart
Abe Linton
Bree Colby
Cy Norland
Dee Ramsey
Ezra Penn
Flo Garret
Gil Hanley
Hope Ridley
Ian Mercer
Joy Tallis
Kit Bramble
Lou Fairfax
Max Wilde (Intern)


Example Studio 2016
http://studio.example
http://game.example
https://facebook.com/ExamplePuzzleGame
https://twitter.com/ExamplePuzzleGame
https://instagram.com/ExamplePuzzleGame
bitly.com/ExampleYouTube






Touch the screen to return";
	
	public CreditsMenu()
	{
	}

	//
	// Start is called just before any of the
	// Update methods is called the first time.
	//
	private void Start()
	{
		CloseButton.onClick.AddListener(onClose);
		
		label.text = creditsText;
	}

	private void Update()
	{
		// Scrolling stops once y reaches 3900 local units.
		if (labelPos.y < 3900)
		{
			// The step scales with screen height. A 1920-pixel screen moves about 4 units per
			// frame, so the speed depends on frame rate.
			labelPos.y += (Screen.height * 0.07f) * 0.03f;
			label.transform.localPosition = labelPos;
		}
	}
	
	private void onClose()
	{
		// Resets the label to y = 50 so the next opening scrolls from there.
		labelPos.y = 50f;
		label.transform.localPosition = labelPos;
		_menuManager.Pop();
	}

	internal override void Present(Action onComplete)
	{
		onComplete();
	}
	internal override void OnMenuWillAppear()
	{
		base.OnMenuWillAppear();
	}
	internal override void OnMenuWillDisappear()
	{
		base.OnMenuWillDisappear();
	}

	internal override bool HandleBackButton()
	{
		labelPos.y = 50f;
		label.transform.localPosition = labelPos;
		_menuManager.Pop();
		
		return true;
	}

}
