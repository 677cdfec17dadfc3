/*
 * Runs the in-game HUD for challenge mode: while shown, it listens for game-over,
 * challenge-completed and star entities and reacts with short messages, star animations and sound.
 * Each new star entity raises the shared starCount in the core game state before the star images
 * are recoloured from it. The pause button, the back button and an application pause all open the
 * Pause menu, and the first two also send an analytics event. The game name is hidden whenever a
 * banner is already shown or a new ad loads. Subscriptions are added in OnMenuWillAppear and
 * removed in OnMenuDidDisappear, and the button listener is paired in Awake and OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Entitas;
using BrataRen.Framework.Services;
using MenuSystem;

public class ChallengeInGameMenu : Menu {
  public GameObject GameName;
  public Text StarText;
  public Button PauseButton;
  public GameObject StarAnimation;
  public GameObject StarBackgroundImage;
  public Text DistanceText;
  public Text ChallengeInfoText;
  public Image[] StarImages;
  Color disabledColor = new Color32 (195, 193, 187, 255); // C3C1BB
  Color enabledColor = new Color32 (226, 168, 21, 255); // E2A815

  /// <summary>
  /// Runs when an entity joins the ChallengeCompleted group and shows the message for 1.5 seconds.
  /// </summary>
  void OnChallengeCompleted(Group group, Entity entity, int index, IComponent component) {
    ChallengeInfoText.text = "Level Completed";
    ChallengeInfoText.gameObject.SetActive(true);
    LeanTween.delayedCall(1.5f, () =>
    {
      ChallengeInfoText.gameObject.SetActive(false);
    });
  }

  /// <summary>
  /// Runs on a GameOver entity and shows the failure message for 1 second, which is shorter than
  /// the completion message.
  /// </summary>
  void OnChallengeFailed(Group group, Entity entity, int index, IComponent component) {
    ChallengeInfoText.gameObject.SetActive(true);
    ChallengeInfoText.text = "Level Failed";
    LeanTween.delayedCall(1f, () =>
    {
      ChallengeInfoText.gameObject.SetActive(false);
    });
  }

  /// <summary>
  /// starCount is incremented before UpdateStarImages reads it, so the image for the new star is
  /// the one that lights up; the counter text animates to the star entity's value, which is a
  /// separate number.
  /// </summary>
  void OnStarChanged(Group group, Entity entity, int index, IComponent component) {
      Pools.core.gameState.data.starCount++;
      StarText.GetComponent<AnimatedText>().SetInt(entity.star.value);
      StarExplosionAnimation();
      UpdateStarImages();
  }

  void UpdateStarImages(){

    int starCount = Pools.core.gameState.data.starCount;

    // Only counts 1 to 3 light an image: a count of 2 lights StarImages[1], and any higher count
    // changes nothing here.
    if(starCount - 1 >=0 && starCount - 1 < 3){
      StarImages[starCount - 1].GetComponent<Image>().color = enabledColor;
      // The lit star scales up to double size and then back to normal, taking 0.3 seconds each
      // way.
      LeanTween.scale(StarImages[starCount - 1].GetComponent<RectTransform>(), Vector3.one * 2, 0.3f).setEase(LeanTweenType.easeInQuad).setOnComplete(() => {
          LeanTween.scale(StarImages[starCount - 1].GetComponent<RectTransform>(), Vector3.one, 0.3f).setEase(LeanTweenType.easeInQuad);
      });
    }

  }

  /// <summary>
  /// A pooled star appears at the distance text and spins 360 degrees over 0.6 seconds while it
  /// pulses in scale. It rises in two 0.3-second steps, first to the midpoint and then to the end
  /// height. When it arrives it goes back to the pool, and the particle effect, sound and
  /// background pulse start.
  /// </summary>
  void StarExplosionAnimation() {
    // Set Variables
    float animDuration = .6f; // Animation Duration
    float yValueEnd = 591f; // ค่าแกน Y ของเป้าหมาย
    float yValueStart = 50f; // ค่าแกน Y ของจุดเริ่มต้น

    // Instantiate Points
    var TransformDistanceText = DistanceText.transform.position + new Vector3 (0, 0, 0);
    var CloneStar = ObjectPool.GetInstance().GetObject("star");
    // SetParent keeps the world transform by default, so the local scale is reset to one and the
    // world position is set afterwards.
    CloneStar.transform.SetParent (this.transform);
    CloneStar.transform.localScale = Vector3.one;
    CloneStar.transform.position = TransformDistanceText;
    CloneStar.gameObject.SetActive (true);
    LeanTween.scale(CloneStar.GetComponent<RectTransform>(), Vector3.one * 2, animDuration/2).setEase(LeanTweenType.easeOutSine).setOnComplete(() => {
        LeanTween.scale(CloneStar.GetComponent<RectTransform>(), Vector3.one, animDuration/2).setEase(LeanTweenType.easeInSine);
    });

    // Set Animation
    LeanTween.value(
      CloneStar,
      (float value) => 
      {
        CloneStar.transform.localEulerAngles = new Vector3(0, 0, value);
      },
      0f,
      360f,
      animDuration
    );
    // The midpoint is 50 + (591 - 50) / 2 = 320.5. The first step starts from the star's current
    // spot, so yValueStart only sets where the midpoint falls.
    LeanTween.moveLocalY (CloneStar, yValueStart + (yValueEnd - yValueStart)/2 ,animDuration/2).setOnComplete(delegate { // Animate Star Up
      LeanTween.moveLocalY (CloneStar, yValueEnd, animDuration/2).setOnComplete(delegate { // Animate Star Down
        LeanTween.delayedCall(0.1f, () => 
        {
          ObjectPool.GetInstance().ReturnObject(CloneStar, "star");
        });

        // Star Animation
        StarAnimation.gameObject.SetActive (true);

        GameServices.GetAudio().PlayTEffectType(Effect.STAR_GAINED);

        LeanTween.scale(StarBackgroundImage, new Vector3(1.2f, 1.2f, 1.2f), 0.2f).setEase(LeanTweenType.easeOutSine).setOnComplete(() => {
            LeanTween.scale(StarBackgroundImage, new Vector3(1f, 1f, 1f), 0.2f).setEase(LeanTweenType.easeInSine);
        });

        // The particle object is switched off after one run of the particle system's duration, so
        // it can play again for the next star.
        LeanTween.delayedCall (StarAnimation.GetComponent<ParticleSystem>().duration, delegate { // Disable Animation after the Animation Stops.
          StarAnimation.gameObject.SetActive (false);
        });
      });
    });
  }

  void OnPauseButton () {      
    SendUIEvent("pause");
    GameServices.GetAudio().PlayTEffectType(Effect.UI_TAP);
    _menuManager.PresentMenu(MenuType.Pause);
  }

  public void SendUIEvent (string str) {
    GameServices.GetAnalytics().TrackEvent(GameConfig.ANALYTICS__UI, new Dictionary<string, string> {
      { "type", str }
    });
  }

  /// <summary>
  /// Handlers added here must be removed in OnMenuDidDisappear, or a hidden menu would keep
  /// reacting to entities.
  /// </summary>
  internal override void OnMenuWillAppear () {
    base.OnMenuWillAppear();
    Pools.core.GetGroup(CoreMatcher.GameOver).OnEntityAdded += OnChallengeFailed; // Check if player failed the challenge or not?
    Pools.core.GetGroup(CoreMatcher.ChallengeCompleted).OnEntityAdded += OnChallengeCompleted; // Check if player completed the challenge?
    Pools.ui.GetGroup(UiMatcher.Star).OnEntityAdded += OnStarChanged;
    MoPubManager.onAdLoadedEvent += BannerReady;
    GameName.gameObject.SetActive(!GameServices.GetAdvertising().IsBannerShown ());
    
    StarText.text = Pools.ui.star.value.ToString();

    // All images are reset to grey first, then the first starCount images are turned gold. The
    // loop indexes StarImages directly, so starCount is expected not to exceed its length.
    for(int i = 0; i < StarImages.Length; i++){
      StarImages[i].GetComponent<Image>().color = disabledColor;
    }

    int totalStar = Pools.core.gameState.data.starCount;
    for(int i = 0; i < totalStar; i++){
      StarImages[i].GetComponent<Image>().color = enabledColor;
    }
  }

  /// <summary>
  /// These are the same handlers that OnMenuWillAppear added, so each show and hide cycle leaves no
  /// duplicate subscription.
  /// </summary>
  internal override void OnMenuDidDisappear () {
    MoPubManager.onAdLoadedEvent -= BannerReady;
    Pools.core.GetGroup(CoreMatcher.GameOver).OnEntityAdded -= OnChallengeFailed;
    Pools.core.GetGroup(CoreMatcher.ChallengeCompleted).OnEntityAdded -= OnChallengeCompleted;
    Pools.ui.GetGroup(UiMatcher.Star).OnEntityAdded -= OnStarChanged;
    base.OnMenuDidDisappear();
  }
  
  void BannerReady (MoPubManager.AdInfoData data) {
    GameName.gameObject.SetActive (false);
  }

  /// <summary>
  /// Presenting has no transition and reports completion at once.
  /// </summary>
  internal override void Present (System.Action onComplete) {
    onComplete.Invoke();
  }

  void Awake () {
    PauseButton.onClick.AddListener(OnPauseButton);
  }

  void OnDestroy() {
    PauseButton.onClick.RemoveListener(OnPauseButton);
  }

  internal override bool HandleBackButton () {
    OnPauseButton();
    return true;
  }

  /// <summary>
  /// Going to the background opens the Pause menu unless lastCallTriggered is set in the game
  /// state.
  /// </summary>
  void OnApplicationPause(bool isPaused) {
    if (isPaused && !Pools.core.gameState.data.lastCallTriggered){
      _menuManager.PresentMenu(MenuType.Pause);
    }
  }
}
