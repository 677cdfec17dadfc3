/*
 * Tracks which skins are unlocked, as an id-to-flag map saved as JSON in the game database, and
 * looks up the current skin's sprite and particle color. Start calls Init, which instantiates the
 * SkinGenerator asset, loads or creates the save data, and adds locked entries for skin ids it
 * lacks. Until Start runs, skinGenerator and savedSkinData are null.
 */
using UnityEngine;
using System;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using BrataRen.Six.Util;

public class SkinManager : IProvider
{
    private int skinNumber;
    private SkinGenerator skinGenerator;
    private SkinSaveData savedSkinData;

    /// <summary>
    /// Only marks the id as unlocked and saves at once; the current-skin key that GetSkin reads is
    /// left unchanged.
    /// </summary>
    public void SetSkin(int i)
    {
        if (savedSkinData.savedData.ContainsKey(i))
        {
            Debug.Log("Changed key " + i);
            savedSkinData.savedData[i] = true;
        }
        else
        {
            Debug.Log("Added key " + i);
            savedSkinData.savedData.Add(i, true);
        }

        SaveSkinData();
    }

    public Sprite GetSkin()
    {
        // The stored current-skin value, or 0 when unset, is used as an array index into skinData,
        // not matched against skinData ids.
        int id = GameServices.GetDB().GetInt(GameConfig.CURRENT_SKIN_KEY, 0);

        return skinGenerator.skinData[id].sprite;
    }

    public Color GetCollisionColors()
    {
        var id = GameServices.GetDB().GetInt(GameConfig.CURRENT_SKIN_KEY, 0);
        return skinGenerator.skinData[id].particleColor;
    }

    public SkinGenerator GetSkinGenerator()
    {
        return skinGenerator;
    }

    public SkinSaveData GetSavedSkinData()
    {
        return savedSkinData;
    }

    public void SaveSkinData()
    {
        var json = Json.Serialize(savedSkinData);

        Debug.Log(json);

        IWDataStore wDataStore = GameServices.GetDB();

        wDataStore.SetString(GameConfig.SKIN_DATA_KEY, json, true);
    }

    private void Init()
    {
        SkinGenerator loadedGenerator = Resources.Load<SkinGenerator>("SkinGenerator");
        skinGenerator = GameObject.Instantiate(loadedGenerator);

        // If the key is absent or deserialization yields null, savedSkinData stays null and the
        // block below builds fresh data.
        if (GameServices.GetDB().HasKey(GameConfig.SKIN_DATA_KEY))
        {
            var data = GameServices.GetDB().GetString(GameConfig.SKIN_DATA_KEY, string.Empty);
            savedSkinData = Json.Deserialize<SkinSaveData>(data);
        }

        // generated a save file
        if (savedSkinData == null)
        {
            savedSkinData = new SkinSaveData();
            // Skin 0 starts unlocked, matching the default current-skin value of 0.
            savedSkinData.savedData.Add(0, true);

            SaveSkinData();
        }

        // safe guard if a skin was added to the list but not to the save data.
        if (savedSkinData.savedData.Count < skinGenerator.skinData.Length)
        {
            // With 3 saved entries and 5 skins, the 2 missing ids are added as locked, then saved
            // once.
            for (int i = 0; i < skinGenerator.skinData.Length; i++)
            {
                if (!savedSkinData.savedData.ContainsKey(skinGenerator.skinData[i].id))
                {
                    savedSkinData.savedData.Add(skinGenerator.skinData[i].id, false);
                }
            }

            SaveSkinData();
        }
    }

    #region IProvider

    public void Awake()
    {
    }

    public void Start()
    {
        Init();
    }

    public void Destroy()
    {
    }

    #endregion
}
