/*
 * Wraps the server calls a point-of-sale register makes: activation, pulling clients, items,
 * images and the logo, pushing unsynced sales data, card and gift-card payments, and client,
 * discount and shift-inventory updates. Each method builds a RestSharp request, hands it with an
 * endpoint path to RequestHelper.ExecuteGet or ExecutePost, and turns a null result into an empty
 * or default object, so every method shown returns a non-null value. SendUnsyncedDataToServer
 * writes local records to text files, zips and posts them, then marks records from the server's
 * reply as synced and deletes the temporary files. Static Session and Config state supplies
 * installation identifiers, company settings, the fuel-sales flag and the timeout.
 */
using Notifications.Wpf;
using Newtonsoft.Json;
using POSSPRO_Library;
using POSSPRO_Models;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;

namespace ZALTEVIK
{
    /// <summary>
    /// Stateless holder of static request methods; all shared state is read from Session, Config
    /// and the Setting passed in, and none is kept here.
    /// </summary>
    public class SyncRequests
    {
        /// <summary>
        /// Posts the login, remarks, installation identifiers and every current POS setting to
        /// "activation" as bracketed form keys, so the server receives them grouped as cashRegister
        /// and existingPosSettings; error messages are always requested here.
        /// </summary>
        public static Dictionary<string, string> Activate(string url, string userName, string password, string remarks, Setting settings)
        {
            var request = new RestRequest();
            request.AddParameter("cashRegister[username]", userName);
            request.AddParameter("cashRegister[password]", password);
            request.AddParameter("cashRegister[userRemarks]", remarks);

            // Installation identifiers come from Session, so they must be set before activation is
            // called.
            request.AddParameter("cashRegister[fpE1]", Validation.IfStringIsZeroReturnEmptyString(Session.InstallationE1));
            request.AddParameter("cashRegister[machineFp]", Validation.IfStringIsZeroReturnEmptyString(Session.InstallationId));

            request.AddParameter("existingPosSettings[company_id]", Validation.IfStringIsZeroReturnEmptyString(settings.company_id.ToString()));
            request.AddParameter("existingPosSettings[pos_id]", Validation.IfStringIsZeroReturnEmptyString(settings.pos_id.ToString()));
            request.AddParameter("existingPosSettings[register_number]", Validation.IfStringIsZeroReturnEmptyString(settings.register_number.ToString()));
            request.AddParameter("existingPosSettings[warehouse_id]", Validation.IfStringIsZeroReturnEmptyString(settings.warehouse_id.ToString()));
            request.AddParameter("existingPosSettings[zone_id]", Validation.IfStringIsZeroReturnEmptyString(settings.zone_id.ToString()));
            request.AddParameter("existingPosSettings[default_cash_group_id]", Validation.IfStringIsZeroReturnEmptyString(settings.default_cash_group_id.ToString()));
            request.AddParameter("existingPosSettings[default_cash_client_id]", Validation.IfStringIsZeroReturnEmptyString(settings.default_cash_client_id.ToString()));
            request.AddParameter("existingPosSettings[default_client_account_type_id]", Validation.IfStringIsZeroReturnEmptyString(settings.default_client_account_type_id.ToString()));
            // The client limit is formatted with the invariant culture, so 1500.5 is sent as
            // "1500.5" even on a machine whose culture writes "1500,5".
            request.AddParameter("existingPosSettings[default_client_limit]", Validation.IfStringIsZeroReturnEmptyString(settings.default_client_limit.ToString(CultureInfo.InvariantCulture)));
            request.AddParameter("existingPosSettings[footer_message]", Validation.IfStringIsZeroReturnEmptyString(settings.footer_message));
            request.AddParameter("existingPosSettings[address_on_receipt]", Validation.IfStringIsZeroReturnEmptyString(settings.address_on_receipt));
            request.AddParameter("existingPosSettings[phone_number_on_receipt]", Validation.IfStringIsZeroReturnEmptyString(settings.phone_number_on_receipt));
            request.AddParameter("existingPosSettings[sales_number_starting]", Validation.IfStringIsZeroReturnEmptyString(settings.sales_number_starting.ToString()));
            request.AddParameter("existingPosSettings[receipt_logo_left_padding]", Validation.IfStringIsZeroReturnEmptyString(settings.receipt_logo_left_padding.ToString()));
            // The boolean is first turned into "1" or "0", and that string then goes through the
            // same validation helper as the numeric settings.
            request.AddParameter("existingPosSettings[show_barcode_on_receipt]", Validation.IfStringIsZeroReturnEmptyString(settings.show_barcode_on_receipt == true ? "1" : "0"));
            request.AddParameter("existingPosSettings[gasoline_warehouse_id]", Validation.IfStringIsZeroReturnEmptyString(settings.gasoline_warehouse_id.ToString()));

            Dictionary<string, string> response = RequestHelper.ExecutePost<Dictionary<string, string>>(request, "activation", true);
            // A null result becomes an empty dictionary, so callers can test keys without a null
            // check.
            if (response != null)
            {
                return response;
            }
            else { return new Dictionary<string, string>(); }
        }

