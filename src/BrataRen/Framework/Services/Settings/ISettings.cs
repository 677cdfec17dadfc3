using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.Services.Database;

namespace BrataRen.Framework.Services.Settings
{
	/// <summary>
	/// Services/Settings/ISetting<T> is the public interface for a settings service that can be obtained via the GameServices class.
	/// This service is meant to work with generic enums.
	/// 
	/// This service allows for generic addition of settings and their corresponding values.
	/// 
	/// These settings can be of three types from ISettingsValue class: INT, BOOL, and ENUM.
	/// 
	/// Establish the settings you want to have using a Dictionay<TSettingType, ISettingsValue> 
	/// Where SettingsType is the generic enum you chose to store the data--usually a putup of settings flags one wishes to create
	/// ISettingsValue is an interface that defines the settings object that associates all the data with a TSettingsType key
	/// 
	/// var newSettings = new Dictionary TSettingstype, ISettingsValue
	/// newSettings.Add(enum1, new SettingsValue("dbkey", ISettingsValue.Type.BOOL, true));
	/// newSettings.Add(enum2, new SettingsValue ("dbkey2", ISettingsValue.Type.Int, 3));
	/// 
	/// IMPORTANT: You cannot have more than one SettingsType at a time, at least not at this time.
	/// </summary>

	[Obsolete("Use a databse with enums, instead", true)]
	public interface ISettings<TSettingsType> : IProvider where TSettingsType : struct 
	{
        /// <summary>
        /// The Obsolete attribute is set as an error, so any code that names this interface fails
        /// to compile.
        /// </summary>
        void AddSettingsListener(TSettingsType type, Action listener);
		void RemoveSettingsListener(TSettingsType type, Action listener);

		/// <summary>
		/// The value is untyped. Its runtime type has to suit the setting's declared type, or the
		/// typed getters cannot convert it.
		/// </summary>
		void SetSetting (TSettingsType type, Object value);

        /// <summary>
        /// T must be the enum type the setting holds. The stored object is cast straight to T, so a
        /// mismatched type throws.
        /// </summary>
        T GetSettingEnum<T>(TSettingsType type);
        Int32 GetSettingInt(TSettingsType type);
        bool GetSettingBool(TSettingsType type);
	}
}
