/*
 * Spawns the challenge's three stars at thirds of its height; stars already earned spawn as not
 * collectable.
 */
using UnityEngine;
using Entitas;

public class ChallengeStarGeneratorSystem : IInitializeSystem {
    public void Initialize()
    {
        int challengeHeigth = Pools.core.challenge.data.challengePatternData.Count;

        for (int i = 0; i < 3; i++)
        {
            bool isCollectable = Pools.core.gameState.data.starCount >= (i+1) ? false : true;

            // With 6 pattern rows and LEVEL_HEIGHT 10, stars 1 to 3 sit at y -10, -30 and -50.
            ObjectCreator.CreateChallengeStar(new CustomVector3(-4, GameConfig.LEVEL_HEIGHT - challengeHeigth * GameConfig.LEVEL_HEIGHT * (i+1)/3f, 0), isCollectable, i+1);
        }
    }
}
