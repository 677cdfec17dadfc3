/*
 * Shows a screenshot received through the SHARE_SCREEN event and hands it to the native share
 * call. The event listener lives from Awake to OnDestroy, so the image is set whenever the event
 * fires while the object exists. The share button sends whatever texture the image's sprite holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using BrataRen.Framework.SceneAttach;
using BrataRen.Framework.Bridge;

public class ShareScreenMenu : MenuSystem.Menu
{
    public Button ShareButton;
    public Button CloseButton;

    public Image shareImage;

    private void Awake()
    {
        ShareButton.onClick.AddListener(OnShareButton);
        CloseButton.onClick.AddListener(OnCloseButton);

        EventBridge<GameEvent>.AddListener(GameEvent.SHARE_SCREEN, ShareScreenReady);
    }

    private void ShareScreenReady(Dictionary<string, object> parameters)
    {
        // parameters must hold a Texture2D under "texture"; the sprite covers the whole texture
        // with a centre pivot.
        Texture2D scr = ((Texture2D)parameters["texture"]);
        shareImage.sprite = Sprite.Create(scr, new Rect(0,0, scr.width, scr.height),Vector2.one * .5f);
    }
    
    private void OnShareButton()
    {
        SendUIEvent("share");

        GameServices.GetAudio().PlayTEffectType(Effect.UI_TAP);
        // Shares the current sprite's texture, so the screenshot must have arrived first.
        Texture2D texture = shareImage.sprite.texture;
        NativeShare.ShareImage(texture);
    }

    private void OnCloseButton()
    {
        SendUIEvent("close_share");

        GameServices.GetAudio().PlayTEffectType(Effect.UI_TAP);
        // Closing pops this menu; the back button instead goes to the main menu.
        _menuManager.Pop();
    }

    public void SendUIEvent (string str)
    {
        var parameters = new Dictionary<string, string> {
            { "type", str }
        };
        
        GameServices.GetAnalytics().TrackEvent(GameConfig.ANALYTICS__UI, parameters);
    }

    internal override void OnMenuWillAppear ()
    {
        base.OnMenuWillAppear ();
    }

    internal override void OnMenuDidAppear ()
    {
        base.OnMenuDidAppear ();
    }

    internal override void Present (Action onComplete)
	{
		onComplete ();
	}

    internal override void OnMenuDidDisappear ()
    {
        base.OnMenuDidDisappear ();
    }

    private void OnDestroy() 
    {
        ShareButton.onClick.RemoveListener(OnShareButton);
        CloseButton.onClick.RemoveListener(OnCloseButton);

        EventBridge<GameEvent>.RemoveListener(GameEvent.SHARE_SCREEN, ShareScreenReady);
    }

    internal override bool HandleBackButton ()
    {
        // Back presents the main menu rather than popping, and returning true reports the press as
        // handled.
        _menuManager.PresentMenu (MenuSystem.MenuType.Main);
        return true;
    }
}
