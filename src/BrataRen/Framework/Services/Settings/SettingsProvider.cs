/*
 * Holds settings values keyed by an enum, loads them from a data store and writes changes back.
 * RegisterProvider receives the store and replaces each in-memory value whose key the store
 * already holds. SetSetting updates the value, writes it through to the store and then runs that
 * setting's listeners. The typed getters check each entry's type tag before they convert the boxed
 * value. Until RegisterProvider runs, changes stay in memory only.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Services.Database;
using UnityEngine;

namespace BrataRen.Framework.Services.Settings
{
	[Obsolete("THIS CLASS IS DEPRECATED, PLEASE DO NOT USE IT. Use a databse with enums, instead. All functionality of this class has been absorbed by the IDataStore interface.", true)]
	internal class SettingsProvider<TSettingsType> : IProvider, IHasOPDependency<IDataStore>, ISettings<TSettingsType> where TSettingsType : struct
	{
		//Settings objects listed by TSettingsType that are referenced bu a ISettingObject object
	    private Dictionary<TSettingsType, ISettingsValue> settingsObjects;

		IDataStore _db;

		public SettingsProvider(Dictionary<TSettingsType, ISettingsValue> settingsDict)
		{
            // A null dictionary becomes an empty one, so every later lookup fails its ContainsKey
            // check and the getters throw.
            settingsObjects = settingsDict != null ? settingsDict : new Dictionary<TSettingsType, ISettingsValue>();
		}

		public void AddSettingsListener(TSettingsType type, Action listener)
		{
			// A listener for a setting type that isn't registered is dropped without notice.
			if (settingsObjects.ContainsKey(type))
			{
				settingsObjects[type].GetListeners().Add(listener);
			}
		}

		public void RemoveSettingsListener(TSettingsType type, Action listener)
		{
			if (settingsObjects.ContainsKey(type))
			{
				settingsObjects[type].GetListeners().Remove(listener);
			}
		}
			
		public void SetSetting (TSettingsType type, System.Object value)
		{
			// Unknown types are ignored. The value is set first so that SetDBData reads the new
			// value, and listeners run only after the write, so they see the persisted state.
			if (settingsObjects.ContainsKey (type))
			{
                settingsObjects[type].SetValue(value);
                SetDBData(settingsObjects[type]);
                var Listeners = settingsObjects[type].GetListeners();
                NotifyListeners(Listeners);
			}
		}

		public T GetSettingEnum<T>(TSettingsType type)
		{
			// This throws when the key is missing or when the entry's tag is not ENUM. The cast
			// unboxes the stored object, which after loading from the store is a boxed int.
			if (settingsObjects.ContainsKey(type))
			{ 
                if (settingsObjects[type].GetSettingType() != SettingsValue.Type.ENUM)
	            {
	                throw new Exception ("No Settings of type : " + type + "does not hold ENUM value");
	            }
				return (T) settingsObjects[type].GetValue();			
			}
			throw new Exception ("No Settings of type : " + type);
		}

		public int GetSettingInt(TSettingsType type)
        {
	        if(settingsObjects.ContainsKey(type))
            { 
	            if (settingsObjects[type].GetSettingType() != SettingsValue.Type.INT)
	            {
	                throw new Exception ("No Settings of type : " + type + "does not hold INT value");
	            }
				// Convert.ToInt32 accepts any convertible boxed number, so a boxed long 3 yields
				// 3.
				return Convert.ToInt32(settingsObjects[type].GetValue());
	        }
	        throw new Exception ("No Settings of type : " + type);
        }

        public bool GetSettingBool(TSettingsType type)
        {
            if (settingsObjects.ContainsKey(type))
            {
                if (settingsObjects[type].GetSettingType() != SettingsValue.Type.BOOL)
                {
                    throw new Exception("No Settings of type : " + type + "does not hold BOOL value");
                }
                return System.Convert.ToBoolean(settingsObjects[type].GetValue());
            }
            throw new Exception("No Settings of type : " + type);
        }
        
		/// <summary>
		/// Sets the DBData on seetingValue object based on its type.
		/// </summary>
		private void SetDBData (ISettingsValue settingValue)
		{
            // With no store registered yet, only the in-memory value changes.
            if (_db == null) { return; }
			switch (settingValue.GetSettingType())
			{
				case SettingsValue.Type.BOOL:
					_db.SetBool(settingValue.GetDBKey(), Convert.ToBoolean(settingValue.GetValue()), true);
					_db.PersistData();
					break;
				case SettingsValue.Type.INT:
					_db.SetInt(settingValue.GetDBKey(), Convert.ToInt32(settingValue.GetValue()), true);
					_db.PersistData();
					break;
				case SettingsValue.Type.ENUM:
					// The enum is stored as its int value. The unboxing cast accepts a boxed int
					// or a boxed int-backed enum.
					_db.SetInt(settingValue.GetDBKey(), (Int32)settingValue.GetValue(), true);
					_db.PersistData();
					break;
			}
		}

        /// <summary>
		/// Notifies listeners of Setting change
		/// </summary>
		private void NotifyListeners (List<Action> listeners) 
		{
            // Listeners are copied to an array, so one that removes itself during the call does
            // not shift the loop. Null entries are skipped.
            var listenersArr = new Action[listeners.Count];
		    listeners.CopyTo(listenersArr);
			for (int i = 0; i < listenersArr.Length; i++)
			{
                if (listenersArr[i] != null)
                {
                    listenersArr[i]();
                }
			}
		}
			
		/// <summary>
		/// Only keys the store already holds overwrite a value, and the current value serves as the
		/// fallback. For example, a BOOL setting built with true whose key stores false becomes
		/// false; if the key is absent, it stays true.
		/// </summary>
		public void RegisterProvider (IDataStore database)
		{
			_db = database;

			foreach (var isetting in settingsObjects.Values)
			{
				var key = isetting.GetDBKey();
				if (_db.HasKey(key))
				{
					switch (isetting.GetSettingType())
					{
						case SettingsValue.Type.BOOL:
		                    {
                                isetting.SetValue(_db.GetBool(key, Convert.ToBoolean(isetting.GetValue())));
		                    }
							break;
						case SettingsValue.Type.INT:
		                    {
                                isetting.SetValue(_db.GetInt(key, Convert.ToInt32(isetting.GetValue())));
		                    }
							break;
						case SettingsValue.Type.ENUM:
		                    {
                                // Enum settings come back from the store as boxed ints, not as the
                                // enum type.
                                isetting.SetValue(_db.GetInt(key, (Int32)isetting.GetValue()));
		                    }
							break;
					}
				}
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
            // Every value's listener list is emptied before the dictionary is cleared, so later
            // lookups find nothing.
            foreach(var isettings in settingsObjects)
            {
                isettings.Value.Clear();
            }
		    settingsObjects.Clear();
		}
	}
}