        /// <summary>
        /// Issues a GET whose only input is the company id appended to the path, e.g. company 7
        /// gives "data_sync/fetch_basic_information/7".
        /// </summary>
        public static Dictionary<string, string> GetBasicInformationDataDictionary(
            long company_id,
            bool showErrorMessage
        )
        {
            var request = new RestRequest();

            Dictionary<string, string> response = RequestHelper.ExecuteGet<Dictionary<string, string>>(request, "data_sync/fetch_basic_information/" + company_id, showErrorMessage);
            if (response != null)
            {
                return response;
            }
            else
            {
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// Fetches the client list for a company; warehouse and register number travel as request
        /// parameters, which RestSharp places in the query string of a GET, and a null result
        /// becomes an empty list.
        /// </summary>
        public static List<Client> GetBasicInformationClients(
            long company_id,
            long warehouse_id,
            long registerNumber,
            bool showErrorMessage
        )
        {
            var request = new RestRequest();
            request.AddParameter("warehouse_id", warehouse_id);
            request.AddParameter("registerNumber", registerNumber);
            List<Client> response = RequestHelper.ExecuteGet<List<Client>>(request, "data_sync/fetch_clients/" + company_id, showErrorMessage);
            if (response != null)
            {
                return response;
            }
            else
            {
                return new List<Client>();
            }
        }

        /// <summary>
        /// Same request shape as the client fetch but against the items endpoint, returning an
        /// empty list when the result is null.
        /// </summary>
        public static List<Item> GetBasicInformationItems(
            long company_id,
            long warehouse_id,
            long registerNumber,
            bool showErrorMessage
        )
        {
            var request = new RestRequest();
            request.AddParameter("warehouse_id", warehouse_id);
            request.AddParameter("registerNumber", registerNumber);
            List<Item> response = RequestHelper.ExecuteGet<List<Item>>(request, "data_sync/fetch_items/" + company_id, showErrorMessage);
            if (response != null)
            {
                return response;
            }
            else
            {
                return new List<Item>();
            }
        }

        /// <summary>
        /// Builds the image-list path from the company id and appends "/all" only in one case.
        /// </summary>
        public static Dictionary<string, string> GetBasicInformationItemsImages(
            long company_id,
            long warehouse_id,
            long registerNumber,
            bool showErrorMessage
        )
        {
            string url = "data_sync/fetch_items_images/" + company_id;
            // The test reads Session.company.id, not the company_id argument. Example: company_id
            // 7, warehouse 0, register 0 and a session company id of 0 give
            // "data_sync/fetch_items_images/7/all"; a warehouse of 3 leaves the path as ".../7".
            if (warehouse_id == 0 && registerNumber == 0 && Session.company.id == 0)
            {
                url += "/all";
            }
            var request = new RestRequest();
            request.AddParameter("warehouse_id", warehouse_id);
            request.AddParameter("registerNumber", registerNumber);

            Dictionary<string, string> response = RequestHelper.ExecuteGet<Dictionary<string, string>>(request, url, showErrorMessage);
            if (response != null)
            {
                return response;
            }
            else
            {
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// The logo request carries no company id or parameters; the path ends with a slash and the
        /// server's reply is returned as is.
        /// </summary>
        public static Dictionary<string, string> GetCompanyLogo(bool showErrorMessage)
        {
            string url = "data_sync/fetch_company_logo_url/";
            var request = new RestRequest();

            Dictionary<string, string> response = RequestHelper.ExecuteGet<Dictionary<string, string>>(request, url, showErrorMessage);
            if (response != null)
            {
                return response;
            }
            else
            {
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// The file name becomes a path segment after the company id, e.g. company 7 and "a.png"
        /// give "data_sync/remove_items_images_file/7/a.png".
        /// </summary>
        public static Dictionary<string, string> RemoveItemsImagesFile(
            long company_id,
            string fileName,
            bool showErrorMessage)
        {
            var request = new RestRequest();
            Dictionary<string, string> response = RequestHelper.ExecuteGet<Dictionary<string, string>>(
                request,
                "data_sync/remove_items_images_file/" + company_id + "/" + fileName,
                showErrorMessage
                );
            if (response != null)
            {
                return response;
            }
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// Collects unsynced local records, ships them as one zip and applies the server's
        /// acknowledgements; salesNumber, default 0, is forwarded only to the sales header, detail
        /// and payment loaders, and the same "5000" argument goes to every loader.
        /// </summary>
        public static string SendUnsyncedDataToServer(
            bool showErrorMessage,
            long salesNumber = 0
            )
        {
            // Collects lines for the caller; it stays empty when the response is null or lacks
            // "processedFiles".
            string message = string.Empty;

            // Maps each data set's key to the path of the text file written for it; the keys later
            // become zipFiles[...] parameter names, and Add throws on a repeated key, so any new
            // data set needs a key not yet used here.
            Dictionary<string, string> filesPaths = new Dictionary<string, string>();

            var request = new RestRequest();
            // Method and timeout are set on the request itself, with the timeout taken from
            // Config.requestsTimeout.
            request.Method = Method.POST;
            request.Timeout = Config.requestsTimeout;

            // Fuel data is included only when the session flag is the string "1"; otherwise the
            // three gasoline keys are absent, so no zipFiles flags are sent for them.
            if (Session.isFuelSalesEnabled == "1")
            {
                //Gasoline Items
                filesPaths.Add("gasoline_items", FilesAndFolders.CreateDataSyncFileFromString(
                    JsonConvert.SerializeObject(GasolineItems.LoadAllToSyncGasolineItems("5000")),
                    "gasoline_items.txt"));

                //Gasoline Pump Nozzles
                filesPaths.Add("pump_nozzle_items", FilesAndFolders.CreateDataSyncFileFromString(
                    JsonConvert.SerializeObject(GasolinePumps.LoadAllToSyncPumpsItems("5000")),
                    "pump_nozzle_items.txt"));

                //Gasoline Pump Nozzles Mixes
                filesPaths.Add("pump_nozzle_mixed_items", FilesAndFolders.CreateDataSyncFileFromString(
                    JsonConvert.SerializeObject(GasolinePumpMixedItems.LoadAllToSyncPumpsMixedItems("5000")),
                    "pump_nozzle_mixed_items.txt"));
            }

            //SCM nonscannableitems
            filesPaths.Add("nonscannableitems", FilesAndFolders.CreateDataSyncFileFromString(
                    JsonConvert.SerializeObject(NonScannableItems.LoadAllToSyncSCM_nonscannableitems("5000")),
                    "nonscannableitems.txt"));

            //Shifts
            filesPaths.Add("shifts", FilesAndFolders.CreateDataSyncFileFromString(
                    JsonConvert.SerializeObject(PosShifts.LoadAllToSyncShifts("5000")),
                    "shifts.txt"));

            //SCM Sales
            filesPaths.Add("smvtheaders", FilesAndFolders.CreateDataSyncFileFromString(
                JsonConvert.SerializeObject(SalesHeaders.LoadAllToSyncSCMHeaders(salesNumber, "5000")),
                "smvtheaders.txt"));

            // Sale details are loaded with the same salesNumber as the headers above.
            filesPaths.Add("smvtdetails", FilesAndFolders.CreateDataSyncFileFromString(
                JsonConvert.SerializeObject(SalesDetails.LoadAllToSyncSCMDetails(salesNumber, "5000")),
                "smvtdetails.txt"));

            // Unlike the other sales loaders, the detail items loader takes no salesNumber.
            filesPaths.Add("smvtdetail_items", FilesAndFolders.CreateDataSyncFileFromString(
                JsonConvert.SerializeObject(SalesDetailNonScannableItems.LoadAllToSyncSCMDetailsItems("5000")),
                "smvtdetail_items.txt"));

            // Payments also follow salesNumber, so headers, details and payments are selected by
            // the same value.
            filesPaths.Add("smvtpayments", FilesAndFolders.CreateDataSyncFileFromString(
                JsonConvert.SerializeObject(SalesPayments.LoadAllToSyncSCMPayments(salesNumber, "5000")),
                "smvtpayments.txt"));

            //SCM Cashout

            filesPaths.Add("cashouts", FilesAndFolders.CreateDataSyncFileFromString(
                JsonConvert.SerializeObject(CashOutHeaders.LoadAllToSyncSCMCashouts("5000")),
                "cashouts.txt"));

            // Cashout details are written after their headers; the order of entries here is the
            // order of the zipFiles parameters built below.
            filesPaths.Add("cashoutdetails", FilesAndFolders.CreateDataSyncFileFromString(
                JsonConvert.SerializeObject(CashOutDetails.LoadAllToSyncSCMCashoutDetails("5000")),
                "cashoutdetails.txt"));


            // The zip name comes from the session company, e.g. company 12 gives "DataSync_12",
            // zipped as "DataSync_12.zip"; the same name is the form field of the uploaded file.
            string zipFileName = "DataSync_" + Session.settings.company_id.ToString();
            // The zip is built from all collected paths before any text file is deleted below; an
            // empty returned path means no zip file and is checked before attaching.
            string zipfilePath = FilesAndFolders.CreateDataSyncZipFile(filesPaths, zipFileName + ".zip", ".txt");

            foreach (var item in filesPaths)
            {
                // Each data set is flagged "1" when its text file path is non-empty and "0"
                // otherwise, e.g. an empty path for "shifts" sends zipFiles[shifts]=0; the text
                // file is removed once its flag is set, since the zip already holds its contents.
                request.AddParameter("zipFiles[" + item.Key + "]", (item.Value == string.Empty ? "0" : "1"));
                FilesAndFolders.DeleteFileIfExists(item.Value);
            }
            // The zip is attached only when one was created; otherwise the post carries just the
            // flags.
            if (zipfilePath != string.Empty)
            {
                request.AddFile(zipFileName, zipfilePath, null);
            }

            Dictionary<string, string> response = RequestHelper
                .ExecutePost<Dictionary<string, string>>(request, "data_sync/save_register_sales/", showErrorMessage);

            if (response != null)
            {
                // The server's processed-file summary is passed back to the caller as one line of
                // the message.
                if (response.ContainsKey("processedFiles"))
                {
                    message = message + ("Processed Files: " + response["processedFiles"]) + Environment.NewLine;
                }

                // The value is a JSON string inside the response dictionary and is parsed into a
                // list of dictionaries before the local headers are marked as synced.
                if (response.ContainsKey("smvtheaders"))
                {
                    var smvtheaders = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(response["smvtheaders"]);
                    SalesHeaders.UpdateBatchToSync(smvtheaders);
                }

                // Cashout headers are marked from the server's list; this method reads no
                // cashout-details key.
                if (response.ContainsKey("cashouts"))
                {
                    var cashouts = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(response["cashouts"]);
                    CashOutHeaders.UpdateBatchToSync(cashouts);
                }

                if (response.ContainsKey("shifts"))
                {
                    // Shift acknowledgements arrive as an array of ids and are parsed by
                    // DeserializeHelper rather than as dictionaries.
                    long[] shifts = DeserializeHelper.LongIntArray(response["shifts"]);
                    PosShifts.UpdateBatchToSync(shifts);
                }

                // Only the four keys checked here, plus processedFiles, are read from the reply.
                if (response.ContainsKey("nonscannableitems"))
                {
                    var nonscannableitems = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(response["nonscannableitems"]);
                    NonScannableItems.UpdateBatchToSync(nonscannableitems);
                }
            }

            // The zip is removed after the post, whether or not a response came back.
            FilesAndFolders.DeleteFileIfExists(zipfilePath);
            return message;
        }

        /// <summary>
        /// Pushes a card payment request and returns the server's reply only when it carries an
        /// "id"; in every other case the result is a dictionary holding "id" = "0".
        /// </summary>
        public static Dictionary<string, string> SendSquarePayment(
            string provider,
            double amount,
            long currency_id,
            long account_id,
            double tips,
            long mvtNumber,
            bool showErrorMessage
        )
        {
            var request = new RestRequest();
            request.Method = Method.POST;
            request.Timeout = Config.requestsTimeout;

            request.AddParameter("provider", provider);
            // Amounts are sent in the invariant culture, with a point as decimal separator.
            request.AddParameter("amount", amount.ToString(CultureInfo.InvariantCulture));
            request.AddParameter("currency_id", currency_id.ToString());
            request.AddParameter("account_id", account_id.ToString());
            // Tips use the same invariant formatting, so 2.25 goes out as "2.25".
            request.AddParameter("tipsAmount", tips.ToString(CultureInfo.InvariantCulture));
            request.AddParameter("mvtNumber", mvtNumber.ToString());

            Dictionary<string, string> response = RequestHelper.ExecutePost<Dictionary<string, string>>(request, "cc_payments/push_payment/", showErrorMessage);
            if (response != null)
            {
                // A reply without an "id" key is handled like a null reply and falls through to
                // the "0" result.
                if (response.ContainsKey("id")) {
                    return response;
                }
            }

            // Callers can treat an id of "0" as "no payment created" without checking for null or
            // a missing key.
            Dictionary<string, string> responseDict = new Dictionary<string, string>();
            responseDict.Add("id", "0");

            return responseDict;
        }


        /// <summary>
        /// Looks up a card payment by id and pUID; a null result becomes {"id": "0"}, but unlike
        /// the push method a non-null reply is returned even when it lacks an "id" key.
        /// </summary>
        public static Dictionary<string, string> GetSquarePayment(
            string id,
            string pUID,
            bool showErrorMessage
        )
        {
            var request = new RestRequest();
            request.AddParameter("id", id);
            request.AddParameter("pUID", pUID);

            Dictionary<string, string> response = RequestHelper.ExecuteGet<Dictionary<string, string>>(request, "cc_payments/fetch_payment/", showErrorMessage);
            if (response != null)
            {
                return response;
            }
            else
            {
                Dictionary<string, string> responseDict = new Dictionary<string, string>();
                responseDict.Add("id", "0");

                return responseDict;
            }
        }


        /// <summary>
        /// Queries a card balance for a card number and currency code with error messages always
        /// requested; a null result becomes a new, default GiftCard.
        /// </summary>
        public static GiftCard GetGiftCardBalance(
            string cardNumber,
            string currencyCode
        )
        {
            var request = new RestRequest();
            request.AddParameter("cardNumber", cardNumber);
            request.AddParameter("currency", currencyCode);

            GiftCard response = RequestHelper.ExecuteGet<GiftCard>(request, "data_sync/fetch_giftcard_balance", true);
            if (response != null)
            {
                return response;
            }
            else
            {

                return new GiftCard();
            }
        }

        /// <summary>
        /// Asks whether a card number has been sold, with error messages suppressed; a null result
        /// becomes an empty dictionary.
        /// </summary>
        public static Dictionary<string, string> IsGiftCardSold(
            string cardNumber
        )
        {
            var request = new RestRequest();
            request.AddParameter("cardNumber", cardNumber);

            Dictionary<string, string> response = RequestHelper.ExecuteGet<Dictionary<string, string>>(request, "data_sync/is_giftcard_sold", false);
            if (response != null)
            {
                return response;
            }
            else
            {

                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// Requests the negative-inventory report for one shift from the reports endpoint with
        /// error messages suppressed.
        /// </summary>
        public static Dictionary<string, string> PosShiftNegativeInventorybyWarehouse(
            string shift
        )
        {
            var request = new RestRequest();
            request.AddParameter("shift", shift);

            Dictionary<string, string> response = RequestHelper.ExecuteGet<Dictionary<string, string>>(request, "reports/pos_shift_negative_inventory_by_warehouse", false);
            if (response != null)
            {
                return response;
            }
            else
            {

                return new Dictionary<string, string>();
            }
        }


        /// <summary>
        /// Posts a gift-card payment with the card amount in invariant format, e.g. 20.5 as "20.5";
        /// the request is always sent with error messages requested.
        /// </summary>
        public static Dictionary<string, string> saveGiftCardPayment(
            bool showErrorMessage,
            string cardNumber,
            long client_id,
            double cardAmount,
            long currency_id
        )
        {
            var request = new RestRequest();

            request.AddParameter("cardNumber", cardNumber);
            request.AddParameter("client_id", client_id);
            request.AddParameter("currency_id", currency_id);
            request.AddParameter("cardAmount", cardAmount.ToString(CultureInfo.InvariantCulture));

            Dictionary<string, string> response = RequestHelper
                .ExecutePost<Dictionary<string, string>>(request, "data_sync/add_giftcard_payment", true);

            if (response != null)
            {
                return response;
            }
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// Flattens the client into client[...] form keys and the loyalty card into
        /// loyaltyCard[...] keys in one post; limit and comm use the invariant culture, and the
        /// isActive string is sent as given.
        /// </summary>
        public static Dictionary<string, string> saveCashClientWithLoyaltyCard(
            Client client,
            string loyaltyCardNumber,
            string loyaltyCardNumberIsActive
        )
        {
            var request = new RestRequest();

            request.AddParameter("client[id]", client.id);
            request.AddParameter("client[client_id]", client.client_id);
            request.AddParameter("client[name]", client.name);
            request.AddParameter("client[add1]", client.add1);
            request.AddParameter("client[phone1]", client.phone1);
            request.AddParameter("client[phone2]", client.phone2);
            request.AddParameter("client[email]", client.email);
            request.AddParameter("client[salesman_id]", client.salesman_id);
            request.AddParameter("client[reference_id]", client.reference_id);
            request.AddParameter("client[limit]", client.limit.ToString(CultureInfo.InvariantCulture));
            request.AddParameter("client[priority]", client.priority);
            request.AddParameter("client[comm]", client.comm.ToString(CultureInfo.InvariantCulture));
            request.AddParameter("client[financialRegistrationNumber]", client.financialRegistrationNumber);

            request.AddParameter("loyaltyCard[cardNbr]", loyaltyCardNumber);
            request.AddParameter("loyaltyCard[isActive]", loyaltyCardNumberIsActive);

            Dictionary<string, string> response = RequestHelper
                .ExecutePost<Dictionary<string, string>>(request, "clients/save_cash_client", true);

            if (response != null)
            {
                return response;
            }
            return new Dictionary<string, string>();
        }

        public static Dictionary<string, string> saveClientDiscount(
            string searchItemKey,
            DiscSellpriceMatrix discount
        )
        {
            var request = new RestRequest();

            // The search key goes out under the name "searchItemCode", not "searchItemKey".
            request.AddParameter("searchItemCode", searchItemKey);


            request.AddParameter("discount[id]", discount.id);
            request.AddParameter("discount[company_id]", discount.company_id);
            // Dates are sent as the integer forms fromDateInt and toDateInt under the keys
            // fromDate and toDate.
            request.AddParameter("discount[fromDate]", discount.fromDateInt);
            request.AddParameter("discount[toDate]", discount.toDateInt);
            request.AddParameter("discount[item_id]", discount.item_id);
            request.AddParameter("discount[itemCode]", discount.itemCode);
            request.AddParameter("discount[client_id]", discount.client_id);
            request.AddParameter("discount[cash_client_id]", discount.cash_client_id);
            // Discount and selling price use the invariant culture, so 7.5 is sent as "7.5".
            request.AddParameter("discount[discount]", discount.discount.ToString(CultureInfo.InvariantCulture));
            request.AddParameter("discount[sellingPrice]", discount.sellingPrice.ToString(CultureInfo.InvariantCulture));

            Dictionary<string, string> response = RequestHelper
                .ExecutePost<Dictionary<string, string>>(request, "clients/save_discount_matrix", true);

            if (response != null)
            {
                return response;
            }
            return new Dictionary<string, string>();
        }


        /// <summary>
        /// Deletion is a POST carrying only the discount id; a null result becomes an empty
        /// dictionary.
        /// </summary>
        public static Dictionary<string, string> deleteClientDiscount(
            long discount_id
        )
        {
            var request = new RestRequest();
            request.AddParameter("id", discount_id);

            Dictionary<string, string> response = RequestHelper
                .ExecutePost<Dictionary<string, string>>(request, "clients/delete_discount_matrix", true);

            if (response != null)
            {
                return response;
            }
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// Posts one item quantity change for a shift and warehouse; the quantity is formatted with
        /// the invariant culture.
        /// </summary>
        public static Dictionary<string, string> saveLocalPosShiftInventory(
            long warehouse_id,
            long item_id,
            double qty,
            string shift
        )
        {
            var request = new RestRequest();
            request.AddParameter("warehouse_id", warehouse_id);
            request.AddParameter("item_id", item_id);
            request.AddParameter("qty", qty.ToString(CultureInfo.InvariantCulture));
            request.AddParameter("shift", shift);

            // The quantity change is posted with error messages always requested.
            Dictionary<string, string> response = RequestHelper
                .ExecutePost<Dictionary<string, string>>(request, "data_sync/pos_shift_inventory", true);

            // A null result becomes an empty dictionary, like the other save methods, so callers
            // can read keys without a null check.
            if (response != null)
            {
                return response;
            }
            return new Dictionary<string, string>();
        }
    }
}
