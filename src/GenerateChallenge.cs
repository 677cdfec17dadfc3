/*
 * On Start, loads the challenge list from the same resource path the challenge manager reads, or
 * starts with an empty list, and appends generated challenges with ids 1 to 99. Each challenge
 * gets random parts, each with a level from 1 to MAX_LEVEL minus 1 and a pattern of 0 or 1. Ids
 * below 54 get a part count that grows with the id; later ids get a random count.
 */
using UnityEngine;
using BrataRen.Six.Util;

public class GenerateChallenge : MonoBehaviour
{
    ChallengeGenerator challenges;

    int startID=1;
    int endID=100;

    void Start()
    {
        LoadChallenges();
        CreateChallenges();
    }

    public void LoadChallenges()
    {
        string resourcePath = "ChallengeLevels/Challenges"; //without extension

        TextAsset txt = Resources.Load(resourcePath) as TextAsset;

        if (txt == null)
        {
            Debug.Log("null");
        }
        else
        {
            string source = txt.text;

            challenges = Json.Deserialize<ChallengeGenerator>(source);
        }

        if (challenges == null)
        {
            Debug.Log("null");
            challenges = new ChallengeGenerator();
        }
    }

    public void CreateChallenges()
    {
        // endID is exclusive, so ids run from startID 1 up to 99.
        for (int i = startID + 0; i < endID; i++)
        {
            ChallengeData data = new ChallengeData();
            data.id = i;
            data.star = 0;
            data.challengePatternData = new System.Collections.Generic.List<ChallengePatternData>();

            if (i < 54)
            {
                // The part count grows by one every six ids: id 1 gives 3, id 6 gives 4 and id 53
                // gives 3 + 8 = 11.
                for (int j = 0; j < (3 + i / 6); j++)
                {
                    ChallengePatternData part = new ChallengePatternData();
                    part.challenge = Random.Range(1, GameConfig.MAX_LEVEL);
                    part.challengePattern = Random.Range(0, 2);
                    data.challengePatternData.Add(part);
                }
            }
            else
            {
                // The bound is redrawn on every check, so the count lies between 6 and 10. Values
                // of k below 6 always pass, and the loop stops the first time k is not below a
                // fresh draw.
                for (int k = 0; k < Random.Range(6, 11); k++)
                {
                    ChallengePatternData part = new ChallengePatternData();
                    part.challenge = Random.Range(1, GameConfig.MAX_LEVEL);
                    part.challengePattern = Random.Range(0, 2);
                    data.challengePatternData.Add(part);
                }
            }

            Debug.Log(challenges == null);
            challenges.challengeData.Add(data);
        }
    }
}
