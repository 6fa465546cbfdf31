using System.Collections.Generic;
using POSSPRO_Models;

namespace POSSPRO_Library
{
    /// <summary>
    /// State of the running register: where the servers are, who is signed in, the active settings
    /// and the flash values that the sync steps leave for the screens (each read once).
    /// </summary>
    public static class Session
    {
        public static string ApiBaseUrl = "http://127.0.0.1:8765/";
        public static string ApiUrl = ApiBaseUrl + "api/";
        public static string ApiAuthHash = string.Empty;

        public static string InstallationId = string.Empty;
        public static string InstallationE1 = string.Empty;
        public static string isDemoInstallation = "no";
        public static string isFuelSalesEnabled = "0";

        public static Setting settings = new Setting();
        public static Company company = new Company();
        public static UserProfile user_profile = new UserProfile();

        public static Dictionary<string, string> sessionCookies = new Dictionary<string, string>();
        public static Dictionary<string, string> fattmerchantSessionCookies = new Dictionary<string, string>();

        public static string FattmerchantApiBaseUrl = ApiBaseUrl + "fattmerchant/";
        public static string FattmerchantAPIKey = string.Empty;
        public static string FattmerchantTerminalId = string.Empty;

        private static readonly Dictionary<string, object> flash = new Dictionary<string, object>();

        public static void SetFlashVariable(string key, string value)
        {
            SetFlashObject(key, value);
        }

        public static void SetFlashObject(string key, object value)
        {
            lock (flash)
            {
                flash[key] = value;
            }
        }

        /// <summary>
        /// Returns the value and forgets it, or null when none was set since the last read.
        /// </summary>
        public static object GetFlashObject(string key)
        {
            lock (flash)
            {
                object value;
                if (flash.TryGetValue(key, out value))
                {
                    flash.Remove(key);
                }
                return value;
            }
        }

        public static string GetFlashVariable(string key)
        {
            return GetFlashObject(key) as string;
        }
    }
}
