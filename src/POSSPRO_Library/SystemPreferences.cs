/*
 * Reads and updates single preference values in system_preferences, looked up by their description
 * text.
 */
using System;
using System.Collections.Generic;
using POSSPRO_Models;

namespace POSSPRO_Library
{
    /// <summary>
    /// Named values in system_preferences; the schema seeds the rows that the code expects.
    /// </summary>
    public class SystemPreferences
    {
        /// <summary>
        /// Has an effect only when a row described as LastSyncTime already exists.
        /// </summary>
        public static void SetLastSyncTime(DateTime dateTime)
        {
            // Stored as "yyyy-MM-dd HH:mm:ss", without milliseconds, in the database's form.
            SystemPreference lastSyncTime = new SystemPreference { description = "LastSyncTime", preferenceValue = ToDBDateTime.FormatDateTimeAsString(dateTime, false) };
            UpdateRecordByDescription(lastSyncTime.description, lastSyncTime);
        }

        /// <summary>
        /// Returns null when no row has that description.
        /// </summary>
        public static SystemPreference LoadRecordByDescription(string description)
        {
            // The description is passed as a parameter, so any text is matched literally.
            List<Dictionary<string, object>> rows = DBConnect.Query(
                "SELECT `id`, `description`, `preferenceValue` FROM `system_preferences` WHERE `description` = @description",
                new Dictionary<string, object> { { "@description", description } });
            // When several rows share the description, only the first one returned is used.
            if (rows.Count == 0)
            {
                return null;
            }
            return new SystemPreference
            {
                id = Convert.ToInt64(rows[0]["id"]),
                description = (string)rows[0]["description"],
                preferenceValue = (string)rows[0]["preferenceValue"]
            };
        }

        public static int UpdateRecordByDescription(string description, SystemPreference preference)
        {
            // Only updates: with no matching row nothing is written and 0 is returned.
            return DBConnect.Execute(
                "UPDATE `system_preferences` SET `preferenceValue` = @value WHERE `description` = @description",
                new Dictionary<string, object> { { "@value", preference.preferenceValue }, { "@description", description } });
        }
    }
}
