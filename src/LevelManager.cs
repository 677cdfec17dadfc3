/*
 * Loads endless level n from the resource "EndlessLevels/level_n", so level 3 comes from
 * "EndlessLevels/level_3". It returns null when the resource is missing.
 */
using UnityEngine;
using Entitas;
using Newtonsoft.Json;
public class LevelManager : MonoBehaviour
{
    public static LevelData LoadEndlessLevel(int level)
    {
        string resourcePath = "EndlessLevels/level_" + level; //without extension

        TextAsset txt = Resources.Load(resourcePath) as TextAsset;

        if (txt == null)
        {
            return null;
        }
        string jsonFile = txt.text;

        LevelData _levelData = JsonConvert.DeserializeObject<LevelData>(jsonFile);

        return _levelData;
    }
}
