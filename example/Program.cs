/*
 * Points every server address at one base URL, activates the register, loads the saved settings,
 * then runs six sync parts in order and a card-terminal charge, printing each outcome to the
 * console. Activation must succeed first. The settings row and a terminal row must both exist,
 * because later steps read them by indexing [0], which throws on an empty result.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using POSSPRO_Library;
using POSSPRO_Models;

namespace ZALTEVIK.Example
{
    /// <summary>
    /// Activates a register against the ERP server (the stand-in of stubs/ when run by
    /// scripts/run.sh example), runs every sync part and a card-terminal charge, and prints what the
    /// screens would show.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string server = args.Length > 0 ? args[0] : "http://127.0.0.1:8765/";
            Session.ApiBaseUrl = server;
            Session.ApiUrl = server + "api/";
            Session.FattmerchantApiBaseUrl = server + "fattmerchant/";
            Session.InstallationId = "EXAMPLE-REGISTER-1";

            bool active = RequestController.Activate(Session.ApiUrl, "cashier", "secret", "example run", Session.settings);
            Console.WriteLine("Activated: " + active);
            if (!active)
            {
                return;
            }
            // The register's screens load the saved settings at start; so does the example.
            Dictionary<string, object> row = DBConnect.Query("SELECT * FROM pos_settings", null)[0];
            // Serializing the column dictionary and reading it back as a Setting maps each column
            // onto the property of the same name.
            Session.settings = JsonConvert.DeserializeObject<Setting>(JsonConvert.SerializeObject(row));
            Session.company = new Company { id = Session.settings.company_id };

            string[,] parts =
            {
                { "GetBasicInformation", "basicInformationSyncInfo" }, { "GetClients", "clientsSyncInfo" },
                { "GetItems", "itemsSyncInfo" }, { "GetItemsImages", "itemImagesSyncInfo" },
                { "GetCompanyLogo", "companyLogoSyncInfo" }, { "SendDataToServer", "sendDataToServerInfo" }
            };
            for (int i = 0; i < parts.GetLength(0); i++)
            {
                RequestController.SyncNow(parts[i, 0]);
                // Reading a flash value removes it, so each part's message is printed once; a part
                // that set nothing prints an empty value.
                Console.WriteLine(parts[i, 0] + ": " + Session.GetFlashVariable(parts[i, 1]));
            }

            RequestController.FattmerchantGetTerminals();
            // Takes the terminal with the lowest id.
            Session.FattmerchantTerminalId = (string)DBConnect.Query("SELECT id FROM fattmerchant_terminals ORDER BY id", null)[0]["id"];
            Dictionary<string, string> charge = FattmerchantAPI.TerminalChargeQueue(12.5, 2.5, "1001", false);
            Console.WriteLine("Card charge on " + Session.FattmerchantTerminalId + ": " + charge["success"] + " " + charge["message"]);
            Dictionary<string, string> last = FattmerchantAPI.SearchLastTransaction(12.5);
            Console.WriteLine("Last charge of 12.5: " + (last.ContainsKey("authcode") ? "auth code " + last["authcode"] : "none"));
        }
    }
}
