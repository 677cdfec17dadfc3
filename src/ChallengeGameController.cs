/*
 * Runs one challenge round. Awake attaches the view, save, input and analytics helpers and builds
 * the system pipeline. The systems are only initialized when Init is called, and FixedUpdate
 * executes them. Game-over and challenge-completed group events lead to handlers that play a sound
 * and, after a short delay, send the challenge-over event and return through Main. OnDestroy
 * unhooks the handlers, clears the reactive systems and resets the core pool.
 */
using Entitas;
using UnityEngine;

public class ChallengeGameController : MonoBehaviour {
    Systems systems;

    float timeElapsed;

    void Awake () {
        // SaveGameController is added before AnalyticsController so that the game-state entity
        // exists when the analytics Start runs.
        gameObject.AddComponent<ViewController>();
        gameObject.AddComponent<SaveGameController>();
        gameObject.AddComponent<InputController>();
        gameObject.AddComponent<AnalyticsController>();

        // The order added here is the order the systems execute on each fixed step.
        systems = new Systems()
            .Add(Pools.core.CreateSystem<ProcessInputSystem>())
            .Add(Pools.core.CreateSystem<RemoveFallenObjectSystem>())
            .Add(Pools.core.CreateSystem<TargetCameraSystem>())
            .Add(Pools.core.CreateSystem<ChallengeLevelSystem>())
            .Add(Pools.core.CreateSystem<GravitySystem>())
            .Add(Pools.core.CreateSystem<ChallengeStarGeneratorSystem>())
            .Add(Pools.core.CreateSystem<ChallengeStarCollectorSystem>());
    }

    void Start () {
        Pools.core.GetGroup(CoreMatcher.GameOver).OnEntityAdded += OnChallengeFailed;
        Pools.core.GetGroup(CoreMatcher.ChallengeCompleted).OnEntityAdded += OnChallengeCompleted;

        GameStateComponent gameStateComponent = Pools.core.gameState;
    }

    public void Init (ChallengeData data) {
        GameServices.GetEventManager().SendChallengeStart();
        systems.Initialize();
    }

    void FixedUpdate () {
        systems.Execute();
    }

    void OnDestroy () {
        Pools.core.GetGroup(CoreMatcher.GameOver).OnEntityAdded -= OnChallengeFailed;
        Pools.core.GetGroup(CoreMatcher.ChallengeCompleted).OnEntityAdded -= OnChallengeCompleted;

        systems.ClearReactiveSystems();
        // Clearing and resetting the core pool leaves no entities or components behind for the
        // next game.
        Pools.core.ClearComponentPools();
        Pools.core.Reset();
    }

    void OnChallengeCompleted (Group group, Entity entity, int index, IComponent component) {
        GameServices.GetAudio().PlayTEffectType(Effect.LEVEL_COMPLETED);

        // The reward applies only when fewer than 3 stars were already held. The ui star total
        // rises by exactly one, whether starCount was 0 or 2, and the challenge is then recorded
        // with 3 stars.
        if (Pools.core.gameState.data.starCount < 3) {
            Pools.ui.starEntity.ReplaceStar(Pools.ui.star.value + 1);

            // Update challenge State
            if (Pools.core.challenge.isDaily) {
                GameServices.GetDailyChallengeManager().SetDailyChallengeData(Pools.core.challenge.data.id, 3);
            }
            else {
                GameServices.GetChallengeManager().SetChallengeData(Pools.core.challenge.data.id, 3);
            }

            Entity[] entities = Pools.core.GetGroup(CoreMatcher.ChallengeStarRuler).GetEntities();

            // Only star-ruler entities whose count is 3 are flagged for collection.
            foreach (var ent in entities) {
                if (ent.challengeStarRuler.count == 3) {
                    ent.IsCollectStar(true);
                }
            }
        }

        // The end event and the return to Main happen 1.5 seconds after completion.
        LeanTween.delayedCall(1.5f, () => {
            GameServices.GetEventManager().SendChallengeOver();
            Main.GetInstance().ChallengeGameOver();
        });
    }

    void OnChallengeFailed (Group group, Entity entity, int index, IComponent component) {
        GameServices.GetAudio().PlayTEffectType(Effect.END);

        // A failure waits 1 second before the same end event and return as a completion.
        LeanTween.delayedCall(1f, () => {
            GameServices.GetEventManager().SendChallengeOver();
            Main.GetInstance().ChallengeGameOver();
        });
    }

    void ChangeCameraColor (float val) {
        Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Grayscale>().effectAmount = val;
    }
}
