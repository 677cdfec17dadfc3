/*
 * Loads the saved star total into a UI entity at start, then writes it back to the database each
 * time the star component is added.
 */
using UnityEngine;
using Entitas;
using System.Collections.Generic;

public class StarSystem : IInitializeSystem, IReactiveSystem, IReactiveExecuteSystem  {
    public void Initialize()
    {
        Pools.ui.CreateEntity().AddStar(GameServices.GetDB().GetInt(GameConfig.STAR_KEY, 0));
    }

    public TriggerOnEvent trigger
    {
        get
        {
            return UiMatcher.Star.OnEntityAdded();
        }
    }

    public void Execute(List<Entity> entities)
    {
        foreach (var e in entities)
        {
            GameServices.GetDB().SetInt(GameConfig.STAR_KEY, e.star.value);
        }
    }
}
