/*
 * Wraps the server's setup GET endpoints through RequestHelper. Each method builds a resource path
 * from a fixed prefix, in most cases plus an id, and deserializes the reply into either a
 * dictionary of section strings or a list of models. Every method turns a null reply into an empty
 * collection. This lets callers such as SettingsAPI test Count or ContainsKey without null checks,
 * but it also means a failed request looks the same as a request that returned no data. Each call
 * creates a new, empty RestRequest and passes the resource separately.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using POSSPRO_Models;

namespace ZALTEVIK
{
    public class SetupRequests
    {
        /// <summary>
        /// The async variant passes showErrorMessage through to RequestHelper and awaits the
        /// result. The synchronous version below always passes true instead.
        /// </summary>
        public async static Task<Dictionary<string, string>> GetUsersDataDictionaryAsync(long company_id, bool showErrorMessage)
        {
            string resource = "setup/fetch_users/";
            // An id of zero or less leaves the path as setup/fetch_users/ with no id. For example,
            // 7 gives setup/fetch_users/7.
            if (company_id > 0) resource += company_id;
            var request = new RestRequest();

            var response = await RequestHelper.ExecuteAsync<Dictionary<string, string>>(request, resource, Method.GET, showErrorMessage);

            // Response
            if (response != null)
            {
                return response;
            }
            else
            {
                return new Dictionary<string, string>();
            }
        }

        public static Dictionary<string, string> GetUsersDataDictionary(long company_id)
        {
            string resource = "setup/fetch_users/";
            if (company_id > 0) resource += company_id;
            var request = new RestRequest();

            var response = RequestHelper.ExecuteGet<Dictionary<string, string>>(request, resource, true);

            // Response
            if (response != null)
            {
                return response;
            }
            else
            {
                return new Dictionary<string, string>();
            }
        }

        public static Dictionary<string, string> GetSettingsBasicInformationDataDictionary()
        {
            var request = new RestRequest();
            // This endpoint takes no id; the same dictionary-of-sections shape is returned as for
            // basic_information.
            var response = RequestHelper.ExecuteGet<Dictionary<string, string>>(request, "setup/settings_basic_info", true);

            // Response
            if (response != null)
            {
                return response;
            }
            else
            {
                return new Dictionary<string, string>();
            }
        }

        public static List<Client> GetSettingsCashClientsByCashGroup(long cash_group_id)
        {
            var request = new RestRequest();
            // Unlike the users request, the id is always appended, so 0 gives
            // setup/fetch_cash_clients/0 and a negative id is sent as is.
            var response = RequestHelper.ExecuteGet<List<Client>>(request, "setup/fetch_cash_clients/" + cash_group_id, true);

            // Response
            if (response != null)
            {
                return response;
            }
            else
            {
                return new List<Client>();
            }
        }

        public static Dictionary<string, string> GetBasicInformationDataDictionary(long company_id)
        {
            var request = new RestRequest();
            // The dictionary keys returned here, such as Brands or CashoutAccounts, are the
            // section names that SettingsAPI.GetBasicInformation checks for.
            var response = RequestHelper.ExecuteGet<Dictionary<string, string>>(request, "setup/basic_information/" + company_id, true);

            // Response
            if (response != null)
            {
                return response;
            }
            else
            {
                return new Dictionary<string, string>();
            }
        }

        public static List<Client> GetClients(long company_id)
        {
            var request = new RestRequest();
            var response = RequestHelper.ExecuteGet<List<Client>>(request, "setup/fetch_clients/" + company_id, true);

            // Response
            if (response != null)
            {
                return response;
            }
            else
            {
                return new List<Client>();
            }
        }

        public static List<Item> GetItems(long company_id)
        {
            var request = new RestRequest();
            var response = RequestHelper.ExecuteGet<List<Item>>(request, "setup/fetch_items/" + company_id, true);

            // Response
            if (response != null)
            {
                return response;
            }
            else
            {
                return new List<Item>();
            }
        }
    }
}
