/*
 * Contracts of the persistent key/value store: IWDataStore holds the writes, and IDataStore adds
 * reads with a caller-given default, a key check and listeners attached per enum key. GameServices
 * creates one PlayerPrefsDataStore and hands it to every IHasOPDependency<IDataStore> service
 * before any Awake runs.
 */
using System;

namespace BrataRen.Framework.Services.Database
{
    /// <summary>
    /// Called when the value under an enum key changes.
    /// </summary>
    public delegate void DataStoreListener(object key, object value);

    /// <summary>
    /// Writes; flush writes the store through to disk at once.
    /// </summary>
    public interface IWDataStore
    {
        void SetBool(string key, bool value, bool flush = false);
        void SetBool(Enum key, bool value, bool flush = false);
        void SetInt(string key, int value, bool flush = false);
        void SetLong(string key, long value, bool flush = false);
        void SetString(string key, string value, bool flush = false);
        void Remove(string key);
        void PersistData();
    }

    public interface IDataStore : IWDataStore
    {
        bool HasKey(string key);
        bool GetBool(string key, bool defaultValue = false);
        /// <summary>
        /// MasterAudioProvider reads SettingsType.SFX through this overload with defaultValue true,
        /// once for every effect it plays.
        /// </summary>
        bool GetBool(Enum key, bool defaultValue = false);
        int GetInt(string key, int defaultValue = 0);
        long GetLong(string key, long defaultValue = 0);
        string GetString(string key, string defaultValue = null);
        void AddListener(Enum key, DataStoreListener listener);
        void RemoveListener(Enum key, DataStoreListener listener);
    }
}
