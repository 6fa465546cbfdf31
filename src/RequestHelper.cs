/*
 * Sends HTTP requests through RestSharp to two remote services: the application's own API at
 * Session.ApiUrl and the card-terminal API at Session.FattmerchantApiBaseUrl. Each execute path
 * creates a fresh client and adds authentication headers and the cookies kept in a Session
 * dictionary. It then runs the request, optionally shows an error dialog, and merges the response
 * cookies back into that dictionary for the next call. The two services keep separate cookie
 * dictionaries and separate Config timeouts. TestApiEcho flattens nested rows into indexed keys
 * and sends them to an echo endpoint.
 */
using System;
using System.Collections.Generic;
using RestSharp;
using System.Threading.Tasks;
using System.Threading;
using Newtonsoft.Json;
using System.Net;
using POSSPRO_Library;
using TELBEVIO_ENCRYPT;
using POSSPRO_UI;
using System.Windows;
using SimpleLogger;

namespace ZALTEVIK
{
    public class RequestHelper
    {

        /// <summary>
        /// Only the "shifts" and "smvtheaders" keys of rBody are read; any other key is ignored.
        /// The result stays an empty string unless the reply contains getData.
        /// </summary>
        public static string TestApiEcho(Dictionary<string, List<Dictionary<string, string>>> rBody, bool showErrorMessage)
        {
            string res = string.Empty;

            RestRequest request = new RestRequest();

            if (rBody.ContainsKey("shifts"))
            {
                int rowIndex = 0;

                string keyPrefix = "";

                foreach (Dictionary<string, string> row in rBody["shifts"])
                {

                    // Rows are flattened into bracketed keys. A first row {id:"5", name:"A"}
                    // becomes shifts[0][id]=5 and shifts[0][name]=A, and the next row uses index
                    // 1.
                    keyPrefix = "shifts[" + rowIndex + "][";

                    foreach (KeyValuePair<string, string> keyValue in row)
                    {
                        request.AddParameter(keyPrefix + keyValue.Key + "]", keyValue.Value);
                    }

                    rowIndex++;
                }
            }


            if (rBody.ContainsKey("smvtheaders"))
            {
                int rowIndex = 0;

                string keyPrefix = "";

                foreach (Dictionary<string, string> row in rBody["smvtheaders"])
                {

                    // This block flattens rows the same way as for shifts, with its own index
                    // starting again at 0.
                    keyPrefix = "smvtheaders[" + rowIndex + "][";

                    foreach (KeyValuePair<string, string> keyValue in row)
                    {
                        request.AddParameter(keyPrefix + keyValue.Key + "]", keyValue.Value);
                    }

                    rowIndex++;
                }
            }


            // With GET, RestSharp sends these parameters in the query string.
            Dictionary<string, string> response = ExecuteGet<Dictionary<string, string>>(request, "testing_only/echo/", showErrorMessage);

            if (response != null && response.ContainsKey("getData"))
            {
                // Literal backslash-n sequences in the echoed text become real line breaks. The
                // result begins with a line break before the label.
                res = res + Environment.NewLine + "Get Data: " + Environment.NewLine + response["getData"].Replace("\\n", Environment.NewLine);
            }

            return res;
        }


