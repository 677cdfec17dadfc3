/*
 * A mutable holder for one setting: its store key, its type tag, its boxed value and its listener
 * list. GetListeners hands out the live list, so callers change it in place. Clear empties the
 * list and then nulls it, after which GetListeners returns null.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Services.Database;

namespace BrataRen.Framework.Services.Settings
{
	public class SettingsValue : ISettingsValue
	{
        public enum Type { INT, BOOL, ENUM };
        public string dbKey;
		public object value;
		public List<Action> listeners;
        public Type type;

		public SettingsValue(string dbKey, Type settingType, object value) 
		{
		    this.dbKey = dbKey;
		    this.value = value;
		    this.type = settingType;
			listeners = new List<Action> ();
		}

		public List<Action> GetListeners()
		{
			return listeners;
		}

		public void SetValue(object value)
		{
			this.value = value;
		}

		public object GetValue()
		{
			return value;
		}

		public string GetDBKey()
		{
			return dbKey;
		}
        public SettingsValue.Type GetSettingType()
		{
			return type;
		}

	    public void Clear()
	    {
            listeners.Clear();
            listeners = null;
	    }
	}
}
