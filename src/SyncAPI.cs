/*
 * Turns the server's replies into local effects for a point-of-sale client: it replaces local
 * tables, updates system preferences, downloads image and logo files, and reports status to
 * callers. Each method calls one SyncRequests request, which does the network exchange, and reads
 * the reply, usually a string dictionary whose values are flag strings such as "1" or serialized
 * payloads handed to DeserializeHelper. Results go back through return values, through named
 * Session flash variables such as "basicInformationSyncInfo" or "giftCardError", and through
 * APINotification pop-ups for errors. Many methods stamp SystemPreferences.SetLastSyncTime once
 * the server has answered and local data has changed. The class keeps no state of its own, so its
 * methods can be called in any order.
 */
using Newtonsoft.Json;
using POSSPRO_Library;
using POSSPRO_Models;
using POSSPRO_UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace ZALTEVIK
{
    /// <summary>
    /// Static wrapper with no fields; every method reads the current reply and writes its outcome
    /// to the database, the Session or a notification.
    /// </summary>
    public class SyncAPI
    {
        /// <summary>
        /// Attempt to activate the POS System using the details supplied
        /// </summary>
        /// <param name="url"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="remarks"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        public static bool Activate(string url, string userName, string password, string remarks, Setting settings)
        {
            // The key "success" being present, whatever its value, is what tells a server answer
            // apart from a failed exchange.
            Dictionary<string, string> response = SyncRequests.Activate(url, userName, password, remarks, settings);
            if (response.ContainsKey("success"))
            {
                // The sync time is stamped as soon as the server answers at all, even when the
                // activation is then refused below.
                SystemPreferences.SetLastSyncTime(DateTime.Now);

                if (response["success"] == "1")
                {
                    // Activation counts only when both "success" and "isActive" equal the string
                    // "1"; a missing "isActive" gives false.
                    bool isActive =
                        response.ContainsKey("isActive") &&
                        response["isActive"] == "1";
                    if (isActive && response.ContainsKey("posSettings"))
                    {
                        // The table is emptied before the one settings record is inserted, so it
                        // holds only what this reply delivered. If the insert reports fewer than
                        // one affected row, the table stays empty, the user is told, and the
                        // method still returns isActive.
                        DBConnect.TruncateTable("pos_settings");
                        Setting setting = DeserializeHelper.Settings(response["posSettings"]);
                        if (Settings.InsertRecord(setting)["number_of_affected_rows"] < 1)
                        {
                            APINotification.ShowNotification("API Error", "Unable to Save Settings from the ERP",
                                Notifications.Wpf.NotificationType.Error, 5);
                        }
                    }
                    // A success reply without an active flag returns false without showing any
                    // notification.
                    return isActive;
                }
                else
                {
                    if (response.ContainsKey("errors"))
                    {
                        // Each error message has its <strong> and </strong> tags removed and goes
                        // on its own line, so two server errors become two lines in a single
                        // notification; the error keys are not shown.
                        Dictionary<string, string> errors = DeserializeHelper.StringsDictionary(response["errors"]);
                        string errMessage = "";
                        foreach (KeyValuePair<string, string> err in errors)
                        {
                            string message = err.Value.Replace("<strong>", "");
                            message = message.Replace("</strong>", "");
                            errMessage = errMessage + message + Environment.NewLine;
                        }
                        APINotification.ShowNotification("API Error", errMessage,
                            Notifications.Wpf.NotificationType.Error, 5);
                    }
                    else if (response.ContainsKey("banned"))
                    {
                        // Any "banned" value other than "1" is reported as a wrong username and
                        // password.
                        if (response["banned"] == "1")
                        {
                            APINotification.ShowNotification("API Error",
                                "The user you filled in was banned. Please try using another user",
                                Notifications.Wpf.NotificationType.Error, 5);
                        }
                        else
                        {
                            APINotification.ShowNotification("API Error",
                                "The Username and Password Combination you are using are wrong. Please try again",
                                Notifications.Wpf.NotificationType.Error, 5);
                        }
                    }

                    // A refusal that carries neither "errors" nor "banned" returns false with no
                    // message shown.
                    return false;
                }
            }
            else
            {
                // No "success" key at all is treated as a communication failure.
                APINotification.ShowNotification("API Error", "Error Communicating with API",
                    Notifications.Wpf.NotificationType.Error, 5);
                return false;
            }
        }

        /// <summary>
        /// salesNumber defaults to 0 and goes to the request unchanged, together with false. Any
        /// non-empty response string counts as success; its content is not examined.
        /// </summary>
        public static void SendDataToServer(long salesNumber = 0)
        {
            string response = SyncRequests.SendUnsyncedDataToServer(false, salesNumber);
            if (!String.IsNullOrEmpty(response))
            {
                // The flash variable lets the calling screen read the outcome after this method
                // returns.
                Session.SetFlashVariable("sendDataToServerInfo", "Success");
                APINotification.ShowNotification("Synchronization Information", "Data Sent to Server",
                    Notifications.Wpf.NotificationType.Information, 5);
                // The sync time is stamped only on the success path.
                SystemPreferences.SetLastSyncTime(DateTime.Now);
            }
            else
            {
                // An empty or null response string gets the "No Response" message.
                Session.SetFlashVariable("sendDataToServerInfo", "No Response");
                APINotification.ShowNotification("Synchronization Information", "No Response",
                    Notifications.Wpf.NotificationType.Error, 5);
            }
        }

        /// <summary>
        /// This is to be called at end of every transaction in case the sendDataAfterTransactions
        /// is set to true
        /// </summary>
        public static void SendDataToServerAfterTransactions()
        {
            // Sends the same request as SendDataToServer with salesNumber 0, but drops the
            // response, so no flash variable, notification or sync time is set.
            SyncRequests.SendUnsyncedDataToServer(false, 0);
        }


        public static Dictionary<string, string> PushSquarePayment(string provider, double amount, long currency_id,
            long account_id, double tips, long mvtNumber)
        {
            // Passes every argument through unchanged with a trailing true and returns the
            // server's reply map as it comes.
            return SyncRequests.SendSquarePayment(provider, amount, currency_id, account_id, tips, mvtNumber, true);
        }

        public static Dictionary<string, string> FetchSquarePayment(string id, string pUID)
        {
            // An empty id or pUID returns a map holding only id = "0" without contacting the
            // server, so callers get the same shape of reply. A null value is not equal to "" and
            // is passed on to the request.
            if ((id == "") || (pUID == ""))
            {
                Dictionary<string, string> zeroIdResponse = new Dictionary<string, string>();
                zeroIdResponse.Add("id", "0");
                return zeroIdResponse;
            }

            return SyncRequests.GetSquarePayment(id, pUID, true);
        }

        public static void GetBasicInformation(long company_id, bool showErrorMessage)
        {
            // Each named section of the reply is handled on its own. If it is present, the
            // matching local table is truncated and refilled from the deserialized payload. If it
            // is absent, that table keeps its old rows and the status message names the missing
            // section.
            Dictionary<string, string> response = SyncRequests.GetBasicInformationDataDictionary(company_id, showErrorMessage);
            // Any missing section sets this to false. Every miss writes the same flash variable,
            // so only the last missing section in this order is reported. For example, if Brands
            // and Zones are both absent, the message reads "Zones Not Contained".
            bool allBasicInformationAvailable = true;
            if (response.ContainsKey("Brands"))
            {
                // Truncating before the insert means the table ends up holding only the server's
                // rows, with none left from earlier syncs.
                DBConnect.TruncateTable("brands");
                Brands.InsertBatch(DeserializeHelper.BrandsData(response["Brands"]));
            }
            else
            {
                allBasicInformationAvailable = false;
                Session.SetFlashVariable("basicInformationSyncInfo", "Brands Not Contained");
            }

            if (response.ContainsKey("Companies"))
            {
                DBConnect.TruncateTable("companies");
                Companies.InsertBatch(DeserializeHelper.CompaniesData(response["Companies"]));
            }
            else
            {
                allBasicInformationAvailable = false;
                Session.SetFlashVariable("basicInformationSyncInfo", "Companies Not Contained");
            }

            if (response.ContainsKey("Currencies"))
            {
                DBConnect.TruncateTable("currencies");
                Currencies.InsertBatch(DeserializeHelper.CurrenciesData(response["Currencies"]));
            }
            else
            {
                allBasicInformationAvailable = false;
                Session.SetFlashVariable("basicInformationSyncInfo", "Currencies Not Contained");
            }

            if (response.ContainsKey("CreditCardAccounts"))
            {
                DBConnect.TruncateTable("pos_credit_card_accounts");
                ScmCreditCardAccounts.InsertBatch(DeserializeHelper.CreditCardAccountsData(response["CreditCardAccounts"]));
            }
            else
            {
                allBasicInformationAvailable = false;
                Session.SetFlashVariable("basicInformationSyncInfo", "Credit Card Accounts Not Contained");
            }

            if (response.ContainsKey("DiscountsMatrix"))
            {
                // Discount matrix rows are replaced in bulk here, while saveClientDiscount and
                // deleteClientDiscount change single discounts on the server.
                DBConnect.TruncateTable("disc_sellprice_matrices");
                DiscSellpriceMatrices.InsertBatch(DeserializeHelper.DiscountsMatrixData(response["DiscountsMatrix"]));
            }
            else
            {
                allBasicInformationAvailable = false;
                Session.SetFlashVariable("basicInformationSyncInfo", "Discounts Matrix Not Contained");
            }

            if (response.ContainsKey("MixAndMatch"))
            {
                DBConnect.TruncateTable("mix_and_match_items");
                MixAndMatchItems.InsertBatch(DeserializeHelper.MixAndMatchData(response["MixAndMatch"]));
            }
            else
            {
                allBasicInformationAvailable = false;
                Session.SetFlashVariable("basicInformationSyncInfo", "Mix and Match Not Contained");
            }

            if (response.ContainsKey("LoyaltyCards"))
            {
                DBConnect.TruncateTable("loyalty_card_allocations");
                LoyaltyCardAllocations.InsertBatch(DeserializeHelper.LoyaltyCardAllocation(response["LoyaltyCards"]));
            }
            else
            {
                allBasicInformationAvailable = false;
                Session.SetFlashVariable("basicInformationSyncInfo", "Loyalty Cards Not Contained");
            }

            if (response.ContainsKey("Groups"))
            {
                DBConnect.TruncateTable("groups");
                Groups.InsertBatch(DeserializeHelper.GroupsData(response["Groups"]));
            }
            else
            {
                allBasicInformationAvailable = false;
                Session.SetFlashVariable("basicInformationSyncInfo", "Groups Not Contained");
            }

            if (response.ContainsKey("LocalPOSPaymentOptions"))
            {
                DBConnect.TruncateTable("pos_other_payment_options");
                PosOtherPaymentOptions.InsertBatch(DeserializeHelper.LocalPOSPaymentOptionsData(response["LocalPOSPaymentOptions"]));
            }
            else
            {
                allBasicInformationAvailable = false;
                Session.SetFlashVariable("basicInformationSyncInfo", "Local POS Payment Options Not Contained");
            }

            if (response.ContainsKey("LocalPOSPaymentSettings"))
            {
                DBConnect.TruncateTable("pos_pay_settings");
                POSPaySettings.InsertBatch(DeserializeHelper.LocalPOSPaymentSettingsData(response["LocalPOSPaymentSettings"]));
            }
            else
            {
                allBasicInformationAvailable = false;
                Session.SetFlashVariable("basicInformationSyncInfo", "Local POS Payment Settings Not Contained");
            }

            if (response.ContainsKey("LocalPOSPermissions"))
            {
                // The same user_permissions table is also refreshed by UsersAPI.GetUsersData;
                // whichever call runs last decides its contents.
                DBConnect.TruncateTable("user_permissions");
                UserPermissions.InsertBatch(DeserializeHelper.LocalPOSPermissionsData(response["LocalPOSPermissions"]));
            }
            else
            {
                allBasicInformationAvailable = false;
                Session.SetFlashVariable("basicInformationSyncInfo", "Local POS Permissions Not Contained");
            }

            // The prize sub-groups are stored as two system preferences rather than as a table.
            // Both keys are read from the inner dictionary and written back by description.
            if (response.ContainsKey("PrizeItemsSubGroups"))
            {
                Dictionary<string, string> prizeItemsSubGroups = DeserializeHelper.StringsDictionary(response["PrizeItemsSubGroups"]);
                // The existing preference records are loaded first, so only preferenceValue
                // changes and every other field is written back as it was loaded.
                SystemPreference lotteryPrizeSubGroup = SystemPreferences.LoadRecordByDescription("LotteryPrizeSubGroup");
                SystemPreference scratchTicketPrizeSubGroup = SystemPreferences.LoadRecordByDescription("ScratchTicketPrizeSubGroup");

                lotteryPrizeSubGroup.preferenceValue = prizeItemsSubGroups["LotteryPrizeSubGroup"];
                scratchTicketPrizeSubGroup.preferenceValue = prizeItemsSubGroups["ScratchTicketPrizeSubGroup"];

                SystemPreferences.UpdateRecordByDescription("LotteryPrizeSubGroup", lotteryPrizeSubGroup);
                SystemPreferences.UpdateRecordByDescription("ScratchTicketPrizeSubGroup", scratchTicketPrizeSubGroup);
            }
            else
            {
                allBasicInformationAvailable = false;
                Session.SetFlashVariable("basicInformationSyncInfo", "Prize Items Not Contained");
            }

            if (response.ContainsKey("References"))
            {
                DBConnect.TruncateTable("acc_references");
                AccReferences.InsertBatch(DeserializeHelper.ReferencesData(response["References"]));
            }
            else
            {
                allBasicInformationAvailable = false;
                Session.SetFlashVariable("basicInformationSyncInfo", "References Not Contained");
            }

            if (response.ContainsKey("Salesmen"))
            {
                DBConnect.TruncateTable("salesmen");
                Salesmen.InsertBatch(DeserializeHelper.SalesmenData(response["Salesmen"]));
            }
            else
            {
                allBasicInformationAvailable = false;
                Session.SetFlashVariable("basicInformationSyncInfo", "Salesmen Not Contained");
            }

            if (response.ContainsKey("StockParameters"))
            {
                DBConnect.TruncateTable("stock_parameters");
                StockParameters.InsertBatch(DeserializeHelper.StockParametersData(response["StockParameters"]));
            }
            else
            {
                allBasicInformationAvailable = false;
                Session.SetFlashVariable("basicInformationSyncInfo", "Stock Parameters Not Contained");
            }

            if (response.ContainsKey("SubGroups"))
            {
                DBConnect.TruncateTable("sub_groups");
                SubGroups.InsertBatch(DeserializeHelper.SubGroupsData(response["SubGroups"]));
            }
            else
            {
                allBasicInformationAvailable = false;
                Session.SetFlashVariable("basicInformationSyncInfo", "Sub Groups Not Contained");
            }

            if (response.ContainsKey("Users"))
            {
                // The users table is emptied and refilled here as well as in
                // UsersAPI.GetUsersData.
                DBConnect.TruncateTable("users");
                Users.InsertBatch(DeserializeHelper.UsersData(response["Users"]));
            }
            else
            {
                allBasicInformationAvailable = false;
                Session.SetFlashVariable("basicInformationSyncInfo", "Users Not Contained");
            }

            if (response.ContainsKey("UsersProfiles"))
            {
                DBConnect.TruncateTable("user_profiles");
                UserProfiles.InsertBatch(DeserializeHelper.UsersProfilesData(response["UsersProfiles"]));
            }
            else
            {
                allBasicInformationAvailable = false;
                Session.SetFlashVariable("basicInformationSyncInfo", "Users Profiles Not Contained");
            }

            if (response.ContainsKey("Warehouses"))
            {
                DBConnect.TruncateTable("warehouses");
                Warehouses.InsertBatch(DeserializeHelper.WarehousesData(response["Warehouses"]));
            }
            else
            {
                allBasicInformationAvailable = false;
                Session.SetFlashVariable("basicInformationSyncInfo", "Warehouses Not Contained");
            }

            if (response.ContainsKey("Zones"))
            {
                DBConnect.TruncateTable("zones");
                Zones.InsertBatch(DeserializeHelper.ZonesData(response["Zones"]));
            }
            else
            {
                allBasicInformationAvailable = false;
                Session.SetFlashVariable("basicInformationSyncInfo", "Zones Not Contained");
            }

            if (response.ContainsKey("CashoutAccounts"))
            {
                DBConnect.TruncateTable("scm_cashout_accounts");
                CashOutAccounts.InsertBatch(DeserializeHelper.CashoutAccountsData(response["CashoutAccounts"]));
                // In this method the sync time is stamped only when CashoutAccounts is present,
                // whichever other sections arrived.
                SystemPreferences.SetLastSyncTime(DateTime.Now);
            }
            else
            {
                allBasicInformationAvailable = false;
                Session.SetFlashVariable("basicInformationSyncInfo", "Cashout Accounts Not Contained");
            }

            // "Success" is written only if all 21 sections were present; otherwise the message
            // from the last missing section stays.
            if (allBasicInformationAvailable)
            {
                Session.SetFlashVariable("basicInformationSyncInfo", "Success");
            }
        }

        public static void GetClients(long company_id, long pos_id, long registernumber, bool showErrorMessage)
        {
            // Clients are handed to Clients.ReplaceIntoBatch and no table is truncated, unlike the
            // basic-information tables above.
            List<Client> response = SyncRequests.GetBasicInformationClients(company_id, pos_id, registernumber, showErrorMessage);
            // An empty list means nothing new: the status becomes "No New Data" and the sync time
            // is left unchanged.
            if (0 < response.Count())
            {
                Clients.ReplaceIntoBatch(response);
                Session.SetFlashVariable("clientsSyncInfo", "Success");
                SystemPreferences.SetLastSyncTime(DateTime.Now);
            }
            else
            {
                Session.SetFlashVariable("clientsSyncInfo", "No New Data");
            }
        }

        public static void GetItems(long company_id, long pos_id, long registernumber, bool showErrorMessage)
        {
            // Items follow the same path as GetClients: a non-empty list goes to
            // Items.ReplaceIntoBatch with no truncation, and an empty list reports "No New Data".
            List<Item> response = SyncRequests.GetBasicInformationItems(company_id, pos_id, registernumber, showErrorMessage);
            if (0 < response.Count())
            {
                Items.ReplaceIntoBatch(response);
                Session.SetFlashVariable("itemsSyncInfo", "Success");
                SystemPreferences.SetLastSyncTime(DateTime.Now);
            }
            else
            {
                Session.SetFlashVariable("itemsSyncInfo", "No New Data");
            }
        }

        public static void GetItemsImages(long company_id, long pos_id, long registerNumber, bool showErrorMessage)
        {
            Dictionary<string, string> response = SyncRequests.GetBasicInformationItemsImages(company_id, pos_id, registerNumber, showErrorMessage);
            // The "itemImages" section and the zip download below are independent; either, both or
            // neither may happen for one reply.
            if (response.ContainsKey("itemImages"))
            {
                // Keys are item ids sent as strings. Convert.ToInt64 turns "42" into 42 and throws
                // FormatException on a non-numeric key, which ends the loop partway through. Each
                // image value is written with its own update.
                Dictionary<string, string> itemImages = DeserializeHelper.StringsDictionary(response["itemImages"]);
                foreach (KeyValuePair<string, string> itemImage in itemImages)
                {
                    Items.UpdateItemImage(Convert.ToInt64(itemImage.Key), itemImage.Value.ToString());
                }
            }

            // numberOfImages is compared as a string: "0" means nothing to fetch, and any other
            // value, for example "12", starts the download.
            if (response.ContainsKey("numberOfImages") && ("0" != response["numberOfImages"]))
            {
                string downloadedFileName = response["fileName"];
                // GetFileName strips any directory part of the server name, so the zip is saved
                // under its bare name in the current working directory.
                string localFileName = System.IO.Path.GetFileName(downloadedFileName);
                // The URL is plain concatenation with no separators added: base B, path P and file
                // N give B+P+N.
                string fileURL = Session.ApiBaseUrl + response["fileURL"] + downloadedFileName;
                using (WebClient webClient = new WebClient())
                {
                    // Steps run in this order: download the zip, ask the server to delete its
                    // copy, move the local zip, then extract it. Each step is given only the bare
                    // local name.
                    webClient.DownloadFile(fileURL, localFileName);
                    SyncRequests.RemoveItemsImagesFile(company_id, downloadedFileName, true);
                    FilesAndFolders.MoveItemsImagesZipFile(localFileName);
                    FilesAndFolders.ExtractItemsImagesFromZip(localFileName);
                }

                Session.SetFlashVariable("itemImagesSyncInfo", "Success");
                SystemPreferences.SetLastSyncTime(DateTime.Now);
            }
            else if (response.ContainsKey("numberOfImages") && ("0" == response["numberOfImages"]))
            {
                Session.SetFlashVariable("itemImagesSyncInfo", "No New Data");
            }
            else
            {
                // A reply without "numberOfImages" gets this message even if item images were
                // updated above.
                Session.SetFlashVariable("itemImagesSyncInfo", "Item Images Not Contained");
            }

        }

        public static void GetCompanyLogo(bool showErrorMessage)
        {
            Dictionary<string, string> response = SyncRequests.GetCompanyLogo(showErrorMessage);
            if (response.ContainsKey("logoExists"))
            {
                // Only the string "1" counts as having a logo; any other value takes the no-logo
                // branch.
                if (response["logoExists"] == "1")
                {
                    string downloadedFileName = FilesAndFolders.LogoFileName;
                    string fileURL = response["logoURL"];

                    // A download is tried only when both the URL and the server's MD5 hash are
                    // non-empty; otherwise nothing is fetched, yet Success is still reported
                    // below.
                    if (!String.IsNullOrEmpty(fileURL) && !String.IsNullOrEmpty(response["fileMd5Hash"]))
                    {
                        // The server hash is compared by exact string equality with the MD5 of the
                        // local logo file, so an unchanged logo is not downloaded again.
                        if (response["fileMd5Hash"] != EncodeMD5.CalculateFileMD5(FilesAndFolders.GetLogoImageFilePath()))
                        {
                            using (WebClient webClient = new WebClient())
                            {
                                // The file is saved under FilesAndFolders.LogoFileName, and the
                                // "downloadedFileName" flash variable is set only when a download
                                // actually happened.
                                webClient.DownloadFile(fileURL, downloadedFileName);
                                Session.SetFlashVariable("downloadedFileName", downloadedFileName);
                            }
                        }
                    }

                    // Success is reported whether or not a new file was downloaded.
                    Session.SetFlashVariable("companyLogoSyncInfo", "Success");
                    SystemPreferences.SetLastSyncTime(DateTime.Now);
                }
                else
                {
                    // Two flash variables are set so the caller can tell "no logo" apart from the
                    // other status messages.
                    Session.SetFlashVariable("noLogoFormCurrentCompany", "yes");
                    Session.SetFlashVariable("companyLogoSyncInfo", "No Logo for Current Company");
                }
            }
            else
            {
                Session.SetFlashVariable("companyLogoSyncInfo", "Company Logo Not Contained");
            }
        }

        /// <summary>
        /// Returns Gift Card Balance and Validity Information
        /// </summary>
        /// <param name="cardNumber"></param>
        /// <param name="currencyCode"></param>
        /// <returns></returns>
        public static GiftCard GetGiftCardBalance(string cardNumber, string currencyCode)
        {
            // Pure pass-through; all parsing and error handling happens in SyncRequests.
            return SyncRequests.GetGiftCardBalance(cardNumber, currencyCode);
        }

        /// <summary>
        /// Activate a GiftCard and Confirmation of Payment
        /// </summary>
        /// <param name="cardNumber"></param>
        /// <param name="client_id"></param>
        /// <param name="cardAmount"></param>
        /// <param name="currency_id"></param>
        public static void saveGiftCardPayment(string cardNumber, long client_id, double cardAmount, long currency_id)
        {
            // Results reach the caller only through the Session. The card and the payment are
            // stored as flash objects, and problems go to "giftCardError". Later checks overwrite
            // earlier ones: if both parts are missing, the payment message wins, and an "Error"
            // section overrides both.
            Dictionary<string, string> response =
                SyncRequests.saveGiftCardPayment(true, cardNumber, client_id, cardAmount, currency_id);

            if (response.ContainsKey("Card"))
            {
                GiftCard card = DeserializeHelper.CardData(response["Card"]);
                Session.SetFlashObject("giftCard", card);
            }
            else
            {
                Session.SetFlashVariable("giftCardError", "Connection Issue - Card Information is not available");
            }

            if (response.ContainsKey("CardPayment"))
            {
                GiftCardPayment giftCardPayment = DeserializeHelper.CardPayment(response["CardPayment"]);
                Session.SetFlashObject("giftCardPayment", giftCardPayment);
            }
            else
            {
                Session.SetFlashVariable("giftCardError", "Connection Issue - Card Payment Information is not available");
            }

            // The "Error" payload is read for its "amount" entry only; that text becomes the gift
            // card error.
            if (response.ContainsKey("Error"))
            {
                Dictionary<string, string> errors = DeserializeHelper.StringsDictionary(response["Error"]);
                Session.SetFlashVariable("giftCardError", errors["amount"]);
            }
        }

        /// <summary>
        /// Save a Loyalty Card to a Client
        /// </summary>
        /// <param name="client"></param>
        /// <param name="loyaltyCardNumber"></param>
        /// <param name="loyaltyCardNumberIsActive"></param>
        /// <returns></returns>
        public static Dictionary<string, object> saveCashClientWithLoyaltyCard(Client client, string loyaltyCardNumber, string loyaltyCardNumberIsActive)
        {
            Dictionary<string, string> response =
                SyncRequests.saveCashClientWithLoyaltyCard(client, loyaltyCardNumber, loyaltyCardNumberIsActive);
            // The result always holds the boolean flags "clientSaved" and "cardSaved", both
            // starting false. The "client" and "card" entries are added only on success, so
            // callers should check the flags before reading them.
            Dictionary<string, object> result = new Dictionary<string, object>();
            result.Add("clientSaved", false);
            result.Add("cardSaved", false);

            if (response.ContainsKey("success"))
            {
                if (response["success"] == "1")
                {
                    result.Add("client", DeserializeHelper.Client(response["client"]));
                    result["clientSaved"] = true;

                    // The card is handled only when a card number was supplied and the reply
                    // carries a "card" section. That section is a nested reply with its own
                    // "success", "data" and "errors" keys.
                    if (!String.IsNullOrEmpty(loyaltyCardNumber) && response.ContainsKey("card"))
                    {
                        Dictionary<string, string> loyaltyCardResponse = DeserializeHelper.StringsDictionary(response["card"]);
                        // A card failure leaves "clientSaved" true and "cardSaved" false, because
                        // the client was saved before the card.
                        if (loyaltyCardResponse["success"] == "1")
                        {
                            result.Add("card", DeserializeHelper.LoyaltyCard(loyaltyCardResponse["data"]));
                            result["cardSaved"] = true;
                        }
                        else
                        {
                            Dictionary<string, string> errorResponse = DeserializeHelper.StringsDictionary(loyaltyCardResponse["errors"]);
                            string errMessage = "";
                            foreach (KeyValuePair<string, string> err in errorResponse)
                            {
                                // Each error is shown as "key value" on its own line, unlike
                                // Activate, which strips <strong> tags and leaves out the keys.
                                errMessage = errMessage + err.Key + " " + err.Value + Environment.NewLine;
                            }
                            APINotification.ShowNotification("API Error", errMessage,
                                Notifications.Wpf.NotificationType.Error, 5);
                        }
                    }
                }
                else
                {
                    // A refusal is expected to carry an "errors" payload, and every entry is
                    // listed in the notification.
                    Dictionary<string, string> errors = DeserializeHelper.StringsDictionary(response["errors"]);
                    string errMessage = "";
                    foreach (KeyValuePair<string, string> err in errors)
                    {
                        errMessage = errMessage + err.Key + " " + err.Value + Environment.NewLine;
                    }
                    APINotification.ShowNotification("API Error", errMessage,
                        Notifications.Wpf.NotificationType.Error, 5);
                }
            }
            else
            {
                // A missing "success" key returns the result with both flags still false.
                APINotification.ShowNotification("API Error", "Error Communicating with API",
                    Notifications.Wpf.NotificationType.Error, 5);
            }

            return result;
        }

        /// <summary>
        /// Save a Discount to a Client
        /// </summary>
        /// <param name="searchItemKey"></param>
        /// <param name="discount"></param>
        /// <returns></returns>
        public static Dictionary<string, object> saveClientDiscount(string searchItemKey, DiscSellpriceMatrix discount)
        {
            Dictionary<string, string> response = SyncRequests.saveClientDiscount(searchItemKey, discount);
            // The result always holds "discountSaved". The deserialized "discount" is added only
            // when the server reports success.
            Dictionary<string, object> result = new Dictionary<string, object>();
            result.Add("discountSaved", false);

            if (response.ContainsKey("success"))
            {
                if (response["success"] == "1")
                {
                    result.Add("discount", DeserializeHelper.ClientDiscount(response["discount"]));
                    result["discountSaved"] = true;
                }
                else
                {
                    // Errors are formatted the same way as in saveCashClientWithLoyaltyCard: one
                    // "key value" line per entry.
                    Dictionary<string, string> errors = DeserializeHelper.StringsDictionary(response["errors"]);
                    string errMessage = "";
                    foreach (KeyValuePair<string, string> err in errors)
                    {
                        errMessage = errMessage + err.Key + " " + err.Value + Environment.NewLine;
                    }
                    APINotification.ShowNotification("API Error", errMessage,
                        Notifications.Wpf.NotificationType.Error, 5);
                }
            }
            else
            {
                APINotification.ShowNotification("API Error", "Error Communicating with API",
                    Notifications.Wpf.NotificationType.Error, 5);
            }

            return result;
        }

        /// <summary>
        /// Delete a discount from Server
        /// </summary>
        /// <param name="discount_id"></param>
        /// <returns></returns>
        public static Dictionary<string, object> deleteClientDiscount(long discount_id)
        {
            // The local discount table is not touched here; callers learn the outcome from
            // "discountDeleted".
            Dictionary<string, string> response = SyncRequests.deleteClientDiscount(discount_id);
            Dictionary<string, object> result = new Dictionary<string, object>();
            // The flag stays false on any failure, so a false value by itself does not say whether
            // the server refused or could not be reached.
            result.Add("discountDeleted", false);

            if (response.ContainsKey("success"))
            {
                if (response["success"] == "1")
                {
                    result["discountDeleted"] = true;
                }
                else
                {
                    APINotification.ShowNotification("API Error", "Discount cannot be Deleted",
                        Notifications.Wpf.NotificationType.Error, 5);
                }
            }
            else
            {
                APINotification.ShowNotification("API Error", "Error Communicating with API",
                    Notifications.Wpf.NotificationType.Error, 5);
            }

            return result;
        }

        /// <summary>
        /// Saves Shift Inventory to ERP Backoffice.
        /// </summary>
        /// <param name="warehouse_id"></param>
        /// <param name="item_id"></param>
        /// <param name="qty"></param>
        /// <param name="shift"></param>
        /// <returns></returns>
        public static Dictionary<string, object> saveLocalPosShiftInventory(long warehouse_id, long item_id, double qty, string shift)
        {
            // Only the "success" flag and, when present, the quantity on hand are read from the
            // reply.
            Dictionary<string, string> response = SyncRequests.saveLocalPosShiftInventory(warehouse_id, item_id, qty, shift);
            Dictionary<string, object> result = new Dictionary<string, object>();
            result.Add("shiftInventorySaved", false);

            if (response.ContainsKey("success"))
            {
                if (response["success"] == "1")
                {
                    if (response.ContainsKey("qoh"))
                    {
                        // InvariantCulture makes "12.5" read as 12.5 whatever the machine's
                        // locale. A missing "qoh" gives 0.0, so callers cannot tell an absent
                        // value from a real zero.
                        result.Add("qoh", Convert.ToDouble(response["qoh"], System.Globalization.CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        result.Add("qoh", 0.0);
                    }
                    
                    result["shiftInventorySaved"] = true;
                }
                else
                {
                    // The refusal text is taken from the "Error" key as it is and shown unchanged.
                    string errMessage = response["Error"];
                    APINotification.ShowNotification("API Error", errMessage,
                        Notifications.Wpf.NotificationType.Error, 5);
                }
            }
            else
            {
                APINotification.ShowNotification("API Error", "Error Communicating with API",
                    Notifications.Wpf.NotificationType.Error, 5);
            }

            return result;
        }

        /// <summary>
        /// Checks if Card Has been Sold
        /// </summary>
        /// <param name="cardNumber"></param>
        /// <returns></returns>
        public static bool IsGiftCardSold(string cardNumber)
        {
            Dictionary<string, string> response = SyncRequests.IsGiftCardSold(cardNumber);
            if (response.ContainsKey("exists"))
            {
                // Only the exact string "True" returns true; "true" or "1" return false.
                if (response["exists"] == "True")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // A reply without "exists" also returns false, so a failed exchange looks the same
                // as an unsold card.
                return false;
            }
        }

        public static System.Data.DataTable GetPosShiftNegativeInventorybyWarehouseDT(string shift, Int64 shiftId)
        {
            // An empty DataTable is returned when either key is missing, so callers always get a
            // non-null table on that path.
            System.Data.DataTable dataTable = new System.Data.DataTable();
            Dictionary<string , string> response = SyncRequests.PosShiftNegativeInventorybyWarehouse(shift);
            if (response.ContainsKey("shift") && response.ContainsKey("shiftNegativeInventory"))
            {
                Dictionary<string, string> shiftData = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(response["shift"]);
                // Newtonsoft turns the JSON object into a DataSet whose tables are named by its
                // properties. Tables["Table0"] returns null if the reply has no table by that
                // name.
                System.Data.DataSet ds = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Data.DataSet>(response["shiftNegativeInventory"]);
                dataTable = ds.Tables["Table0"];
            }
            else
            {
                APINotification.ShowNotification("API Error", "List of Negative Inventory cannot be received from Online System",
                    Notifications.Wpf.NotificationType.Error, 5);
            }
            return dataTable;
        }
    }
}
