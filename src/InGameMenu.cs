/*
 * Drives the in-game HUD: it mirrors the UI pool's score, high score and star values into labels,
 * plays feedback for gained stars, a new high score and the last call, and offers one of two
 * head-start boosters before scoring starts. OnMenuWillAppear attaches four group handlers and a
 * banner ad-loaded handler, and OnMenuDidDisappear detaches the same ones, so the two lists must
 * change together. Click listeners are wired separately in Awake and removed in OnDestroy. Either
 * booster ends by creating a core entity with a StartBooster component.
 */
using MenuSystem;
using Entitas;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class InGameMenu : Menu
{
   
    /// <summary>
    /// Visible only while no banner ad is shown; BannerReady hides it when an ad loads.
    /// </summary>
    public GameObject GameName;
    public Text ScoreText;
    public Text HighScoreText;
    public Text StarText;
    public Text DistanceText;
    public Text EndlessInfoText;
    public Text EndlessHighScoreInfoText;

    public Button PauseButton;

    public Image Mask;
    public GameObject StarAnimation;
    public GameObject StarBackgroundImage;

    public Button BoosterStarButton;
    public Button BoosterRewardedButton;

    /// <summary>
    /// Both boosters are hidden when the pool score equals exactly 5, read from Pools.ui.score
    /// rather than the entity; nothing here shows them again, only OnMenuDidAppear does.
    /// </summary>
    void OnScoreChanged(Group group, Entity entity, int index, IComponent component)
    {
        if (Pools.ui.score.value == 5)
        {
            BoosterStarButton.gameObject.SetActive(false);
            BoosterRewardedButton.gameObject.SetActive(false);

        }
        ScoreText.GetComponent<AnimatedText>().SetInt(entity.score.value);
    }

    /// <summary>
    /// Sound and info text appear only while highscoreTriggered is false, and setting it blocks
    /// repeats; OnMenuDidAppear sets it in advance when the stored high score is 0, so that run
    /// gets no announcement. The info text hides after 1 second.
    /// </summary>
    void OnHighScoreChanged(Group group, Entity entity, int index, IComponent component)
    {
        HighScoreText.GetComponent<AnimatedText>().SetInt(entity.highScore.value);
        if (!Pools.core.gameState.data.highscoreTriggered)
        {
            GameServices.GetAudio().PlayTEffectType(Effect.NEW_HIGHSCORE);
            Pools.core.gameState.data.highscoreTriggered = true;
            EndlessHighScoreInfoText.gameObject.SetActive(true);
            LeanTween.delayedCall(1.0f, () =>{
                EndlessHighScoreInfoText.gameObject.SetActive(false);
            });
        }
    }

    /// <summary>
    /// The old count is parsed from StarText, which OnMenuWillAppear seeds with the pool value, so
    /// the explosion plays only on a rise, e.g. 7 to 8. The label must hold integer text, since
    /// int.Parse throws otherwise.
    /// </summary>
    void OnStarChanged(Group group, Entity entity, int index, IComponent component)
    {
        if (entity.star.value > int.Parse(StarText.text))
        {
            StarExplosionAnimation();
        }
        StarText.GetComponent<AnimatedText>().SetInt(entity.star.value);
    }

    /// <summary>
    /// Pause button and mask go away and the info text shows at once, the end sound plays at 3.0
    /// seconds, and at 3.5 seconds all three are reverted. Back button and app pause are gated by
    /// lastCallTriggered in core state, not by this sequence.
    /// </summary>
    void LastCallTrigerred(Group group, Entity entity, int index, IComponent component)
    {
        PauseButton.gameObject.SetActive(false);
        Mask.gameObject.SetActive(false);
        EndlessInfoText.gameObject.SetActive(true);
        LeanTween.delayedCall(3.0f, () =>
        {
            GameServices.GetAudio().PlayTEffectType(Effect.END);

        });
        LeanTween.delayedCall(3.5f, () =>
        {
            Mask.gameObject.SetActive(true);
            PauseButton.gameObject.SetActive(true);
            EndlessInfoText.gameObject.SetActive(false);
        });
    }

    void OnPauseButton()
    {
        SendUIEvent("pause");
        GameServices.GetAudio().PlayTEffectType(Effect.UI_TAP);
        _menuManager.PresentMenu(MenuType.Pause);

    }

    /// <summary>
    /// ReplaceStar lowers the count by HEAD_START_COST, and the spend is stored in game state and
    /// sent as an economy analytics event. Only the star button is hidden; OnMenuDidAppear offers
    /// it only when stars exceed the cost.
    /// </summary>
    void OnBoosterStarButton ()
    {
        SendUIEvent("currency_booster");
        Pools.ui.starEntity.ReplaceStar(Pools.ui.star.value - GameConfig.HEAD_START_COST);
        Pools.core.gameState.data.starSpent = GameConfig.HEAD_START_COST;
        Pools.core.gameState.data.headStart = "currency";
        Dictionary <string, string> extraData = new Dictionary<string, string>();
        extraData.Add("e_type", "spend");
        extraData.Add("amount", GameConfig.HEAD_START_COST.ToString());
        extraData.Add("type", "booster");

        GameServices.GetAnalytics().TrackEvent(GameConfig.ANALYTICS__ECONOMY, extraData);

        GameServices.GetAudio().PlayTEffectType(Effect.UI_TAP);
        BoosterStarButton.gameObject.SetActive(false);

        Pools.core.CreateEntity().AddStartBooster(GameConfig.ITERATION_COUNT);
    }

    /// <summary>
    /// The booster is granted inside the ShowVideo callback, so nothing changes until that callback
    /// runs. Without a video the button is hidden, NoVideoAvailable is presented and the ad status
    /// is persisted.
    /// </summary>
    void OnBoosterRewardedButton ()
    {
        RewardedVideoManager manager = GameServices.GetRewardedVideoManager();
        if (manager.isVideoAvailable)
        {
            manager.ShowVideo(() => {
                SendUIEvent("rewarded_booster");
                Pools.core.gameState.data.headStart = "rewarded";
                GameServices.GetAudio().PlayTEffectType(Effect.UI_TAP);
                BoosterRewardedButton.gameObject.SetActive(false);

                Pools.core.CreateEntity().AddStartBooster(GameConfig.ITERATION_COUNT);
            });
        }

        else
        {
            _menuManager.PresentMenu(MenuType.NoVideoAvailable);
            BoosterRewardedButton.gameObject.SetActive(false);
            GameServices.GetAdvertising().PersistAdStatus();
            Debug.Log("no video available");
        }
    }

	/// <summary>
	/// The analytics payload holds a single "type" entry set to str.
	/// </summary>
	public void SendUIEvent(string str)
	{
		var ExtraData = new Dictionary<string,string>();
		ExtraData.Add("type", str);
		GameServices.GetAnalytics().TrackEvent(GameConfig.ANALYTICS__UI, ExtraData);
	}

    /// <summary>
    /// Flies a pooled "star" from DistanceText's position over 0.6 seconds: it scales to 2 and back
    /// to 1 in two 0.3-second halves, spins 0 to 360 degrees, and moves in local Y to the midpoint
    /// 50 + (590 − 50) / 2 = 320, then to 590. On arrival it returns to the pool 0.1 seconds later,
    /// particles and the star sound play, and the background pulses to 1.2 and back over 0.4
    /// seconds.
    /// </summary>
    void StarExplosionAnimation()
    {
        float animDuration = 0.6f;
        float yValueEnd = 590.0f;
        float yValueStart = 50.0f;

        Vector3 starPos = DistanceText.transform.position + new Vector3(0,0,0);
        GameObject star = ObjectPool.GetInstance().GetObject("star");
        star.transform.SetParent(this.transform); // setting parent
        star.transform.localScale = Vector3.one;

        star.transform.position = starPos;  // Set star position to distance text position
        star.gameObject.SetActive(true);
        LeanTween.scale(star.GetComponent<RectTransform>(), Vector3.one * 2.0f, animDuration/2.0f).setEase(LeanTweenType.easeOutSine).setOnComplete(()=>
        {
            LeanTween.scale(star.GetComponent<RectTransform>(), Vector3.one * 1.0f, animDuration/2.0f).setEase(LeanTweenType.easeInSine);
        });
        LeanTween.value(star, (float value) =>
        {
            star.transform.localEulerAngles = new Vector3(0f, 0f, value);
        }, 0.0f, 360.0f, animDuration);
        LeanTween.moveLocalY(star, yValueStart + (yValueEnd-yValueStart)/2.0f, animDuration/2.0f).setOnComplete(() =>
        {
            LeanTween.moveLocalY(star, yValueEnd, animDuration/2.0f).setOnComplete(()=>
            {
                LeanTween.delayedCall(0.1f, () =>
                {
                    ObjectPool.GetInstance().ReturnObject(star, "star");
                });
                StarAnimation.gameObject.SetActive(true);
                GameServices.GetAudio().PlayTEffectType(Effect.STAR_GAINED);
                LeanTween.scale(StarBackgroundImage, new Vector3(1.2f, 1.2f, 1.2f), 0.2f).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
                {
                    LeanTween.scale(StarBackgroundImage, new Vector3(1.0f, 1.0f, 1.0f), 0.2f).setEase(LeanTweenType.easeInSine);
                });
                // StarAnimation must carry a ParticleSystem; its configured duration decides when
                // the effect is switched off.
                LeanTween.delayedCall(StarAnimation.GetComponent<ParticleSystem>().duration, () =>
                    {
                        StarAnimation.gameObject.SetActive(false);
                    });
            });
        });
    }

    /// <summary>
    /// Labels are set directly, not through AnimatedText, which gives OnStarChanged its starting
    /// value to parse.
    /// </summary>
    internal override void OnMenuWillAppear()
    {
        base.OnMenuWillAppear();
        Pools.ui.GetGroup(UiMatcher.Score).OnEntityAdded += OnScoreChanged;
        Pools.ui.GetGroup(UiMatcher.HighScore).OnEntityAdded += OnHighScoreChanged;
        Pools.ui.GetGroup(UiMatcher.Star).OnEntityAdded += OnStarChanged;
        Pools.ui.GetGroup(Entitas.Matcher.AllOf(UiMatcher.TriggerLastCall)).OnEntityAdded += LastCallTrigerred;

        MoPubManager.onAdLoadedEvent += BannerReady;
        GameName.gameObject.SetActive(!GameServices.GetAdvertising().IsBannerShown());
        ScoreText.text = Pools.ui.score.value.ToString();
        HighScoreText.text = Pools.ui.highScore.value.ToString();
        StarText.text = Pools.ui.star.value.ToString();
    }

    /// <summary>
    /// Boosters are offered only when the score is 0 and the tutorial flag is true: the star
    /// booster when stars exceed HEAD_START_COST (equal is not enough), otherwise the rewarded one
    /// if a video is available, otherwise neither.
    /// </summary>
    internal override void OnMenuDidAppear()
    {
        if (Pools.ui.highScore.value == 0)
            Pools.core.gameState.data.highscoreTriggered = true;

        RewardedVideoManager manager = GameServices.GetRewardedVideoManager();
        if (Pools.ui.score.value == 0)
        {
            if (Pools.ui.star.value > GameConfig.HEAD_START_COST && GameServices.GetDB().GetBool(GameConfig.TUTORIAL_KEY, false))
            {
                BoosterStarButton.gameObject.SetActive(true);
                BoosterRewardedButton.gameObject.SetActive(false);
            }
            else if (manager.isVideoAvailable && GameServices.GetDB().GetBool(GameConfig.TUTORIAL_KEY, false))
            {
                BoosterStarButton.gameObject.SetActive(false);
                BoosterRewardedButton.gameObject.SetActive(true);
            }
            else
            {
                BoosterStarButton.gameObject.SetActive(false);
                BoosterRewardedButton.gameObject.SetActive(false);
            }
        }
        else
        {
            BoosterStarButton.gameObject.SetActive(false);
            BoosterRewardedButton.gameObject.SetActive(false);
        }

        base.OnMenuDidAppear();
    }

    internal override void Present(Action onComplete)
    {
        onComplete();
    }

	internal override void OnMenuDidDisappear()
    {
        Pools.ui.GetGroup(UiMatcher.Score).OnEntityAdded -= OnScoreChanged;
        Pools.ui.GetGroup(UiMatcher.HighScore).OnEntityAdded -= OnHighScoreChanged;
        Pools.ui.GetGroup(UiMatcher.Star).OnEntityAdded -= OnStarChanged;
        Pools.ui.GetGroup(Entitas.Matcher.AllOf(UiMatcher.TriggerLastCall)).OnEntityAdded -= LastCallTrigerred;

        MoPubManager.onAdLoadedEvent -= BannerReady;

        base.OnMenuDidDisappear();
    }

    void BannerReady(MoPubManager.AdInfoData data)
    {
        GameName.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns true whether or not the pause menu opens.
    /// </summary>
    internal override bool HandleBackButton()
    {
        
        if (!Pools.core.gameState.data.lastCallTriggered)
            OnPauseButton();
        return true;
    }

    /// <summary>
    /// Only the switch to background opens Pause, and not during the last call.
    /// </summary>
    void OnApplicationPause(bool isPaused)
    {
        if (isPaused && !Pools.core.gameState.data.lastCallTriggered)
            _menuManager.PresentMenu(MenuType.Pause);
    }

    void Awake()
    {
        PauseButton.onClick.AddListener(OnPauseButton);
		BoosterStarButton.onClick.AddListener(OnBoosterStarButton);
		BoosterRewardedButton.onClick.AddListener(OnBoosterRewardedButton);
    }

    void OnDestroy()
    {
        PauseButton.onClick.RemoveListener(OnPauseButton);
		BoosterStarButton.onClick.RemoveListener(OnBoosterStarButton);
		BoosterRewardedButton.onClick.RemoveListener(OnBoosterRewardedButton);
    }
}
