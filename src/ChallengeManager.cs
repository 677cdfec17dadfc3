/*
 * Loads the fixed challenge list from a JSON resource and keeps the best star count for each
 * challenge in the game database as JSON, keyed "challenge" plus the challenge id. Init must run
 * first: it calls LoadChallenges, restores the saved counts, adds a zero entry for each challenge
 * that lacks one and saves. SetChallengeData and the getters then work on that state.
 */
using BrataRen.Framework.Services;
using BrataRen.Six.Util;
using UnityEngine;
using CustomLog;

public class ChallengeManager : IProvider
{
    ChallengeGenerator challengeGenerator;
    ChallengeSaveData savedChallengeData;

    public void Init()
    {
        LoadChallenges();

        if (GameServices.GetDB().HasKey(GameConfig.CHALLENGE_DATA_KEY))
        {
            string dataString = GameServices.GetDB().GetString(GameConfig.CHALLENGE_DATA_KEY, string.Empty);
            savedChallengeData = Json.Deserialize<ChallengeSaveData>(dataString);
        }

        if (savedChallengeData == null)
        {
            savedChallengeData = new ChallengeSaveData();
        }

        C_Debug.Log(GameServices.GetDB().GetString(GameConfig.CHALLENGE_DATA_KEY, string.Empty));

        // Seeding runs only when there are no more saved entries than challenges. For example, 3
        // saved and 5 loaded adds challenge4 and challenge5 at 0, while 6 saved and 5 loaded skips
        // both the seeding and the save.
        if (savedChallengeData.data.Count <= challengeGenerator.challengeData.Count)
        {
            Debug.Log("Initialized Level Data");

            for (int i = 0; i < challengeGenerator.challengeData.Count; i++)
            {
                if (!savedChallengeData.data.ContainsKey("challenge" + challengeGenerator.challengeData[i].id))
                {
                    savedChallengeData.data.Add("challenge" + challengeGenerator.challengeData[i].id, 0);
                }
            }
            SaveChallengeData();
        }
    }

    public void LoadChallenges()
    {
        string resourcePath = "ChallengeLevels/Challenges"; //without extension

        TextAsset txt = Resources.Load(resourcePath) as TextAsset;

        if (txt == null)
        {
            Debug.Log("null");
        }

        string source = txt.text;

        // When deserialising yields null, an empty generator lets Init's loop and the getters work
        // on zero challenges.
        challengeGenerator = Json.Deserialize<ChallengeGenerator>(source);

        if (challengeGenerator == null)
        {
            Debug.Log("null");
            challengeGenerator = new ChallengeGenerator();
        }
    }

    public void SetChallengeData(int challengeLevel, int starCounter)
    {
        // Only the highest count is kept: with 2 stored, a run of 1 leaves 2 and a run of 3 stores
        // 3. The key must already exist, as seeded by Init, or the dictionary indexer throws. The
        // save happens either way.
        if (savedChallengeData.data["challenge" + challengeLevel] < starCounter)
        {
            savedChallengeData.data["challenge" + challengeLevel] = starCounter;
        }
        SaveChallengeData();
    }

    public void SaveChallengeData()
    {
        string json = Json.Serialize(savedChallengeData);
        Debug.Log(json);
        GameServices.GetDB().SetString(GameConfig.CHALLENGE_DATA_KEY, json, true);
    }

    public ChallengeGenerator GetChallengeGenerator()
    {
        return challengeGenerator;
    }

    public ChallengeSaveData GetSavedChallengeData()
    {
        return savedChallengeData;
    }

    #region Life Circle
    public void Awake()
    {

    }

    public void Start()
    {

    }

    public void Destroy()
    {

    }
    #endregion
}
