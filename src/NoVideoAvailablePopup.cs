/*
 * Shows a popup that freezes game time while it is on screen and closes by popping itself off the
 * menu chain.
 */
using BrataRen.Framework.Bridge;
using UnityEngine;
using UnityEngine.UI;

public class NoVideoAvailablePopup : MenuSystem.Menu
{
    public Button CloseButton;

    // Use this for initialization
    void Awake()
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

    #region implemented abstract members of Menu

    internal override void OnMenuWillAppear()
    {
        base.OnMenuWillAppear();
    }

    internal override void OnMenuDidAppear()
    {
        base.OnMenuDidAppear();
        // Game time is stopped once the popup is fully shown.
        Time.timeScale = 0;
    }

    internal override void Present(System.Action onComplete)
    {
        onComplete();
    }

    internal override void OnMenuDidDisappear()
    {
        base.OnMenuDidDisappear();
        // Time runs again once the popup has gone, after Pop.
        Time.timeScale = 1;
    }

    #endregion
}
