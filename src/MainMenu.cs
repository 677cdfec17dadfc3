/*
 * Runs the home screen: it shows the score, high score and star count, and sends each button tap
 * to a game service, another menu or an analytics event. Values are written from the UI pool when
 * the menu appears, then kept current by Entitas group listeners that Start subscribes and
 * OnDestroy removes. Purchase and restore flows show the loading circle, wait for the store
 * callback, then present the custom popup and fill its text and icon. A rewarded video adds stars,
 * then raises an event that drives a timed star animation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Entitas;
using BrataRen.Framework.Bridge;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.Settings;
using BrataRen.Framework.Services.StoreSystem;
using MenuSystem;
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : Menu
{
    public GameObject GameName;
    public Button PlayButton;
    public Button RateButton;
    public Button LeaderBoardButton;
    public Button SoundButton;
    public Button HighScoreShareButton;
    public Button ScoreShareButton;
    public Button RewardedVideoButton;
    public Button ChallengeButton;
    public Button SkinShopButton;
    public Button RemoveAdsButton;
    public Button RestorePurchaseButton;
    public Text HighScoreText;
    public Text ScoreText;
    public Text StarText;
    public ToggleSprites SoundSprites;
    public LoadingCircle LoadingCircle;
    public GameObject StarContainer;
    public GameObject FloatingTextController;

    private bool IsShareAvailable = false;

    /// <summary>
    /// Runs when an entity enters the group matching Score, so the label follows score changes
    /// while the menu is already showing.
    /// </summary>
    private void OnScoreChanged(Group group, Entity entity, int index, IComponent component)
    {
        ScoreText.text = entity.score.value.ToString();
    }

    private void OnHighScoreChanged(Group group, Entity entity, int index, IComponent component)
    {
        HighScoreText.text = entity.highScore.value.ToString();
    }

    /// <summary>
    /// The star count goes through AnimatedText.SetInt rather than being written straight into the
    /// text, unlike the two score labels.
    /// </summary>
    private void OnStarChanged(Group group, Entity entity, int index, IComponent component)
    {
        StarText.GetComponent<AnimatedText>().SetInt(entity.star.value);
    }

    /// <summary>
    /// The button is disabled to block repeat taps while the in-game menu is presented.
    /// OnMenuWillAppear turns it back on when this menu returns.
    /// </summary>
    private void OnPlay()
    {
        PlayButton.interactable = false;
        GameServices.GetAudio().PlayTEffectType(Effect.PLAY);
        _menuManager.PresentMenu(MenuType.InGame);
        Main.GetInstance().StartEndlessGame();
    }

    /// <summary>
    /// If the player is not signed in, the tap only starts authentication, and the leaderboard is
    /// not opened afterwards; the player has to tap again.
    /// </summary>
    private void OnLeaderboard()
    {
        GameServices.GetAudio().PlayTEffectType(Effect.UI_TAP);
        SendUIEvent("leaderboard");
        if (GameServices.GetGameService().isAuthenticated)
        {
            GameServices.GetGameService().ShowLeaderboard();
        }
        else
        {
            GameServices.GetGameService().Authenticate();
        }
    }

    /// <summary>
    /// Follows the same sign-in rule as OnLeaderboard, but shows achievements.
    /// </summary>
    private void OnRate()
    {
        GameServices.GetAudio().PlayTEffectType(Effect.UI_TAP);
        SendUIEvent("achievement");
        if (GameServices.GetGameService().isAuthenticated)
        {
            GameServices.GetGameService().ShowAchievements();
        }
        else
        {
            GameServices.GetGameService().Authenticate();
        }
    }

    /// <summary>
    /// The stored setting is toggled first, so UpdateUI reads the new value when it picks the icon.
    /// </summary>
    private void OnSound()
    {
        ToggleSound(SettingsType.SFX);
        UpdateUI();
    }

    private void OnHighScoreShare()
    {
        GameServices.GetAudio().PlayTEffectType(Effect.UI_TAP);
        SendUIEvent("high_score_share");
        // The score to share is parsed back from the label. This works because the label only ever
        // receives int.ToString output, from OnMenuWillAppear or OnHighScoreChanged.
        ShareScreenManager shareScreenManager = ShareScreenManager.Init(int.Parse(HighScoreText.text));
        shareScreenManager.RenderImageWrapper((texture) =>
        {
            EventBridge<GameEvent>.PublishEvent(GameEvent.SHARE_SCREEN, new Dictionary<string, object>() { { "texture", texture } });
        });
        // The image is rendered through a callback, and the share menu is presented right away.
        // The texture reaches that menu later, through the SHARE_SCREEN event.
        _menuManager.PresentMenu(MenuType.ShareScreen);
    }

    private void OnScoreShare()
    {
        GameServices.GetAudio().PlayTEffectType(Effect.UI_TAP);
        SendUIEvent("score_share");
        ShareScreenManager shareScreenManager = ShareScreenManager.Init(int.Parse(ScoreText.text));
        shareScreenManager.RenderImageWrapper((texture) =>
        {
            EventBridge<GameEvent>.PublishEvent(GameEvent.SHARE_SCREEN, new Dictionary<string, object>() { { "texture", texture } });
        });
        _menuManager.PresentMenu(MenuType.ShareScreen);
    }

    private void OnChallenge()
    {
        GameServices.GetAudio().PlayTEffectType(Effect.UI_TAP);
        SendUIEvent("challenge");
        _menuManager.PresentMenu(MenuType.Challenge);
    }

    private void OnSkin()
    {
        GameServices.GetAudio().PlayTEffectType(Effect.UI_TAP);
        SendUIEvent("skin");
        _menuManager.PresentMenu(MenuType.SkinShop);
    }

    /// <summary>
    /// Public so it can also be wired outside Start. Only the success callback of ShowVideo grants
    /// the reward.
    /// </summary>
    public void OnVideoReward()
    {
        GameServices.GetAudio().PlayTEffectType(Effect.REWARDED_BUTTON);
        RewardedVideoManager rewardManager = GameServices.GetRewardedVideoManager();
        if (rewardManager.isVideoAvailable)
        {
            rewardManager.ShowVideo(() =>
            {
                SendUIEvent("rewarded");
                // Replacing the star component with the new total raises OnStarChanged through the
                // Star group. For example, 10 stars with a bonus of 5 become 15.
                Pools.ui.starEntity.ReplaceStar(Pools.ui.star.value + GameConfig.REWARDED_BONUS);
                Dictionary<string, string> values = new Dictionary<string, string>();
                values.Add("e_type", "earn");
                values.Add("amount", GameConfig.REWARDED_BONUS.ToString());
                values.Add("type", "rewarded");
                GameServices.GetAnalytics().TrackEvent(GameConfig.ANALYTICS__ECONOMY, values);
                // The button is disabled at once so the reward cannot be claimed again. It is
                // hidden when the animation started by the event below finishes.
                RewardedVideoButton.interactable = false;
                EventBridge<GameEvent>.PublishEvent(GameEvent.REWARDE_VIDEO_ANIMATION);
            });
        }
        else
        {
            // With no video to show, the player sees the no-video popup and the button is hidden.
            // It stays hidden until UpdateRewardButton finds a video again on the next appearance.
            _menuManager.PresentMenu(MenuType.NoVideoAvailable);
            RewardedVideoButton.gameObject.SetActive(false);
            GameServices.GetAdvertising().PersistAdStatus();
            Debug.Log("no video available");
        }
    }

    /// <summary>
    /// The funnel event is sent before the purchase starts, so every click is counted, whatever the
    /// store later reports.
    /// </summary>
    private void OnRemoveAds()
    {
        SendStoreFunnelEvent("itemClicked");
        GameServices.GetAudio().PlayTEffectType(Effect.UI_TAP);
        LoadingCircle.Show();
        GameServices.GetStore().PurchaseProductWithType(Product.ProductTypes.NON_CONSUMABLE, (product) =>
        {
            // On success the loading circle is hidden, ads are switched off through the store
            // manager, and both store buttons are hidden. Then the popup is presented and filled
            // with the success text.
            LoadingCircle.Hide();
            GameServices.GetStoreManager().OnBuyRemoveAds();
            GameServices.GetAdvertising().HideBanner();
            RemoveAdsButton.gameObject.SetActive(false);
            RestorePurchaseButton.gameObject.SetActive(false);
            _menuManager.PresentMenu(MenuType.CustomPopup);
            // The content is set after PresentMenu is called. This still lands before the popup
            // appears, because MenuManager switches menus one frame later.
            SetCustomMenuContent("You successfully bought Remove Ads", true);
            SendIAPEvent((int)Product.ProductTypes.NON_CONSUMABLE);
            SendStoreFunnelEvent("success");
            // The callback returns true once every success step above has run.
            return true;
        }, (error) =>
        {
            LoadingCircle.Hide();
            // A cancelled purchase only records a "cancel" funnel event and shows no popup. Every
            // other error shows the failure popup.
            if (error != StoreError.PURCHASE_CANCELLED)
            {
                _menuManager.PresentMenu(MenuType.CustomPopup);
                SetCustomMenuContent("There was a problem while purchasing the item. Please try again", false);
                SendStoreFunnelEvent("fail");
            }
            else
            {
                SendStoreFunnelEvent("cancel");
            }
        });
    }

    private void OnRestorePurchase()
    {
        GameServices.GetAudio().PlayTEffectType(Effect.UI_TAP);
        SendUIEvent("restorePurchase");
        LoadingCircle.Show();
        // The loading circle is hidden first in both branches, so it never stays on screen after
        // the store answers.
        GameServices.GetStore().RestorePurchases((success, restoredItems) =>
        {
            LoadingCircle.Hide();
            if (success)
            {
                // A successful restore with a null or empty item list counts as nothing to
                // restore, and the buttons stay as they are.
                if (restoredItems == null || restoredItems.Length == 0)
                {
                    _menuManager.PresentMenu(MenuType.CustomPopup);
                    SetCustomMenuContent("There is nothing to restore", false);
                    return;
                }
                // OnBuyRemoveAds runs only when a non-consumable item was restored. The banner is
                // then hidden and both buttons removed for any non-empty list.
                if (restoredItems.Where((p) => p.type == Product.ProductTypes.NON_CONSUMABLE).Count() > 0)
                {
                    GameServices.GetStoreManager().OnBuyRemoveAds();
                }
                GameServices.GetAdvertising().HideBanner();
                RemoveAdsButton.gameObject.SetActive(false);
                RestorePurchaseButton.gameObject.SetActive(false);
                _menuManager.PresentMenu(MenuType.CustomPopup);
                SetCustomMenuContent("Successfully restored Remove Ads", true);
            }
            else
            {
                _menuManager.PresentMenu(MenuType.CustomPopup);
                SetCustomMenuContent("There was a problem while connecting to the store. Please try again.", false);
            }
        });
    }

    public Text label;
    public Image successIcon;
    public Image failIcon;

    /// <summary>
    /// Exactly one of the two icons is active after each call, so one popup object can serve both
    /// success and failure messages.
    /// </summary>
    private void SetCustomMenuContent(string str, bool success)
    {
        if (success)
        {
            successIcon.gameObject.SetActive(true);
            failIcon.gameObject.SetActive(false);
        }
        else
        {
            successIcon.gameObject.SetActive(false);
            failIcon.gameObject.SetActive(true);
        }
        label.text = str;
    }

    /// <summary>
    /// Reads the setting with a default of true, so a missing key counts as "on" and the first
    /// toggle turns it off. For example, stored true is written as false and "sound_off" is sent.
    /// </summary>
    private void ToggleSound(SettingsType type)
    {
        bool isOn = GameServices.GetDB().GetBool(type, true);
        GameServices.GetDB().SetBool(type, !isOn);

        if (isOn)
        {
            SendUIEvent("sound_off");
        }
        else
        {
            // The tap sound is played only when turning sound on, and only after the new value has
            // been stored.
            SendUIEvent("sound_on");
            GameServices.GetAudio().PlayTEffectType(Effect.UI_TAP);
        }
    }

    /// <summary>
    /// The icon is taken from the first child of the sound button, so that child must carry an
    /// Image. The SFX setting is read with the same default of true used by ToggleSound.
    /// </summary>
    private void UpdateUI()
    {
        Image soundIcon = SoundButton.transform.GetChild(0).GetComponent<Image>();
        soundIcon.sprite = (GameServices.GetDB().GetBool(SettingsType.SFX, true) ? SoundSprites.onSprite : SoundSprites.offSprite);
    }

    /// <summary>
    /// Runs when OnVideoReward publishes REWARDE_VIDEO_ANIMATION. It starts the star animation
    /// state, then the timed loop.
    /// </summary>
    private void OnRewardedAnimation(Dictionary<string, object> parameters)
    {
        GetComponent<Animator>().PlayInFixedTime("RewardedVidStar");
        GameServices.GetAudio().PlayTEffectType(Effect.STAR_GAINED);
        RewardedAnimationLoop(2);
    }

    /// <summary>
    /// Each call waits a fixed delay, then recurses with count - 1 until count is 0. A start value
    /// of 2 gives three delayed steps before the animator returns to Idle and the reward button is
    /// hidden. LeanTween.cancelAll in OnMenuWillDisappear stops this chain partway through.
    /// </summary>
    private void RewardedAnimationLoop(int count)
    {
        LeanTween.delayedCall(0.533333361F, () =>
        {
            GameServices.GetAudio().PlayTEffectType(Effect.STAR_GAINED);
        }).setOnComplete(() =>
        {
            if (count == 0)
            {
                GetComponent<Animator>().PlayInFixedTime("Idle");
                RewardedVideoButton.gameObject.SetActive(false);
            }
            else
            {
                GameServices.GetAudio().PlayTEffectType(Effect.STAR_GAINED);
                RewardedAnimationLoop(count - 1);
            }
        });
    }



    /// <summary>
    /// Called on each appearance. It shows the button as enabled only while a video is available,
    /// and otherwise hides it and persists the ad status, as OnVideoReward does.
    /// </summary>
    public void UpdateRewardButton()
    {
        RewardedVideoManager rewardManager = GameServices.GetRewardedVideoManager();
        if (rewardManager.isVideoAvailable)
        {
            RewardedVideoButton.gameObject.SetActive(true);
            RewardedVideoButton.interactable = true;
        }
        else
        {
            RewardedVideoButton.gameObject.SetActive(false);
            GameServices.GetAdvertising().PersistAdStatus();
        }
    }

    /// <summary>
    /// Every UI analytics event uses the ANALYTICS__UI name and carries a single "type" entry.
    /// </summary>
    public void SendUIEvent(string str)
    {
        GameServices.GetAnalytics().TrackEvent(GameConfig.ANALYTICS__UI,
            new Dictionary<string, string>() { { "type", str } });
    }

    /// <summary>
    /// Looks up the first store product whose type matches. LINQ First throws if no product has
    /// that type.
    /// </summary>
    private void SendIAPEvent(int productType)
    {
        IDataStore db = GameServices.GetDB();
        // The flag defaults to true, so the first purchase ever reports isFirst = "true". The flag
        // is cleared only after that event has been sent.
        bool isFirstIap = db.GetBool("is_first_purchase", true);
        Product product = GameServices.GetStore().products.First((p) => p.type == productType);
        // The price is sent in hundredths, rounded to the nearest integer. For example, a
        // defaultPrice of 0.99 is sent as "99".
        GameServices.GetAnalytics().TrackEvent("iap", new Dictionary<string, string>() {
            {"isFirst", isFirstIap ? "true" : "false"},
            {"amount", Mathf.RoundToInt(product.defaultPrice * 100).ToString() },
            {"item", product.id },
            {"game_id", GameServices.GetDB().GetInt(GameConfig.GAME_INDEX_KEY, 0).ToString() }
        });
        if (isFirstIap)
        {
            db.SetBool("is_first_purchase", false);
        }
    }

    private void SendStoreFunnelEvent(string type)
    {
        GameServices.GetAnalytics().TrackEvent("store_funnel", new Dictionary<string, string>() { { "type", type }, { "screen", "main" } });
    }

    /// <summary>
    /// Destroys the GameObject of every active Text under the controller, the controller itself
    /// included if it holds one. Unity destroys objects at the end of the frame, so the loop can go
    /// through the whole array safely.
    /// </summary>
    private void ResetFloatingTextController()
    {
        Debug.Log("Child count ->" + FloatingTextController.transform.childCount);
        Text[] texts = FloatingTextController.GetComponentsInChildren<Text>();
        for (int i = 0; i < texts.Length; i++)
        {
            if (texts[i] != null && texts[i].gameObject != null)
            {
                Destroy(texts[i].gameObject);
            }
        }
    }

    #region implemented abstract members of Menu

    /// <summary>
    /// The base call runs first and activates the GameObject before any of its children are
    /// changed.
    /// </summary>
    internal override void OnMenuWillAppear()
    {
        base.OnMenuWillAppear();
        PlayButton.interactable = true;
        // The restore button is hidden on every appearance, whatever the ad state.
        RestorePurchaseButton.gameObject.SetActive(false);
        // A banner is requested only when ads are configured on and not removed. The title is
        // hidden only if the banner already reports as shown; BannerReady hides it later if the
        // banner loads afterwards.
        if (Configuration.DefaultConfiguration.isAdOn && !GameServices.GetStoreManager().hasRemoveAds)
        {
            GameServices.GetAdvertising().ShowBanner();
            GameName.gameObject.SetActive(!GameServices.GetAdvertising().IsBannerShown());
        }
        else
        {
            GameName.gameObject.SetActive(true);
            RemoveAdsButton.gameObject.SetActive(false);
            RestorePurchaseButton.gameObject.SetActive(false);
        }
        // Labels are refreshed from the pool here, because the group listeners fire only on
        // changes and may have missed updates made while the menu was hidden.
        StarText.text = Pools.ui.star.value.ToString();
        HighScoreText.text = Pools.ui.highScore.value.ToString();
        ScoreText.text = Pools.ui.score.value.ToString();
    }

    internal override void OnMenuDidAppear()
    {
        base.OnMenuDidAppear();
        UpdateUI();
        // The challenge button appears only once the tutorial flag is stored as true. It defaults
        // to false.
        ChallengeButton.gameObject.SetActive(GameServices.GetDB().GetBool(GameConfig.TUTORIAL_KEY, false));
        UpdateRewardButton();
        ResetFloatingTextController();
    }

    /// <summary>
    /// Completes at once, with no transition, so ToggleMenus runs OnMenuDidAppear in the same call.
    /// </summary>
    internal override void Present(Action onComplete)
    {
        onComplete();
    }

    internal override void OnMenuWillDisappear()
    {
        base.OnMenuWillDisappear();
        // Cancels every LeanTween tween, not only this menu's, including a reward animation still
        // running.
        LeanTween.cancelAll();
        // Puts the star container back to unit scale in case an animation was cut off with it
        // scaled.
        StarContainer.transform.localScale = Vector3.one;
        GameServices.GetAdvertising().PersistAdStatus();
    }

    internal override void OnMenuDidDisappear()
    {
        base.OnMenuDidDisappear();
    }

    /// <summary>
    /// Replaces the base behaviour of popping: on this menu the back button sends the Android
    /// activity to the background and always reports the press as handled.
    /// </summary>
    internal override bool HandleBackButton()
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        activity.Call<bool>("moveTaskToBack", true);
        return true;
    }

    #endregion

    /// <summary>
    /// Every subscription made here is removed in OnDestroy; the two lists must be kept matching.
    /// </summary>
    private void Start()
    {
        PlayButton.onClick.AddListener(OnPlay);
        LeaderBoardButton.onClick.AddListener(OnLeaderboard);
        RateButton.onClick.AddListener(OnRate);
        SoundButton.onClick.AddListener(OnSound);
        HighScoreShareButton.onClick.AddListener(OnHighScoreShare);
        ScoreShareButton.onClick.AddListener(OnScoreShare);
        ChallengeButton.onClick.AddListener(OnChallenge);
        SkinShopButton.onClick.AddListener(OnSkin);
        RewardedVideoButton.onClick.AddListener(OnVideoReward);
        RemoveAdsButton.onClick.AddListener(OnRemoveAds);
        RestorePurchaseButton.onClick.AddListener(OnRestorePurchase);
        GameServices.GetDB().AddListener(SettingsType.ADS_ENABLED, OnAdsSettingsChanged);
        UpdateUI();

        Pools.ui.GetGroup(UiMatcher.Score).OnEntityAdded += OnScoreChanged;
        Pools.ui.GetGroup(UiMatcher.HighScore).OnEntityAdded += OnHighScoreChanged;
        Pools.ui.GetGroup(UiMatcher.Star).OnEntityAdded += OnStarChanged;
        MoPubManager.onAdLoadedEvent += BannerReady;
        EventBridge<GameEvent>.AddListener(GameEvent.REWARDE_VIDEO_ANIMATION, OnRewardedAnimation);
    }

    private void OnDestroy()
    {
        PlayButton.onClick.RemoveListener(OnPlay);
        LeaderBoardButton.onClick.RemoveListener(OnLeaderboard);
        RateButton.onClick.RemoveListener(OnRate);
        SoundButton.onClick.RemoveListener(OnSound);
        HighScoreShareButton.onClick.RemoveListener(OnHighScoreShare);
        ScoreShareButton.onClick.RemoveListener(OnScoreShare);
        ChallengeButton.onClick.RemoveListener(OnChallenge);
        SkinShopButton.onClick.RemoveListener(OnSkin);
        RewardedVideoButton.onClick.RemoveListener(OnVideoReward);
        RemoveAdsButton.onClick.RemoveListener(OnRemoveAds);
        RestorePurchaseButton.onClick.RemoveListener(OnRestorePurchase);
        GameServices.GetDB().RemoveListener(SettingsType.ADS_ENABLED, OnAdsSettingsChanged);

        Pools.ui.GetGroup(UiMatcher.Score).OnEntityAdded -= OnScoreChanged;
        Pools.ui.GetGroup(UiMatcher.HighScore).OnEntityAdded -= OnHighScoreChanged;
        Pools.ui.GetGroup(UiMatcher.Star).OnEntityAdded -= OnStarChanged;
        MoPubManager.onAdLoadedEvent -= BannerReady;
        EventBridge<GameEvent>.RemoveListener(GameEvent.REWARDE_VIDEO_ANIMATION, OnRewardedAnimation);
    }

    void OnAdsSettingsChanged(object setting, object currentValue)
    {
        //true == ads on.
        if (!GameServices.GetDB().GetBool(SettingsType.ADS_ENABLED, true))
        {
            // The callback's arguments are ignored and the setting is read again. Only the ads-off
            // case does anything; turning ads back on does not show the banner or the button here.
            RemoveAdsButton.gameObject.SetActive(false);
            GameServices.GetAdvertising().HideBanner();
            GameName.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Hides the title when a banner ad finishes loading, matching the banner check in
    /// OnMenuWillAppear.
    /// </summary>
    private void BannerReady(MoPubManager.AdInfoData data)
    {
        GameName.gameObject.SetActive(false);
    }
}
