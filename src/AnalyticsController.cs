/*
 * Keeps the shared game-state record's statistics current by listening for entities added to
 * groups on the core and ui pools. Start caches the game-state entity and subscribes the handlers.
 * An explosion adds 5 to score and counts the block as destroyed before or after last call. A
 * camera-target change sets distance, and each new star raises starEarn. Update adds real time to
 * a local clock and writes it back as whole seconds. OnDestroy removes the same handlers Start
 * added.
 */
using Entitas;
using UnityEngine;

public class AnalyticsController : MonoBehaviour {
    Entity gameStateEntity;
    float duration;
    int gameIndex;

    void Awake () {
    }

    void Start () {
        // Start reads the game-state entity, so it must already exist; SaveGameController creates
        // it in its Awake.
        gameStateEntity = Pools.core.gameStateEntity;

        Pools.core.GetGroup(CoreMatcher.Explosion).OnEntityAdded += OnPieceExplosion;
        Pools.core.GetGroup(CoreMatcher.TargetCamera).OnEntityAdded += OnCameraPositionChanged;
        Pools.ui.GetGroup(UiMatcher.Star).OnEntityAdded += OnStarAdded;

        gameIndex = Pools.core.gameStateEntity.gameState.data.gameIndex;
        // Seeding from the stored duration lets a resumed game keep counting from where it
        // stopped.
        duration = Pools.core.gameState.data.duration;
    }

    void OnDestroy () {
        Pools.core.GetGroup(CoreMatcher.Explosion).OnEntityAdded -= OnPieceExplosion;
        Pools.core.GetGroup(CoreMatcher.TargetCamera).OnEntityAdded -= OnCameraPositionChanged;
        Pools.ui.GetGroup(UiMatcher.Star).OnEntityAdded -= OnStarAdded;
    }

    void OnPieceExplosion (Group group, Entity entity, int index, IComponent component) {
        gameStateEntity.gameState.data.score += 5;

        if (gameStateEntity.gameState.data.lastCallTriggered) {
            gameStateEntity.gameState.data.blocksDestroyedAfterLastCall++;
        }
        else {
            gameStateEntity.gameState.data.blocksDestroyedBeforeLastCall++;
        }

        // The total is rebuilt as the sum of the two split counters, so it always equals before
        // plus after.
        gameStateEntity.gameState.data.blocksDestroyed = gameStateEntity.gameState.data.blocksDestroyedAfterLastCall + gameStateEntity.gameState.data.blocksDestroyedBeforeLastCall;
    }

    void OnCameraPositionChanged (Group group, Entity entity, int index, IComponent component) {
        // Distance is how far the camera is below START_POINT; for example, START_POINT 10 and
        // camera y -25 give 35.
        gameStateEntity.gameState.data.distance = (int) (GameConfig.START_POINT - entity.targetCamera.position.y);
    }

    void OnStarAdded (Group groub, Entity entity, int index, IComponent component) {
        Pools.core.gameStateEntity.gameState.data.starEarn += 1;
    }

    void PrintData () {
        Debug.Log("Score->" + gameStateEntity.gameState.data.score + " index->" + gameStateEntity.gameState.data.gameIndex + " duration->" + gameStateEntity.gameState.data.duration + " distance->" + gameStateEntity.gameState.data.distance + " bd->" + gameStateEntity.gameState.data.blocksDestroyed + " bdaft->" + gameStateEntity.gameState.data.blocksDestroyedAfterLastCall + " bdbef->" + gameStateEntity.gameState.data.blocksDestroyedBeforeLastCall + " starEarn->" + gameStateEntity.gameState.data.starEarn + " starCount->" + gameStateEntity.gameState.data.starCount + " level->" + gameStateEntity.gameState.data.level + " noll->" + gameStateEntity.gameState.data.numberOfLoadedLevels + " hTrigger->" + gameStateEntity.gameState.data.highscoreTriggered + " lcTrigger->" + gameStateEntity.gameState.data.lastCallTriggered);
    }

    void Update () {
        duration += Time.deltaTime;
        // The value is truncated each frame, so 12.9 seconds is stored as 12.
        gameStateEntity.gameState.data.duration = (int) duration;
    }
}
