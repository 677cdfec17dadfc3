using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.Settings
{
    /// <summary>
    /// One setting of the obsolete settings service.
    /// </summary>
    public interface ISettingsValue
    {
        List<Action> GetListeners();
        void SetValue(object value);
        object GetValue();
        string GetDBKey();
        SettingsValue.Type GetSettingType();
        void Clear();
    }
}
