/*
 * Popup menu whose only control is a close button. It plays a tap sound and pops the menu, and it
 * appears at once with no transition.
 */
using System;
using MenuSystem;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class CustomPopupMenu : Menu
{
	public Button CloseButton;

	/// <summary>
	/// The listener is added in Awake and removed in OnDestroy, so the two stay paired.
	/// </summary>
	private void Awake()
	{
		CloseButton.onClick.AddListener(OnClose);
	}

	void OnDestroy()
	{
		CloseButton.onClick.RemoveListener(OnClose);
	}

	public void OnClose()
	{
		GameServices.GetAudio().PlayTEffectType(Effect.UI_TAP);
		_menuManager.Pop();
	}

	internal override void OnMenuWillAppear()
	{
		base.OnMenuWillAppear();
	}

	internal override void OnMenuWillDisappear()
	{
		base.OnMenuWillDisappear();
	}

	internal override void Present(Action onComplete)
	{
		onComplete();
	}
}
