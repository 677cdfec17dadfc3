/*
 * Drives endless mode. Awake subscribes the tutorial and game-over handlers, attaches the helpers
 * and builds the pipeline, adding the tutorial systems when a tutorial entity exists. Start
 * initializes the systems and sends the start event, and FixedUpdate executes them. On game over,
 * the screen fades to grayscale, the save is deleted and, after 3.5 seconds, the game ends through
 * Main. Tutorial steps 0, 1 and 4 show the hand, start its pointer coroutine and stop it.
 */
using System.Collections;
using System.Collections.Generic;
using Entitas;
using UnityEngine;

public class EndlessGameController : MonoBehaviour {
    Systems systems;

    float timeElapsed;

    GameObject tutorialHand;

    Coroutine tutorialCoroutine;

    void Awake () {
        // Subscribing before SaveGameController is added means the tutorial entity it creates in
        // its Awake already reaches OnTutorial with step 0.
        Pools.core.GetGroup(CoreMatcher.Tutorial).OnEntityAdded += OnTutorial;
        Pools.core.GetGroup(CoreMatcher.GameOver).OnEntityAdded += OnLastCallTriggered;

        gameObject.AddComponent<ViewController>();
        gameObject.AddComponent<SaveGameController>();
        gameObject.AddComponent<InputController>();
        gameObject.AddComponent<AnalyticsController>();

        systems = new Systems()
            .Add(Pools.core.CreateSystem<ProcessInputSystem>())
            .Add(Pools.core.CreateSystem<RemoveFallenObjectSystem>())
            .Add(Pools.core.CreateSystem<TargetCameraSystem>())
            .Add(Pools.core.CreateSystem<EndlessLevelSystem>())
            .Add(Pools.core.CreateSystem<GravitySystem>())
            .Add(Pools.core.CreateSystem<EndlessStarGeneratorSystem>())
            .Add(Pools.core.CreateSystem<EndlessStarCollectorSystem>())
            .Add(Pools.core.CreateSystem<StartBoosterSystem>());

        // This check runs after SaveGameController's Awake, which creates the tutorial entity when
        // the tutorial flag is unset.
        if (Pools.core.hasTutorial) {
            systems.Add(Pools.core.CreateSystem<TutorialPieceSystem>());
            systems.Add(Pools.core.CreateSystem<TutorialSystem>());
        }
    }

    void Start () {
        systems.Initialize();

        GameStateComponent gameStateComponent = Pools.core.gameState;

        // A game counts as new when there is no save or the tutorial flag is not yet set.
        bool isNew = (GameServices.GetSaveGameManager().LoadGame() == null || !GameServices.GetDB().GetBool(GameConfig.TUTORIAL_KEY, defaultValue: false));
        GameServices.GetEventManager().SendEndlessStart(isNew);
    }

    void OnDestroy () {
        Pools.core.GetGroup(CoreMatcher.Tutorial).OnEntityAdded -= OnTutorial;
        Pools.core.GetGroup(CoreMatcher.GameOver).OnEntityAdded -= OnLastCallTriggered;

        systems.ClearReactiveSystems();
        Pools.core.ClearComponentPools();
        Pools.core.Reset();
    }

    /// <summary>
    /// Runs when a GameOver entity is added: it starts the last-call sequence and destroys that
    /// entity at the end.
    /// </summary>
    void OnLastCallTriggered (Group group, Entity entity, int index, IComponent component) {
        Pools.ui.CreateEntity().IsTriggerLastCall(true);

        Pools.core.gameStateEntity.gameState.data.lastCallTriggered = true;

        GameServices.GetSaveGameManager().DeleteSavedGame();

        Camera.main.backgroundColor = new Color(1, 1, 1, 1);

        // Tweens the grayscale amount from 0 to 1 over 0.4 seconds through ChangeCameraColor.
        LeanTween.value(gameObject, ChangeCameraColor, 0f, 1f, 0.4f);

        // Turns the image black at 3 seconds, and ends the game at 3.5 seconds.
        LeanTween.delayedCall(3f, () => {
            Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Grayscale>().TriggerBlack();
        });
        LeanTween.delayedCall(3.5f, () => {
            GameServices.GetEventManager().SendEndlessGameOver();
            Main.GetInstance().EndlessGameOver();
        });

        Pools.core.DestroyEntity(entity);
    }

    void ChangeCameraColor (float val) {
        Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Grayscale>().effectAmount = val;
    }

    /// <summary>
    /// Steps other than 0, 1 and 4 are ignored; step 4 relies on the hand created at step 0.
    /// </summary>
    void OnTutorial (Group group, Entity entity, int index, IComponent component) {
        if (entity.tutorial.step == 0) {
            tutorialHand = ObjectPool.GetInstance().GetObject("tutorialHand");
            tutorialHand.transform.SetParent(transform);
            tutorialHand.SetActive(true);
        }
        else if (entity.tutorial.step == 1) {
            tutorialCoroutine = StartCoroutine(TutorialUIUpdate());
        }
        else if (entity.tutorial.step == 4) {
            if (tutorialCoroutine != null) {
                StopCoroutine(tutorialCoroutine);
                tutorialCoroutine = null;
            }
            tutorialHand.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Every 0.5 seconds, finds the piece for the current tutorial step, floats "Tap!" there and
    /// puts the hand 1.5 units below it. The hand alternates between scale 1.25 and 0.75. It loops
    /// until stopped.
    /// </summary>
    IEnumerator TutorialUIUpdate () {
        int state = 0;

        while (true) {
            yield return new WaitForSeconds(0.5f);

            Entity[] tutorialPieces = Pools.core.GetGroup(CoreMatcher.TutorialPiece).GetEntities();

            foreach (var pieces in tutorialPieces) {
                if (pieces.tutorialPiece.step == Pools.core.tutorial.step) {
                    GameObject go = pieces.view.gameObject;
                    // The integer division gives a box of 216 by 108 on a 1080-wide screen.
                    FloatingTextManager.CreateFloatingText("Tap!", go.transform.position, 0.5f, 0, 3, new Vector2(Screen.width / 10 * 2, Screen.width / 10), null, null, TextAnchor.MiddleCenter);

                    tutorialHand.transform.position = go.transform.position - new Vector3(0f, 1.5f, 0f);
                }
            }

            if (state % 2 == 0) {
                LeanTween.scale(tutorialHand, Vector3.one * 1.25f, 0.5f);
            }
            else {
                LeanTween.scale(tutorialHand, Vector3.one * 0.75f, 0.5f);
            }
            state++;
        }
    }

    void FixedUpdate () {
        systems.Execute();
    }

    void Update () {
        // Pressing B adds a start booster with ITERATION_COUNT.
        if (Input.GetKeyDown(KeyCode.B)) {
            Pools.core.CreateEntity().AddStartBooster(GameConfig.ITERATION_COUNT);
        }
    }
}
