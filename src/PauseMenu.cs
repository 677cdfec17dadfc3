/*
 * Pause overlay that freezes game time while it is shown and offers resume, an SFX toggle, home
 * and credits. Buttons are wired in Awake and unwired in OnDestroy. Most actions play a tap sound,
 * and most also send a UI analytics event keyed by "type". Time.timeScale goes to 0 once the menu
 * has appeared and back to 1 once it has gone, so gameplay stays stopped for the menu's whole life
 * on screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BrataRen.Framework.SceneAttach;

public class PauseMenu : MenuSystem.Menu
{
    public Text ScoreText;
    public Text UserIDText;
    public Button ResumeButton;
    public Button SoundButton;
    public Button HomeButton;
    public Button AboutUsButton;
    public ToggleSprites SoundSprites;

    private void Awake()
    {
        ResumeButton.onClick.AddListener(OnResumeButton);
        SoundButton.onClick.AddListener(OnSoundButton);
        HomeButton.onClick.AddListener(OnHomeButton);
        AboutUsButton.onClick.AddListener(OnAboutUs);
    }
    
    void Start()
    {
        UpdateUI();
        
        // Shown once in Start; it is not refreshed on later appearances.
        UserIDText.text = GameServices.GetUserService().GetUserID ().ToString ();
    }
    
    public void OnSoundButton()
    {
        // The tap plays before the toggle runs, under the old setting.
        GameServices.GetAudio().PlayTEffectType(Effect.UI_TAP);
        ToggleSound(SettingsType.SFX);
        UpdateUI();
    }
    
    public void OnHomeButton()
    {
        GameServices.GetAudio().PlayTEffectType(Effect.UI_TAP);
        Main.GetInstance().OnHomeButton();
    }
    
    public void OnResumeButton()
    {
        SendUIEvent("resume");
        GameServices.GetAudio().PlayTEffectType(Effect.UI_TAP);
        _menuManager.Pop();
    }

    private void OnAboutUs()
    {
        SendUIEvent("aboutus");
        _menuManager.PresentMenu(MenuSystem.MenuType.Credits);
    }
    
    private void ToggleSound (SettingsType type)
    {
        // Reads the SFX flag with true as default, so on a fresh install sound starts on and the
        // first tap turns it off.
        bool isSet = GameServices.GetDB().GetBool (type, true);
        GameServices.GetDB().SetBool (type, !isSet, true);
        
        if(isSet){
            SendUIEvent("sound_off");
        }else{
            SendUIEvent("sound_on");
            // A tap plays only on the switch to on.
            GameServices.GetAudio().PlayTEffectType(Effect.UI_TAP);
        }
    }
    
    public void SendUIEvent (string str)
    {
        var parameters = new Dictionary<string, string> {
            { "type", str }
        };

        GameServices.GetAnalytics().TrackEvent(GameConfig.ANALYTICS__UI, parameters);    
    }

    private void UpdateUI()
    {
        // The icon is the first child of SoundButton, and its sprite follows the stored SFX flag.
        Image image = SoundButton.transform.GetChild(0).GetComponent<Image>();
        image.sprite = GameServices.GetDB().GetBool (SettingsType.SFX, true) ? SoundSprites.onSprite : SoundSprites.offSprite;
    }

    #region implemented abstract members of Menu

    internal override void OnMenuWillAppear ()
    {
        base.OnMenuWillAppear ();
        UpdateUI();
    }

    internal override void OnMenuDidAppear ()
    {
        base.OnMenuDidAppear ();
        // Stops time-scaled motion while the menu is up.
        Time.timeScale = 0;
    }

    internal override void Present (Action onComplete)
    {
        // There is no transition, so the menu completes at once.
        onComplete ();
    }

    internal override void OnMenuDidDisappear ()
    {
        base.OnMenuDidDisappear ();
        Time.timeScale = 1;
    }

    private void OnDestroy() 
    {
        ResumeButton.onClick.RemoveListener(OnResumeButton);
        SoundButton.onClick.RemoveListener(OnSoundButton);
        HomeButton.onClick.RemoveListener(OnHomeButton);
        AboutUsButton.onClick.RemoveListener(OnAboutUs);
    }

    #endregion
}
