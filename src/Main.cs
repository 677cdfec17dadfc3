/*
 * Scene entry point that initializes services, the object pool and the UI-pool systems, runs those
 * systems every frame, and creates one game-mode GameObject per session (endless, challenge or
 * daily challenge). Game-over and home paths return pooled objects, destroy that object and
 * present a menu. Endless and challenge game-overs also count losses to decide when an
 * interstitial is shown after a configured delay. Update relies on Start having built systems, and
 * GetInstance returns the instance set in Awake.
 */
using UnityEngine;
using Entitas;
using System.Collections;
using MenuSystem;
using System.Collections.Generic;

public class Main : MonoBehaviour
{
    public MenuManager menuManager;

    static Main instance;

    GameObject gameMode;

    Systems systems;

    /// <summary>
    /// Losses since the last scheduled interstitial; reset to 0 only when one is scheduled.
    /// </summary>
    int numberOfLoseWithoutInterstitital;

    public static Main GetInstance()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
        GameServices.Initialize();

        Input.multiTouchEnabled = false;
        Application.targetFrameRate = 60;

        ChangeQualitySettings();

    }

    void Update()
    {
        // Escape is ignored while the loading circle is visible.
        if (Input.GetKeyDown(KeyCode.Escape) && !LoadingCircle.isVisible)
        {
            menuManager.HandleBackButton();
        }

        systems.Execute();
    }

    void Start()
    {

        // The pool is filled before systems start.
        InitializeObjectPool();

        // Initialize systems
        systems = new Systems()
            .Add(Pools.ui.CreateSystem<ScoreSystem>())
            .Add(Pools.ui.CreateSystem<StarSystem>());

        systems.Initialize();
        
    }

    public void StartEndlessGame()
    {
        gameMode = new GameObject("EndlessGame");
        gameMode.AddComponent<EndlessGameController>();
        GameServices.GetAdvertising().PersistAdStatus();
    }

    /// <summary>
    /// An interstitial is scheduled only with no remove-ads purchase, ads enabled and one loadable,
    /// and then either when the count is a multiple of numberOfLoseThreshold or when the run lasted
    /// longer than durationThreshold. With a threshold of 3, the third loss since the last ad
    /// qualifies, and a long run can qualify earlier.
    /// </summary>
    public void EndlessGameOver()
    {
        numberOfLoseWithoutInterstitital++;
        LeanTween.cancelAll(true);
        DestroyEndlessGame();
        int duration = Pools.core.gameState.data.duration;
        if (!GameServices.GetStoreManager().hasRemoveAds && Configuration.DefaultConfiguration.isAdOn)
        {
            if (GameServices.GetAdvertising().CanShowInterstitial(MoPubAdUnits.INTERSTITIAL))
            {
                if (numberOfLoseWithoutInterstitital % Configuration.DefaultConfiguration.numberOfLoseThreshold == 0 || duration > Configuration.DefaultConfiguration.durationThreshold)
                {
                    StartCoroutine(ShowInterstitialWithDelay());
                    numberOfLoseWithoutInterstitital = 0;
                }
            } 
        }
    }

    /// <summary>
    /// Creates a core challenge entity with isDaily false before the controller, and
    /// DestroyChallengeGame later reads that flag.
    /// </summary>
    public void StartChallengeGame(int level)
    {
        ChallengeData data = GameServices.GetChallengeManager().GetChallengeGenerator().challengeData[level];
        Pools.core.CreateEntity().AddChallenge(data, false);

        gameMode = new GameObject("Challenge Game " + level);
        ChallengeGameController controller = gameMode.AddComponent<ChallengeGameController>();
        controller.Init(data);
        GameServices.GetAdvertising().PersistAdStatus();
    }

    public void StartDailyChallenge(int level)
    {
        ChallengeData data = GameServices.GetDailyChallengeManager().GetDailyChallenge().challengeData[level];
        Pools.core.CreateEntity().AddChallenge(data, true);

        gameMode = new GameObject("Daily Challenge Game " + level);
        ChallengeGameController controller = gameMode.AddComponent<ChallengeGameController>();
        controller.Init(data);
        GameServices.GetAdvertising().PersistAdStatus();
    }

    /// <summary>
    /// Uses only the challenge loss threshold; run duration plays no part here.
    /// </summary>
    public void ChallengeGameOver()
    {
        numberOfLoseWithoutInterstitital++;
        DestroyChallengeGame();

        if (!GameServices.GetStoreManager().hasRemoveAds && Configuration.DefaultConfiguration.isAdOn)
        { 
            if (GameServices.GetAdvertising().CanShowInterstitial(MoPubAdUnits.INTERSTITIAL) &&
            numberOfLoseWithoutInterstitital % Configuration.DefaultConfiguration.numberOfLoseThresholdForChallenge == 0)
            {
                StartCoroutine(ShowInterstitialWithDelay());
                numberOfLoseWithoutInterstitital = 0;
            }
        }
    }

    /// <summary>
    /// Pooled objects are returned before Destroy so they are not destroyed with gameMode; the
    /// camera goes back to its start position.
    /// </summary>
    void DestroyEndlessGame()
    {
        ReturnGameObjects();
        Destroy(gameMode);
        menuManager.PresentMenu(MenuType.Main);
        Camera.main.transform.position = new Vector3(0, 0, -10);
    }

    /// <summary>
    /// Values are copied from core state first and only the copies are used after teardown. A daily
    /// level counts as won with starCount 3 and starEarn above 0; the achievement is set only for
    /// level 3, and the bonus entity is created 0.2 seconds after the Challenge menu is presented.
    /// </summary>
    void DestroyChallengeGame()
    {
        int starEarn = Pools.core.gameState.data.starEarn;
        int starCount = Pools.core.gameState.data.starCount;
        bool isDaily = Pools.core.challenge.isDaily;
        int level = Pools.core.gameState.data.level;

        ReturnGameObjects();

		Destroy(gameMode);

        menuManager.PresentMenu(MenuType.Challenge);

        if (isDaily)
        {
            Debug.Log("Star earn:" + starEarn + " Star Count:" + starCount);
            if (starCount == 3 && starEarn > 0)
            {
                Debug.Log("You won daily level " + level);
                if (level == 3)
                {
                    GameServices.GetAchievementService().SetProgress(AchievementType.DAILY_CHALLENGE, level);
                }

                LeanTween.delayedCall(0.2f, ()=>
                {
                    Pools.ui.CreateEntity().AddDailyChallengeBonus(level);            
                });
                
            }
        }
		
    }

    IEnumerator ShowInterstitialWithDelay()
    {
        yield return new WaitForSeconds(Configuration.DefaultConfiguration.interstitial_delay);
        ShowInterstitial(MoPubAdUnits.INTERSTITIAL);
    }

	/// <summary>
	/// The banner is hidden before the interstitial is shown.
	/// </summary>
	void ShowInterstitial(MoPubAdUnits type)
	{
		GameServices.GetAdvertising().HideBanner();
		GameServices.GetAdvertising().ShowInterstitial(type, true);
    }

    /// <summary>
    /// Each entity link is removed before its object returns to the pool, so a reused object
    /// carries no old entity. GetComponentsInChildren without arguments finds only active objects.
    /// </summary>
    void ReturnGameObjects()
    {
        PooledObject[] pooledObjects = gameMode.GetComponentsInChildren<PooledObject>();
        for (int i = 0; i < pooledObjects.Length; i++)
        {
            var link = pooledObjects[i].gameObject.GetEntityLink();
            if (link != null)
            {
                link.Unlink();
            }
            pooledObjects[i].ReturnObject();
        }
    }
    
    /// <summary>
    /// Endless games are saved and challenges report their end before the shared teardown.
    /// </summary>
    public void OnHomeButton()
    {
        if (gameMode.GetComponent<EndlessGameController>() != null)
        {
            gameMode.GetComponent<SaveGameController>().SaveGame();
        }
        else if (gameMode.GetComponent<ChallengeGameController>() != null)
        {
            GameServices.GetEventManager().SendChallengeOver();
        }

        ReturnGameObjects();
        Destroy(gameMode);
        
        menuManager.PresentMenu(MenuType.Main);
    }

    void OnApplicationPause(bool isPaused)
    {
        // Runs on resume only.
        if (!isPaused)
            GameServices.GetAdvertising().ResetRewarded();
    }

    void OnDestroy()
    {
        // Clears reactive systems, then the UI pool's components and state.
        systems.ClearReactiveSystems();

        Pools.ui.ClearComponentPools();
        Pools.ui.Reset();
        
    }

    /// <summary>
    /// The keys registered here are the names GetObject and ReturnObject use, such as "star" in
    /// InGameMenu.
    /// </summary>
    void InitializeObjectPool()
    {
        ObjectPool.GetInstance().Init(transform);


        ObjectPool.GetInstance().RegisterObject("Prefabs/Piece0Prefab", "piece0", 5);
        ObjectPool.GetInstance().RegisterObject("Prefabs/Piece1Prefab", "piece1", 5);
        ObjectPool.GetInstance().RegisterObject("Prefabs/Piece2Prefab", "piece2", 5);
        ObjectPool.GetInstance().RegisterObject("Prefabs/Piece3Prefab", "piece3", 5);
        ObjectPool.GetInstance().RegisterObject("Prefabs/Piece4Prefab", "piece4", 5);
        ObjectPool.GetInstance().RegisterObject("Prefabs/Piece5Prefab", "piece5", 5);
        ObjectPool.GetInstance().RegisterObject("Prefabs/Piece6Prefab", "piece6", 5);

        ObjectPool.GetInstance().RegisterObject("Prefabs/Piece0ExplosionPrefab", "piece0Explosion", 1);
        ObjectPool.GetInstance().RegisterObject("Prefabs/Piece1ExplosionPrefab", "piece1Explosion", 1);
        ObjectPool.GetInstance().RegisterObject("Prefabs/Piece2ExplosionPrefab", "piece2Explosion", 1);
        ObjectPool.GetInstance().RegisterObject("Prefabs/Piece3ExplosionPrefab", "piece3Explosion", 1);
        ObjectPool.GetInstance().RegisterObject("Prefabs/Piece4ExplosionPrefab", "piece4Explosion", 1);
        ObjectPool.GetInstance().RegisterObject("Prefabs/Piece5ExplosionPrefab", "piece5Explosion", 1);
        ObjectPool.GetInstance().RegisterObject("Prefabs/Piece6ExplosionPrefab", "piece6Explosion", 1);

        ObjectPool.GetInstance().RegisterObject("Prefabs/Target0Prefab", "target0", 1);
        ObjectPool.GetInstance().RegisterObject("Prefabs/ExplosionParticles", "explosionParticles", 1);
        ObjectPool.GetInstance().RegisterObject("Prefabs/TutorialHand", "tutorialHand", 1);
        ObjectPool.GetInstance().RegisterObject("Prefabs/StarPrefab", "star", 1);
        ObjectPool.GetInstance().RegisterObject("Prefabs/Ruler", "ruler", 2);
		ObjectPool.GetInstance().RegisterObject("Prefabs/ChallengeRuler", "challengeRuler", 3);
		ObjectPool.GetInstance().RegisterObject("Prefabs/Ground", "ground", 1);
        ObjectPool.GetInstance().RegisterObject("Prefabs/LevelButton", "levelButton", 15);

        ObjectPool.GetInstance().RegisterObject("Prefabs/SkinButton", "skinButton", 21);
    }

    void ChangeQualitySettings()
    {
		// 0 turns multisample anti-aliasing off.
		QualitySettings.antiAliasing = 0;
    }

}
