/*
 * Walks the player through the three tutorial pieces. Initialize disables every clickable entity
 * except the step 1 piece. Each batch of explosions then logs the current step to analytics,
 * advances the step and enables the matching piece. Once step 4 is reached, it moves to 5, makes
 * the gravity entities clickable again and saves the tutorial as done.
 */
using UnityEngine;
using System.Collections.Generic;
using Entitas;

public class TutorialSystem : IInitializeSystem, IReactiveSystem {

    int step = 1;

    public void Initialize()
    {
        var entities = Pools.core.GetGroup(CoreMatcher.Clickable).GetEntities();

        foreach (var entity in entities)
        {
            entity.IsClickable(false);
        }

        var tuteorialEntity = Pools.core.GetGroup(CoreMatcher.TutorialPiece).GetEntities();

        foreach (var e in tuteorialEntity)
        {
            if (e.tutorialPiece.step == step)
            {
                e.IsClickable(true);
                Pools.core.tutorialEntity.ReplaceTutorial(step);
            }
        }
    }

    public Entitas.TriggerOnEvent trigger
    {
        get { return CoreMatcher.Explosion.OnEntityAdded(); }
    }

    /// <summary>
    /// Runs once per batch, so several explosions collected together advance only one step.
    /// </summary>
    public void Execute(List<Entitas.Entity> entities)
    {
        if (step < 4)
        {
            Dictionary<string, string> eventList = new Dictionary<string, string>
            {
                {"step", step.ToString() },
            };

            GameServices.GetAnalytics().TrackEvent(GameConfig.ANALYTICS__TUTORIAL_FUNNEL, eventList);

            step++;

            Pools.core.tutorialEntity.ReplaceTutorial(step);

            var tutorialEntities = Pools.core.GetGroup(CoreMatcher.TutorialPiece).GetEntities();

            foreach (var entity in tutorialEntities)
            {
                if (entity.tutorialPiece.step == step)
                {
                    entity.IsClickable(true);
                }
            }
        }

        // Reached in the same call as the third explosion, since no piece has step 4: that call
        // logs step 3, goes to 4 and then straight to 5.
        if (step == 4)
        {
            step++;

            Pools.core.tutorialEntity.ReplaceTutorial(step);

            var gravityEntities = Pools.core.GetGroup(CoreMatcher.Gravity).GetEntities();
            foreach (var entity in gravityEntities)
            {
                // Skips the target and any entities that are already clickable.
                if (!entity.isClickable && !entity.isTarget)
                {
                    entity.IsClickable(true);
                }
            }
            GameServices.GetDB().SetBool(GameConfig.TUTORIAL_KEY, true);
        }
    }
}
