/*
 * Spawns an endless-mode star at the left edge each time the camera's whole-number descent reaches
 * a new multiple of 10, one band of 10 below it; createdStar counts the bands already served.
 */
using UnityEngine;
using Entitas;
using System.Collections.Generic;

public class EndlessStarGeneratorSystem : IInitializeSystem, IReactiveSystem, IReactiveExecuteSystem {

    int distance;
    int createdStar;

    public void Initialize()
    {
        distance = (int)(GameConfig.START_POINT - Pools.core.targetCamera.position.y);
        // Starting at depth 27 counts 2 bands served and places a star at START_POINT - 30.
        createdStar = distance / 10;
        ObjectCreator.CreateStar(new CustomVector3(-GameConfig.CAMERA_SIZE / 2f, GameConfig.START_POINT - distance / 10 * 10 - 10));
    }

    public TriggerOnEvent trigger
    {
        get { return CoreMatcher.TargetCamera.OnEntityAdded(); }
    }

    public void Execute(List<Entity> entities)
    {
        foreach (var e in entities)
        {
            distance = (int)(GameConfig.START_POINT - Pools.core.targetCamera.position.y);

            // Only frames landing exactly on a multiple spawn a star: depth 30 then spawns one at
            // START_POINT - 40.
            if (distance % 10 == 0 && distance/10 > createdStar)
            {
                createdStar++;
                ObjectCreator.CreateStar(new CustomVector3(-GameConfig.CAMERA_SIZE / 2f, GameConfig.START_POINT - distance / 10 * 10 - 10));

            }
        }
    }
}