        /// <summary>
        /// Thin wrappers that fix the HTTP method and delegate to Execute.
        /// </summary>
        public static T ExecuteGet<T>(RestRequest request, string endPoint, bool showErrorMessage) where T : class, new()
        {
            return Execute<T>(request, endPoint, Method.GET,showErrorMessage);
        }
        public static T ExecutePost<T>(RestRequest request, string endPoint, bool showErrorMessage) where T : class, new()
        {
            return Execute<T>(request, endPoint, Method.POST, showErrorMessage);
        }
        /// <summary>
        /// Synchronous core for the application API. It returns RestSharp's deserialized Data,
        /// which can be null, so callers must handle null. Failures are reported through the dialog
        /// rather than raised.
        /// </summary>
        private static T Execute<T>(RestRequest request, string endPoint, Method MethodType,bool showErrorMessage) where T : class, new()
        {
            // Each call gets a new client and an empty CookieContainer. Session continuity comes
            // only from Session.sessionCookies, which are added as cookie parameters.
            var client = new RestClient();
            client.BaseUrl=new Uri(Session.ApiUrl);
            client.CookieContainer = new CookieContainer();

            // These ServicePointManager settings are process-wide and apply to every later
            // connection, not just this client.
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = (SecurityProtocolType.Tls12 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11);

            // This mutates the caller's request object, adding to whatever parameters it already
            // holds.
            AddRequestHeadersAndCookies(request);


            request.Method = MethodType;
            request.Resource = endPoint;

            request.Timeout = Config.requestsTimeout;

            client.Timeout = Config.requestsTimeout;
            client.ReadWriteTimeout = Config.requestsReadWriteTimeout;



            var response = client.Execute<T>(request);

            // The dialog appears only when RestSharp recorded an exception, such as a transport or
            // deserialization failure. A reply with an error status but no exception passes
            // through silently.
            if (response.ErrorException != null)
            {
                // StatusCode casts to 0 when no HTTP response arrived at all.
                Int32 numericStatusCode = (Int32)response.StatusCode;

                if (showErrorMessage == true)
                {
                    string message = "Something went wrong while communicating with the Online Server: [" + Session.ApiBaseUrl + "]"
    + Environment.NewLine + Environment.NewLine
    + "[End Point] - " + request.Resource + Environment.NewLine
    + "[Status Error Number] - " + numericStatusCode.ToString() + Environment.NewLine
    + "[Status Error Code] - " + response.StatusCode.ToString() + Environment.NewLine
    + "[Status Error Message] - " + response.ResponseStatus.ToString() + Environment.NewLine
    + "[Error Message] - " + response.ErrorException.ToString() + Environment.NewLine
    + "[Response]: " + Environment.NewLine + response.Content + Environment.NewLine + Environment.NewLine
     + "Please try again later ...";

                    APINotification.ShowMessageBox(null, message, "Online Server Communication Error ", MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                }
            }

            // Cookies are merged even after a failed call, so whatever the server set is kept for
            // the next request.
            SetSessionCookiesFromResponse(response.Cookies);

            return response.Data;
        }

        /// <summary>
        /// Async variant for the application API. Unlike Execute, it deserializes response.Content
        /// with Json.NET only when IsSuccessful, and otherwise returns a new empty T. JsonConvert
        /// can still yield null when the content is empty.
        /// </summary>
        public static async Task<T> ExecuteAsync<T>(RestRequest request, string endPoint, Method MethodType, bool showErrorMessage) where T : class, new()
        {

            var restClient = new RestClient();

            restClient.BaseUrl = new Uri(Session.ApiUrl);
            restClient.CookieContainer = new CookieContainer();


            AddRequestHeadersAndCookies(request);

            request.Method = MethodType;
            request.Resource = endPoint;

            request.Timeout = Config.requestsTimeout;


            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
            // Unlike Execute, this path sets no ServicePointManager settings or client timeouts;
            // only the request timeout applies.
            IRestResponse response = await restClient.ExecuteAsync(request, cancellationTokenSource.Token);

            if (response.ErrorException != null)
            {


                if (showErrorMessage == true)
                {
                    Int32 numericStatusCode = (Int32)response.StatusCode;

                    string message = "Something went wrong while communicating with the Online Server: [" + Session.ApiBaseUrl + "]"
    + Environment.NewLine + Environment.NewLine
    + "[End Point] - " + request.Resource + Environment.NewLine
    + "[Status Error Number] - " + numericStatusCode + Environment.NewLine
    + "[Status Error Code] - " + response.StatusCode.ToString() + Environment.NewLine
    + "[Status Error Message] - " + response.ResponseStatus.ToString() + Environment.NewLine + Environment.NewLine
    + "[Error Message] - " + response.ErrorException.ToString() + Environment.NewLine
   + "Please try again later ...";

                    APINotification.ShowMessageBox(null, message, "Online Server Communication Error ", MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);

                }

                // A failure marks the three user-sync status flash variables as disconnected,
                // whichever endpoint was called.
                Session.SetFlashVariable("usersSyncInfo", "No Connection To Server");
                Session.SetFlashVariable("usersProfilesSyncInfo", "No Connection To Server");
                Session.SetFlashVariable("usersPermissionsSyncInfo", "No Connection To Server");

            }
            SetSessionCookiesFromResponse(response.Cookies);




            if (response.IsSuccessful)
            {
                return JsonConvert.DeserializeObject<T>(response.Content);
            }
            else
            {
                // A non-success reply is logged with its body before the method falls back to a
                // default-constructed T, which the new() constraint allows.
                SimpleLog.Info("ExecuteAsync Response Error", true);
                SimpleLog.Info(response.Content, true);

                return new T();
            }


        }

        /// <summary>
        /// A cookie name seen for the first time is added, and a known name has its value
        /// overwritten. Cookies the server does not resend are kept.
        /// </summary>
        private static void SetSessionCookiesFromResponse(IList<RestResponseCookie> Cookies)
        {
            foreach (RestResponseCookie cookie in Cookies)
            {
                //remove old cookie if exists and update the new cookie!!!
                if (Session.sessionCookies.ContainsKey(cookie.Name) == false)
                {
                    Session.sessionCookies.Add(cookie.Name, cookie.Value);
                }
                else
                {
                    Session.sessionCookies[cookie.Name] = cookie.Value;
                }
            }
        }
        private static void AddRequestHeadersAndCookies(RestRequest request)
        {
            // The auth hash is computed only while Session.ApiAuthHash equals string.Empty, then
            // cached there and reused on later calls.
            if (string.Empty == Session.ApiAuthHash)
            {
                // The input is installation id, company id, pos id, register number and the
                // installation id again. For example, ids "X", 1, 2 and 3 give "X123X".
                string data = Session.InstallationId;

                data += Session.settings.company_id.ToString();
                data += Session.settings.pos_id.ToString();
                data += Session.settings.register_number.ToString();
                data += Session.InstallationId;

                // Both byte arrays get a trailing NUL byte. The password is EncodeMD5.Encode of
                // the concatenated data, and the salt is the installation id.
                ArrayPointer<byte> password = new ArrayPointer<byte>(System.Text.Encoding.UTF8.GetBytes(EncodeMD5.Encode(data) + "\0"));
                ArrayPointer<byte> salt = new ArrayPointer<byte>(System.Text.Encoding.UTF8.GetBytes(Session.InstallationId + "\0"));

                Session.ApiAuthHash = CryptImpl.CryptMd5(password, salt);
            }

            request.AddHeader("Authorizetion", "bearer " + Session.ApiAuthHash);

            // These headers carry, in order, the user id, company id, pos_id and register_number
            // from session. Session.user_profile and Session.settings must be loaded before any
            // call.
            request.AddHeader("uid", Session.user_profile.user_id.ToString());
            request.AddHeader("cid", Session.settings.company_id.ToString());
            request.AddHeader("wid", Session.settings.pos_id.ToString());
            request.AddHeader("rid", Session.settings.register_number.ToString());


            // Every stored cookie is resent as a cookie parameter, which is how server state
            // carries over between the fresh clients.
            foreach (KeyValuePair<string, string> keyValue in Session.sessionCookies)
            {
                request.AddParameter(keyValue.Key, keyValue.Value, ParameterType.Cookie);
            }

        }

        //fattmerchant

        public static T ExecuteFattmerchantGet<T>(RestRequest request, string endPoint, bool showErrorMessage) where T : class, new()
        {
            return ExecuteFattmerchant<T>(request, endPoint, Method.GET, showErrorMessage);
        }
        public static T ExecuteFattmerchantPost<T>(RestRequest request, string endPoint, bool showErrorMessage) where T : class, new()
        {
            return ExecuteFattmerchant<T>(request, endPoint, Method.POST, showErrorMessage);
        }
        /// <summary>
        /// Follows the same flow as Execute, but uses the terminal API base URL, its own Config
        /// timeouts, API-key headers and a separate cookie dictionary. Cookies from the two
        /// services never mix.
        /// </summary>
        private static T ExecuteFattmerchant<T>(RestRequest request, string endPoint, Method MethodType, bool showErrorMessage) where T : class, new()
        {
            var client = new RestClient();
            client.BaseUrl = new Uri(Session.FattmerchantApiBaseUrl);
            client.CookieContainer = new CookieContainer();

            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = (SecurityProtocolType.Tls12 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11);

            AddFattmerchantRequestHeadersAndCookies(request);

            request.Method = MethodType;
            request.Resource = endPoint;

            request.Timeout = Config.fattmerchantRequestsTimeout;

            client.Timeout = Config.fattmerchantRequestsTimeout;
            client.ReadWriteTimeout = Config.fattmerchantRequestsReadWriteTimeout;

            // Data can be null when the body cannot be deserialized into T. The
            // FattmerchantRequests methods replace that null with empty objects.
            var response = client.Execute<T>(request);

            if (response.ErrorException != null)
            {
                Int32 numericStatusCode = (Int32)response.StatusCode;

                if (showErrorMessage == true)
                {
                    string message = "Something went wrong while communicating with the Online Server: [" + Session.FattmerchantApiBaseUrl + "]"
    + Environment.NewLine + Environment.NewLine
    + "[End Point] - " + request.Resource + Environment.NewLine
    + "[Status Error Number] - " + numericStatusCode.ToString() + Environment.NewLine
    + "[Status Error Code] - " + response.StatusCode.ToString() + Environment.NewLine
    + "[Status Error Message] - " + response.ResponseStatus.ToString() + Environment.NewLine
    + "[Error Message] - " + response.ErrorException.ToString() + Environment.NewLine
    + "[Response]: " + Environment.NewLine + response.Content + Environment.NewLine + Environment.NewLine
     + "Please try again later ...";

                    APINotification.ShowMessageBox(null, message, "Online Server Communication Error ", MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                }
            }

            SetFattmerchantSessionCookiesFromResponse(response.Cookies);

            return response.Data;
        }
        /// <summary>
        /// Applies the same merge rule as SetSessionCookiesFromResponse to
        /// Session.fattmerchantSessionCookies.
        /// </summary>
        private static void SetFattmerchantSessionCookiesFromResponse(IList<RestResponseCookie> Cookies)
        {
            foreach (RestResponseCookie cookie in Cookies)
            {
                //remove old cookie if exists and update the new cookie!!!
                if (Session.fattmerchantSessionCookies.ContainsKey(cookie.Name) == false)
                {
                    Session.fattmerchantSessionCookies.Add(cookie.Name, cookie.Value);
                }
                else
                {
                    Session.fattmerchantSessionCookies[cookie.Name] = cookie.Value;
                }
            }
        }
        /// <summary>
        /// Asks for JSON replies and sends the API key as a bearer token. The key is read on every
        /// call, so a change to Session.FattmerchantAPIKey applies from the next request.
        /// </summary>
        private static void AddFattmerchantRequestHeadersAndCookies(RestRequest request)
        {
            request.AddHeader("Accept", "application/json");
            request.AddHeader("Authorization", "Bearer " + Session.FattmerchantAPIKey);

            foreach (KeyValuePair<string, string> keyValue in Session.fattmerchantSessionCookies)
            {
                request.AddParameter(keyValue.Key, keyValue.Value, ParameterType.Cookie);
            }

        }

    }
}
