/*
 * Refreshes the local users, user profiles and user permissions from the server asynchronously,
 * and reports each part's outcome through its own Session flash variable. The request is made only
 * when an internet connection is detected; without one, or when the reply is null, all three
 * variables say why and no table is changed.
 */
using POSSPRO_Library;
using POSSPRO_Models;
using System;
using System.Collections.Generic ;
using System.Threading.Tasks;

namespace ZALTEVIK
{
    public class UsersAPI
    {
        /// <summary>
        /// Retrieve Data from Server
        /// </summary>
        /// <param name="company_id"></param>
        /// <param name="showErrorMessage"></param>
        /// <returns></returns>
        public async static Task<bool> GetUsersData(long company_id, bool showErrorMessage) 
        {
            // Every path sets done to true, so the task always completes with true; callers learn
            // what happened from the three flash variables.
            bool done = false;

            // The connection is checked before any request is made, so an offline terminal leaves
            // all three tables as they were.
            if (Internet.IsInternetConnectionAvailable())
            {
                Dictionary<string, string> data = await SetupRequests.GetUsersDataDictionaryAsync(company_id, showErrorMessage);

                if (data != null)
                {
                    if (data.ContainsKey("Users"))
                    {
                        // The sync time is stamped only when the Users section arrives, not for
                        // profiles or permissions alone.
                        Users.TruncateTable();
                        Users.InsertBatch(DeserializeHelper.UsersData(data["Users"]));
                        SystemPreferences.SetLastSyncTime(DateTime.Now);
                        Session.SetFlashVariable("usersSyncInfo", "Success");
                    }
                    else
                    {
                        Session.SetFlashVariable("usersSyncInfo", "Data Not Contained");
                    }
                    if (data.ContainsKey("UsersProfiles"))
                    {
                        UserProfiles.TruncateTable();
                        // The users table is also refilled by SyncAPI.GetBasicInformation;
                        // whichever call runs last decides its contents.
                        UserProfiles.InsertBatch(DeserializeHelper.UserProfilesData(data["UsersProfiles"]));
                        Session.SetFlashVariable("usersProfilesSyncInfo", "Success");
                    }
                    else
                    {
                        Session.SetFlashVariable("usersProfilesSyncInfo", "Data Not Contained");
                    }
                    if (data.ContainsKey("LocalPOSPermissions"))
                    {
                        // An empty permissions string still empties user_permissions and reports
                        // Success, which leaves no permissions stored locally.
                        if ("" != data["LocalPOSPermissions"])
                        {
                            DBConnect.TruncateTable("user_permissions");
                            UserPermissions.InsertBatch(DeserializeHelper.LocalPOSPermissionsData(data["LocalPOSPermissions"]));
                            Session.SetFlashVariable("usersPermissionsSyncInfo", "Success");
                        }
                        else
                        {
                            // Cleared irrespectively
                            DBConnect.TruncateTable("user_permissions");
                            Session.SetFlashVariable("usersPermissionsSyncInfo", "Success");
                        }
                    }
                    else
                    {
                        Session.SetFlashVariable("usersPermissionsSyncInfo", "Data Not Contained");
                    }
                    done = true;
                }
                else
                {
                    done = true;
                    // A null reply, unlike a missing section, is reported the same way for all
                    // three parts.
                    Session.SetFlashVariable("usersSyncInfo", "No Data Received");
                    Session.SetFlashVariable("usersProfilesSyncInfo", "No Data Received");
                    Session.SetFlashVariable("usersPermissionsSyncInfo", "No Data Received");
                }
            }
            else
            {
                done = true;
                Session.SetFlashVariable("usersSyncInfo", "No Connection to Server");
                Session.SetFlashVariable("usersProfilesSyncInfo", "No Connection to Server");
                Session.SetFlashVariable("usersPermissionsSyncInfo", "No Connection to Server"); 
            }

            return done;
        }
    }
}
