using UnityEngine;
using Entitas.CodeGenerator;
using System.Linq;
using Entitas;

/// <summary>
/// Camera position last published; it is replaced only when the player reaches a new depth.
/// </summary>
[Core, SingleEntity]
public class TargetCameraComponent : Entitas.IComponent
{
    public CustomVector3 position;
}

/// <summary>
/// Moves the camera with the player and publishes depth progress for the star systems.
/// </summary>
public class TargetCameraSystem : Entitas.IExecuteSystem
{
    //distance counter of camera's traveled distance
    int distance;
    int numberOfLoadedLevels;

    //game start point of camera (y axis)
    float startPoint = GameConfig.START_POINT;
    //X axis between -thresholValue and thresholdValue camera will track actual postion, oder wise will follow last tracking possition
    float thresholdValue = GameConfig.CAMERA_FOLLOW_THRESHOLD;
    //3t will be subtracted from actual player's position to tell camera to go a little bit above
    float camTrackingValue = GameConfig.CAMERA_TRACKING_POINT;

    public void Execute()
    {
        Entity targetEntity = Pools.core.targetEntity;
        Entity cameraEntity = Pools.core.targetCameraEntity;

        if (targetEntity != null && cameraEntity != null)
        {
            //if player is between thecsholdValue, camera will follow it's position
            if (System.Math.Abs(targetEntity.view.transform.position.x) < thresholdValue)
            {
                CustomVector3 posVector = new CustomVector3(0, targetEntity.view.transform.position.y - camTrackingValue, - GameConfig.LEVEL_HEIGHT);
                cameraEntity.view.transform.position = posVector.ToVector3();
                // Rounded whole-unit depth; going back up never lowers it, so triggers fire only
                // for new depths.
                int newDistance = (int)System.Math.Round(startPoint - targetEntity.view.transform.position.y);

                if (newDistance > distance)
                {
                    distance = newDistance;
                    cameraEntity.ReplaceTargetCamera(posVector);
                }
            }
        }
    }
}
