/*
 * Builds the challenge selection screen. It creates one empty slot per challenge under GridLayout,
 * fills only a five-row window of those slots with pooled level buttons that follows the scroll
 * position, and sets up three fixed daily challenge buttons. Lock state comes from saved star
 * counts: a saved level with more than two stars unlocks the next one. The window is rebuilt in
 * OnMenuDidAppear only after Start has created the slots, and every button taken from the pool
 * goes back when its rows leave the window or in OnMenuDidDisappear. Star totals, the level ratio
 * and the daily timer text come from shared game services and entity groups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MenuSystem;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class ChallengeMenu : Menu
{

	public Button ButtonPrefab;
	public GameObject GridLayout;
	public Button BackToHome;
	public Text StarText;
	public Text LevelChallengeText;
	public Text DailyChallengeText;
	public Text LevelRatioText;
	public ScrollRect scrollRect;

	/// <summary>
	/// Background colour of unlocked level buttons and unlocked daily buttons.
	/// </summary>
	private Color UnlockedButtonColor = new Color32(124, 175, 65, 255);
	/// <summary>
	/// Tint of child 0 on locked daily buttons.
	/// </summary>
	private Color DailyChallengeUnlockedColor = new Color32(126, 198, 238, 255);
	/// <summary>
	/// Tint of child 0 on locked level buttons.
	/// </summary>
	private Color ChallengeUnlockedColor = new Color32(129, 147, 245, 255);
	public Button[] DailyChallengeButtons;

	/// <summary>
	/// Holds one slot per challenge, in challengeData order. Only the slots inside the live window
	/// have a pooled button parented under them.
	/// </summary>
	private List<GameObject> buttonComponents;
	private ChallengeSaveData savedChallengeData;
	private ChallengeGenerator challenges;

	private ChallengeSaveData savedDailyChallengeData;
	private ChallengeGenerator dailyChallenges;

	/// <summary>
	/// rowSize is the number of buttons per row, and columnSize is the number of rows; both are set
	/// in Init.
	/// </summary>
	private int rowSize;
	private int columnSize;
	/// <summary>
	/// The number of buttons live at once: 15 / rowSize gives a window of 5 rows.
	/// </summary>
	private int activateButtonCount = 15;
	/// <summary>
	/// Index after the furthest level with more than two stars seen in any window built so far. It
	/// only grows here and is never reset.
	/// </summary>
	private int lastUnlocked;
	private int lastDailyUnlocked;

	/// <summary>
	/// First row of the live window. It starts at 0, which is the top of the list.
	/// </summary>
	private int tempMin;


	private void Awake()
	{
		buttonComponents = new List<GameObject>();	
		scrollRect.onValueChanged.AddListener(OnScrollRect);
	}

	private void Init()
	{
		rowSize = 3;
		// Integer division, so 30 challenges give 10 rows.
		columnSize = challenges.challengeData.Count / rowSize;
	}

	private void OnScrollRect(Vector2 value)
	{
		// The window's first row. With 10 rows, 15 / 3 / 2 = 2 and 15 / 3 = 5, so y = 0.5 gives
		// 0.5 * 8 = 4, y = 0 gives 8 clamped to 5, and y = 1 gives 0.
		int startIndex = (int)Mathf.Clamp((1.0f - value.y) * (columnSize - activateButtonCount / rowSize / 2), 0, columnSize - activateButtonCount / rowSize);
		// Scrolling down: the rows that left the top go back to the pool and the rows new to the
		// window are built, so about 15 pooled buttons stay live even after a jump of more than
		// a window.
		if (tempMin < startIndex)
		{
			ReturnButtons(tempMin * rowSize, Mathf.Min(startIndex, tempMin + activateButtonCount / rowSize) * rowSize);
			InitializeButtons(Mathf.Max(tempMin + activateButtonCount / rowSize, startIndex) * rowSize, (startIndex + activateButtonCount / rowSize) * rowSize);
			tempMin = startIndex;
		}
		else if (tempMin > startIndex)
		{
			// Scrolling up mirrors scrolling down. From tempMin 4 to startIndex 1, rows 6..8 are
			// returned (from max(6, 4) to 9) and rows 1..3 are built (up to min(4, 6)). Rows 4 and
			// 5 stay in place.
			ReturnButtons(Mathf.Max(startIndex + activateButtonCount / rowSize, tempMin) * rowSize, (tempMin + activateButtonCount / rowSize) * rowSize);
			InitializeButtons(startIndex * rowSize, Mathf.Min(tempMin, startIndex + activateButtonCount / rowSize) * rowSize);
			tempMin = startIndex;
		}
	}

	private void Start()
	{
		BackToHome.onClick.AddListener(OnBackToHomeButton);
		challenges = GameServices.GetChallengeManager().GetChallengeGenerator();
		savedChallengeData = GameServices.GetChallengeManager().GetSavedChallengeData();


		Init();

		InitializeButtonComponents();
		// tempMin is 0 here, so this fills challenges 0..14, the top five rows.
		InitializeButtons(tempMin * rowSize, tempMin * rowSize + activateButtonCount);
		ReInitDailyChallenges();
		SetRatioText();
	}

	private void InitializeButtonComponents()
	{
		for (int i = 0; i < challenges.challengeData.Count; i++)
		{
			GameObject buttonComponent = new GameObject("Button Component" + i);
			buttonComponent.AddComponent<RectTransform>();
			buttonComponent.transform.SetParent(GridLayout.transform);
			buttonComponent.transform.localScale = Vector3.one;

			buttonComponents.Add(buttonComponent);
		}

		// The coroutine starts only after every slot exists.
		StartCoroutine(SetOffset());
	}

	IEnumerator SetOffset()
	{
		// After one frame the scroll goes back to the top (y = 1). That position maps to
		// startIndex 0, which matches the window just built, so no rows are swapped.
		yield return null;
		GridLayout.GetComponentInParent<ScrollRect>().normalizedPosition = new Vector2(0, 1.0f);

	}

	/// <summary>
	/// Each slot from startIndex up to, but not including, finishIndex must hold a pooled button at
	/// this point. Its child Button is found even when inactive.
	/// </summary>
	private void ReturnButtons(int startIndex, int finishIndex)
	{
		for (int i = startIndex; i < finishIndex; i++)
		{
			Button levelButton = buttonComponents[i].GetComponentInChildren<Button>(true);
			// Clearing listeners keeps a reused button from opening the level whose index it
			// carried before.
			levelButton.onClick.RemoveAllListeners();
			ObjectPool.GetInstance().ReturnObject(levelButton.gameObject, "levelButton");
		}
	}

	/// <summary>
	/// Walks challenges in ascending index. Each index gets a fresh pooled button, unlocked only if
	/// the level has a save entry and its index is at most lastUnlocked. For example, level 0 saved
	/// with 3 stars sets lastUnlocked to 1, level 1 saved with 1 star is unlocked, and level 2
	/// saved with 0 stars is locked.
	/// </summary>
	private void InitializeButtons(int startIndex, int finishIndex)
	{
		Debug.Log(startIndex + "  " + finishIndex);
		for (int i = startIndex; i < finishIndex; i++)
		{
			if (savedChallengeData.data.ContainsKey("challenge" + challenges.challengeData[i].id) == true)
			{
				if (savedChallengeData.data["challenge" + challenges.challengeData[i].id] > 2 && lastUnlocked < i + 1)
				{
					lastUnlocked = i + 1;
				}
				if (i <= lastUnlocked)
				{
					SetButton(i, false);
				}
				else
				{
					SetButton(i, true);
				}
			}
			else
			{
				// A level with no save entry is always locked, whatever lastUnlocked is.
				SetButton(i, true);
			}
		}
	}

	/// <summary>
	/// Same rule as the level grid over exactly three daily entries. lastDailyUnlocked starts at 0
	/// from ReInitDailyChallenges and rises with each daily level that has more than two stars.
	/// </summary>
	private void InitializeDailyButtons()
	{
		for (int i = 0; i < 3; i++)
		{
			if (savedDailyChallengeData.data.ContainsKey("challenge" + dailyChallenges.challengeData[i].id))
			{
				if (savedDailyChallengeData.data["challenge" + dailyChallenges.challengeData[i].id] > 2)
				{
					lastDailyUnlocked = i + 1;
				}
				if (i <= lastDailyUnlocked)
				{
					SetDailyButton(i, false);
				}
				else
				{
					SetDailyButton(i, true);
				}
			}
			else
			{
				SetDailyButton(i, true);
			}
		}
	}

	private void SetButton(int index, bool locked)
	{
		Button button = ObjectPool.GetInstance().GetObject("levelButton").GetComponent<Button>();
		button.transform.SetParent(buttonComponents[index].transform);
		button.transform.localScale = Vector3.one;
		// The button is re-placed at the slot's origin with unit scale, because it may have come
		// from any earlier slot.
		button.transform.localPosition = Vector3.zero;
		button.gameObject.SetActive(true);
		if (locked)
		{
			LockedButton(button, index);
		}
		else
		{
			UnLockedButton(button, index);
		}
	}

	/// <summary>
	/// Child layout: 0 is a tinted image, 1 is shown only on locked buttons, 2 holds the
	/// StarController and 3 holds the id text.
	/// </summary>
	private void UnLockedButton(Button button, int index)
	{
		button.GetComponent<Image>().color = UnlockedButtonColor;
		button.transform.GetChild(0).GetComponent<Image>().color = Color.white;
		Text levelText = button.transform.GetChild(3).GetComponent<Text>();
		ChallengeData data = challenges.challengeData[index];
		levelText.text = data.id.ToString();
		button.transform.GetChild(3).GetComponent<Text>().color = Color.black;
		button.transform.GetChild(1).gameObject.SetActive(false);
		// Unlocked is only chosen when the save entry exists, so this lookup finds its key.
		button.transform.GetChild(2).GetComponent<StarController>().SetStar(savedChallengeData.data["challenge" + challenges.challengeData[index].id]);
		// The lambda captures index, the list position, not the challenge id shown as text.
		button.onClick.AddListener(() => OpenLevel(index));
		button.interactable = true;
	}
	private void LockedButton(Button button, int index)
	{
		button.GetComponent<Image>().color = Color.white;
		button.transform.GetChild(1).gameObject.SetActive(true);
		button.transform.GetChild(0).GetComponent<Image>().color = ChallengeUnlockedColor;
		button.transform.GetChild(3).GetComponent<Text>().color = Color.white;
		Text levelText = button.transform.GetChild(3).GetComponent<Text>();
		ChallengeData data = challenges.challengeData[index];
		levelText.text = data.id.ToString();
		button.transform.GetChild(2).GetComponent<StarController>().SetStar(0);
		button.onClick.AddListener(() => OpenLevel(index));

		button.transform.localScale = Vector3.one;
		button.onClick.AddListener(() => OpenLevel(index));
		// A non-interactable Button does not invoke onClick, so locked levels cannot be opened.
		button.interactable = false;
	}

	private void OpenLevel(int index)
	{
		scrollRect.StopMovement();
		// Disables the tapped button so a second tap cannot start the level again while the menu
		// changes.
		buttonComponents[index].GetComponentInChildren<Button>().interactable = false;
		GameServices.GetAudio().PlayTEffectType(Effect.PLAY);
		_menuManager.PresentMenu(MenuType.ChallengeInGame);

		Main.GetInstance().StartChallengeGame(index);
	}

	#region DAILY CHALLENGES

	/// <summary>
	/// Daily buttons are fixed scene objects, not pooled, and are reconfigured in place on each
	/// refresh.
	/// </summary>
	private void SetDailyButton(int index, bool locked)
	{
		var button = DailyChallengeButtons[index];
		button.gameObject.SetActive(true);
		if (locked)
			LockedDailyButton(button, index);
		else
		{
			UnLockedDailyButton(button, index);
		}
	}

	private void UnLockedDailyButton(Button button, int index)
	{
		// The same button is set up again on every refresh, so old listeners are removed first.
		button.onClick.RemoveAllListeners();
		button.GetComponent<Image>().color = UnlockedButtonColor;
		button.transform.GetChild(2).GetComponent<StarController>().SetStar(0);
		button.transform.GetChild(0).GetComponent<Image>().color = Color.white;
		Text levelText = button.transform.GetChild(3).GetComponent<Text>();
		ChallengeData data = dailyChallenges.challengeData[index];
		levelText.text = data.id.ToString();
		button.transform.GetChild(3).GetComponent<Text>().color = Color.black;
		button.transform.GetChild(1).gameObject.SetActive(false);
		button.transform.GetChild(2).GetComponent<StarController>().SetStar(savedDailyChallengeData.data["challenge" + dailyChallenges.challengeData[index].id]);
		button.onClick.AddListener(() => OpenDailyLevel(index));
		button.interactable = true;
	}
	private void LockedDailyButton(Button button, int index)
	{
		button.onClick.RemoveAllListeners();
		button.GetComponent<Image>().color = Color.white;
		button.transform.GetChild(2).GetComponent<StarController>().SetStar(0);
		button.transform.GetChild(1).gameObject.SetActive(true);
		button.transform.GetChild(0).GetComponent<Image>().color = DailyChallengeUnlockedColor;
		button.transform.GetChild(3).GetComponent<Text>().color = Color.white;
		Text levelText = button.transform.GetChild(3).GetComponent<Text>();
		ChallengeData data = dailyChallenges.challengeData[index];
		levelText.text = data.id.ToString();
		button.transform.GetChild(2).GetComponent<StarController>().SetStar(0);


		button.transform.localScale = Vector3.one;
		button.onClick.AddListener(() => OpenDailyLevel(index));
		button.interactable = false;
	}

	private void OpenDailyLevel(int index)
	{
		DailyChallengeButtons[index].GetComponentInChildren<Button>().interactable = false;
		GameServices.GetAudio().PlayTEffectType(Effect.PLAY);
		_menuManager.PresentMenu(MenuType.ChallengeInGame);
		Main.GetInstance().StartDailyChallenge(index);
	}
	#endregion
	private void OnBackToHomeButton()
	{
		GameServices.GetAudio().PlayTEffectType(Effect.UI_TAP);
		SendUIEvent("home");
		_menuManager.PresentMenu(MenuType.Main);
	}

	#region STAR ADD ANIMATIONS
	/// <summary>
	/// Bonus level 1 gives 1 star, level 2 gives 3 and level 3 gives 6, each with its own
	/// animation. Any other level does nothing.
	/// </summary>
	private void OnDailyStarAdded(Entitas.Group group, Entitas.Entity entity, int index, Entitas.IComponent component)
	{

		if (entity.dailyChallengeBonus.level == 1)
		{
			DailyBonusAnimation(1, 1);
		}
		else if (entity.dailyChallengeBonus.level == 2)
		{
			DailyBonusAnimation(2, 3);
		}
		else if (entity.dailyChallengeBonus.level == 3)
		{
			DailyBonusAnimation(3, 6);
		}
	}

	/// <summary>
	/// Stars are added 8/15 s apart after a 0.15 s delay. With loop 3 they land at about 0.15, 0.68
	/// and 1.22 s.
	/// </summary>
	private void DailyBonusAnimation(int anim, int loop)
	{
		LeanTween.delayedCall(0.15f, () =>
		{
			GetComponent<Animator>().PlayInFixedTime("Daily_Star_Anim_0" + anim);
			for (int i = 0; i < loop; i++)
			{
				LeanTween.delayedCall(8.0f / 15.0f * i, () =>
				{
					Pools.ui.starEntity.ReplaceStar(Pools.ui.star.value + 1);
					GameServices.GetAudio().PlayTEffectType(Effect.STAR_GAINED);
				});
			}
		});
		// Timed from this call, not from the 0.15 s delay. With loop 3 the return to Idle1 comes
		// at 1.6 s.
		LeanTween.delayedCall(8.0f / 15.0f * loop, () =>
		{
			GetComponent<Animator>().PlayInFixedTime("Idle1");
		});
	}

	/// <summary>
	/// Adds one star and plays the sound, then recurses after 8/15 s. With count 2 that is a star
	/// now, a star at about 0.53 s, and Idle1 at about 1.07 s.
	/// </summary>
	private void RewardedAnimationLoop(int count)
	{
		if (count == 0)
		{
			GetComponent<Animator>().PlayInFixedTime("Idle1");
			return;
		}
		GameServices.GetAudio().PlayTEffectType(Effect.STAR_GAINED);
		Pools.ui.starEntity.ReplaceStar(Pools.ui.star.value + 1);
		LeanTween.delayedCall(8.0f / 15.0f, () =>
		{
			RewardedAnimationLoop(count - 1);
		});
	}
	#endregion
	#region STAR UPDATE
	private void OnStarAdded(Entitas.Group group, Entitas.Entity entity, int index, Entitas.IComponent component)
	{
		StarText.GetComponent<AnimatedText>().SetInt(entity.star.value);
	}
	#endregion

	#region LEVEL RATIO
	private void SetRatioText()
	{
		var count = challenges.challengeData.Count;
		// The ratio is the index of the first saved level with fewer than 3 stars. If no such
		// level is found, every level counts.
		for (int i = 0; i < challenges.challengeData.Count; i++)
		{
			if (savedChallengeData.data.ContainsKey("challenge" + challenges.challengeData[i].id) == true)
			{
				if (savedChallengeData.data["challenge" + challenges.challengeData[i].id] < 3)
				{
					count = i;
					break;
				}
			}
		}
		// Levels without a save entry do not stop the scan. With saves of 3 stars at index 0, none
		// at index 1 and 1 star at index 2, ten levels show "2/10".
		LevelRatioText.text = count + "/" + challenges.challengeData.Count;
	}

	internal override void OnMenuWillAppear()
	{
		base.OnMenuWillAppear();
		StarText.text = Pools.ui.star.value.ToString();
		UpteDailyText();
		// Every subscription made here is removed in OnMenuDidDisappear. The two lists must stay
		// matched, or handlers pile up on each visit.
		GameServices.GetDailyChallengeManager().OnDailyChallengeActive += HandleOnDailyChallengeActive;
		GameServices.GetDailyChallengeManager().OnDailyChallengeExpire += HandleOnDailyChallengeExpire;
		GameServices.GetDailyChallengeManager().OnDailyChallengeUpdate += HandleOnDailyChallengeUpdate;
		Pools.ui.GetGroup(UiMatcher.DailyChallengeBonus).OnEntityAdded += OnDailyStarAdded;
		Pools.ui.GetGroup(UiMatcher.Star).OnEntityAdded += OnStarAdded;
	}

	internal override void OnMenuDidAppear()
	{
		base.OnMenuDidAppear();
		// The slots exist only after Start, so before that the window is not rebuilt. The range
		// matches the one OnMenuDidDisappear returns.
		if (buttonComponents.Count > 0)
		{
			InitializeButtons(tempMin * rowSize, tempMin * rowSize + activateButtonCount);
			SetRatioText();
		}
		if (dailyChallenges != null)
			ReInitDailyChallenges();
	}

	internal override void Present(Action onComplete)
	{
		onComplete();
	}

	internal override void OnMenuWillDisappear()
	{
		base.OnMenuWillDisappear();
		// Ends every pending LeanTween tween and delayed call, including the star steps and Idle1
		// switches scheduled above.
		LeanTween.cancelAll(true);
	}
	internal override void OnMenuDidDisappear()
	{
		base.OnMenuDidDisappear();
		if (buttonComponents.Count > 0)
		{
			// Returns the same window that OnMenuDidAppear builds, so the next appearance starts
			// from an empty window and reloads lock state.
			ReturnButtons(tempMin * rowSize, tempMin * rowSize + activateButtonCount);
		}

		GameServices.GetDailyChallengeManager().OnDailyChallengeActive -= HandleOnDailyChallengeActive;
		GameServices.GetDailyChallengeManager().OnDailyChallengeExpire -= HandleOnDailyChallengeExpire;
		GameServices.GetDailyChallengeManager().OnDailyChallengeUpdate -= HandleOnDailyChallengeUpdate;
		Pools.ui.GetGroup(UiMatcher.DailyChallengeBonus).OnEntityAdded -= OnDailyStarAdded;
		Pools.ui.GetGroup(UiMatcher.Star).OnEntityAdded -= OnStarAdded;
	}
	#endregion
	#region UI ANALYTICS
	public void SendUIEvent(string str)
	{
		var param = new Dictionary<string, string>();
		param.Add("type", str);
		GameServices.GetAnalytics().TrackEvent(GameConfig.ANALYTICS__UI, param);
	}
	#endregion

	#region DAILY TIMER
	private void HandleOnDailyChallengeExpire(DailyChallengeManager manager)
	{
		UpteDailyText();
	}

	private void HandleOnDailyChallengeActive(DailyChallengeManager manager)
	{
		UpteDailyText();
		ReInitDailyChallenges();
	}

	private void HandleOnDailyChallengeUpdate(DailyChallengeManager manager)
	{
		UpteDailyText();
	}

	public void UpdateWithTimeSpan(TimeSpan duration, TimeSpan remainingTime)
	{
		// TimeSpan.Hours drops whole days, so 1 day, 2 h and 5 min shows "02:05".
		DailyChallengeText.text = remainingTime.Hours.ToString("D2") + ":" + remainingTime.Minutes.ToString("D2");
	}

	private void ReInitDailyChallenges()
	{
		// The daily set may have changed, so unlock progress restarts before the buttons are
		// rebuilt.
		lastDailyUnlocked = 0;
		dailyChallenges = GameServices.GetDailyChallengeManager().GetDailyChallenge();
		savedDailyChallengeData = GameServices.GetDailyChallengeManager().GetDailySavedChallengeData();

		InitializeDailyButtons();
	}

	public void UpteDailyText()
	{
		DailyChallengeManager manager = GameServices.GetDailyChallengeManager();
		// With no active daily challenge, the text keeps its previous value.
		if (manager.hasActiveDailyChallenge)
			UpdateWithTimeSpan(manager.activeDailyChallenge.Value.duration, manager.activeDailyChallenge.Value.remainingTime);
	}
	#endregion

	void OnDestroy()
	{
		BackToHome.onClick.RemoveListener(OnBackToHomeButton);
	}

	internal override bool HandleBackButton()
	{
		// Unlike the home button, this path plays no tap sound and sends no analytics event.
		_menuManager.PresentMenu(MenuType.Main);
		return true;
	}
}
