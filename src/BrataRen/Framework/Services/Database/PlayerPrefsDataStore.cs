/*
 * Keeps values in Unity's PlayerPrefs as strings. Every setter goes through Write and every getter
 * through Read, which answers null for an absent key so that getters fall back to their defaults.
 * Numbers use the invariant culture, so a value written under one locale parses under another.
 * Writes reach disk only on a flush, PersistData or Destroy. Only the enum-keyed SetBool notifies
 * listeners, and only when the stored text actually changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace BrataRen.Framework.Services.Database
{
    /// <summary>
    /// The data store over PlayerPrefs. Every value is kept as invariant text; an enum key is stored
    /// as "EnumType_Member". Flushing (and Destroy) saves PlayerPrefs.
    /// </summary>
    public class PlayerPrefsDataStore : IDataStore, IProvider
    {
        /// <summary>
        /// Listener lists are per enum key; boxed enums compare by type and value, so equal members
        /// share one list.
        /// </summary>
        readonly Dictionary<Enum, List<DataStoreListener>> _listeners = new Dictionary<Enum, List<DataStoreListener>>();

        /// <summary>
        /// Example: member SFX of enum SettingsType gives "SettingsType_SFX". Two enums with the
        /// same type name and member map to one key.
        /// </summary>
        static string Key(Enum key)
        {
            return key.GetType().Name + "_" + key;
        }

        void Write(string key, string value, bool flush)
        {
            PlayerPrefs.SetString(key, value);
            if (flush)
            {
                PersistData();
            }
        }

        string Read(string key)
        {
            return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : null;
        }

        public bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        public bool GetBool(string key, bool defaultValue = false)
        {
            string text = Read(key);
            // Once the key exists, only the exact text "1" reads as true; "0" or any other text
            // reads as false.
            return text == null ? defaultValue : text == "1";
        }

        public bool GetBool(Enum key, bool defaultValue = false)
        {
            return GetBool(Key(key), defaultValue);
        }

        public int GetInt(string key, int defaultValue = 0)
        {
            int value;
            // TryParse fails on null (an absent key), on non-numeric text and on out-of-range
            // numbers, so each of these gives the default.
            return int.TryParse(Read(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public long GetLong(string key, long defaultValue = 0)
        {
            long value;
            return long.TryParse(Read(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public string GetString(string key, string defaultValue = null)
        {
            return Read(key) ?? defaultValue;
        }

        public void SetBool(string key, bool value, bool flush = false)
        {
            Write(key, value ? "1" : "0", flush);
        }

        public void SetBool(Enum key, bool value, bool flush = false)
        {
            // The old text is read before writing so that listeners fire only on a real change.
            // Setting true over "1" stays silent, while a first write over an absent key (null)
            // always notifies.
            string previous = Read(Key(key));
            SetBool(Key(key), value, flush);
            List<DataStoreListener> list;
            if (previous != Read(Key(key)) && _listeners.TryGetValue(key, out list))
            {
                // Iterating over a copy lets a listener add or remove listeners for this key
                // during the call.
                foreach (var listener in list.ToArray())
                {
                    listener(key, value);
                }
            }
        }

        public void SetInt(string key, int value, bool flush = false)
        {
            Write(key, value.ToString(CultureInfo.InvariantCulture), flush);
        }

        public void SetLong(string key, long value, bool flush = false)
        {
            Write(key, value.ToString(CultureInfo.InvariantCulture), flush);
        }

        public void SetString(string key, string value, bool flush = false)
        {
            Write(key, value, flush);
        }

        public void Remove(string key)
        {
            // Removing a key notifies no listeners.
            PlayerPrefs.DeleteKey(key);
        }

        public void PersistData()
        {
            PlayerPrefs.Save();
        }

        public void AddListener(Enum key, DataStoreListener listener)
        {
            List<DataStoreListener> list;
            if (!_listeners.TryGetValue(key, out list))
            {
                list = new List<DataStoreListener>();
                _listeners.Add(key, list);
            }
            // Duplicates are allowed: a listener added twice is called twice per change, and
            // RemoveListener removes only one occurrence.
            list.Add(listener);
        }

        public void RemoveListener(Enum key, DataStoreListener listener)
        {
            List<DataStoreListener> list;
            if (_listeners.TryGetValue(key, out list))
            {
                list.Remove(listener);
            }
        }

        public void Awake()
        {
        }

        public void Start()
        {
        }

        public void Destroy()
        {
            // Saves on shutdown so that writes made without a flush reach disk.
            PersistData();
        }
    }
}
