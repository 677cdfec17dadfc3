using BrataRen.Framework.Services.Database;
using System;
using UnityEngine;

namespace BrataRen.Framework.Services.UserService
{
    public class UserProvider : IProvider, IUserService, IHasOPDependency<IDataStore>
    {
        //
        // Constants
        //
        private const string USERSERVICE_USERID_KEY = "userService_UserId";

        //
        // Private Fields
        //
        private string userId;

        //
        // IProvider Methods
        //
        public void Awake() { }
        public void Start() { }
        public void Destroy() { }
        //
        // IHasOPDependency Methods
        //
        public void RegisterProvider(IDataStore provider)
        {
            if (provider.HasKey(USERSERVICE_USERID_KEY))
            {
                userId = provider.GetString(USERSERVICE_USERID_KEY);
                Debug.Log("[UserService] Read userId from database: " + userId);
            }
            if (string.IsNullOrEmpty(userId))
            {
                userId = GenerateUserId();
            }
            provider.SetString(USERSERVICE_USERID_KEY, userId);
        }
        //
        // IUserService Methods
        //
        public string GetUserID()
        {
            if (string.IsNullOrEmpty(userId))
            {
                userId = GenerateUserId();
            }
            return userId;
        }

        public string GetIDFA()
        {
#if UNITY_IPHONE && !UNITY_EDITOR
            return GetiOSIDFA();
#elif UNITY_ANDROID && !UNITY_EDITOR
            return GetAndroidIDFA();
#else
            return string.Empty;
#endif
        }

        private string GetiOSIDFA()
        {
            return string.Empty;
        }

        private string GetAndroidIDFA()
        {
            try
            {
                AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

                AndroidJavaClass client = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
                AndroidJavaObject advertisingInfo = client.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", currentActivity);
                string advertisingId = advertisingInfo.Call<string>("getId").ToString();
                bool trackingEnabled = advertisingInfo.Call<bool>("isLimitAdTrackingEnabled");
                if(!trackingEnabled)
                {
                    return advertisingId;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("[UserProvider] Error getting Android IDFA: " + e.Message);
            }
            return string.Empty;
        }

        // 
        // Private Methods
        //
        private string GenerateUserId()
        {
            string input = null;
#if UNITY_EDITOR
            input = "0123456789abcdef";
#elif UNITY_ANDROID
            AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass utilities = new AndroidJavaClass("com.brataren.utilitylibrary.Utilities");
            input = utilities.CallStatic<string>("GetAndroidID", currentActivity);
#endif

            if (input == null || input == string.Empty)
            {
                input = System.Guid.NewGuid().ToString();
            }

            string hash = MD5Tool.CalculateMD5Hash(input);
            Debug.Log("[UserService] Generated Id for user: " + hash);
            return hash;
        }


    }
}
