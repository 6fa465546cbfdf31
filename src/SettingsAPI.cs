/*
 * Refreshes the local database tables from the server through SetupRequests, one group of tables
 * per method. Each method fetches a dictionary of serialized sections or a typed list. For each
 * section that is present, it truncates the matching table first and then inserts the deserialized
 * batch, so the server data replaces the local rows and does not merge with them. A failed request
 * gives an empty collection, so no table is cleared. Some methods also record the last sync time
 * after they replace data.
 */
using System.Collections.Generic;

using POSSPRO_Library;
using POSSPRO_Models;

namespace ZALTEVIK
{
    public class SettingsAPI
    {
        /// <summary>
        /// Each dictionary value is a serialized string that DeserializeHelper turns into rows. A
        /// section missing from the reply leaves its table untouched. This method never updates the
        /// last sync time.
        /// </summary>
        public static void GetSettingsBasicInformation()
        {
            Dictionary<string, string> settings_basic_info = SetupRequests.GetSettingsBasicInformationDataDictionary();

            if (settings_basic_info.ContainsKey("Companies"))
            {
                // Truncating before the insert means the batch replaces the old rows; if the order
                // were reversed, the new rows would be wiped.
                DBConnect.TruncateTable("companies");
                Companies.InsertBatch(DeserializeHelper.CompaniesData(settings_basic_info["Companies"]));
            }

            if (settings_basic_info.ContainsKey("References"))
            {
                DBConnect.TruncateTable("acc_references");
                AccReferences.InsertBatch(DeserializeHelper.ReferencesData(settings_basic_info["References"]));
            }

            if (settings_basic_info.ContainsKey("CashGroups"))
            {
                // Cash groups are written into the clients table, and this truncate removes every
                // client row, including the 'Cr' rows that GetSettingsCashClients keeps.
                DBConnect.TruncateTable("clients");
                Clients.InsertBatch(DeserializeHelper.CashGroupsData(settings_basic_info["CashGroups"]));
            }

            if (settings_basic_info.ContainsKey("Warehouses"))
            {
                DBConnect.TruncateTable("warehouses");
                Warehouses.InsertBatch(DeserializeHelper.WarehousesData(settings_basic_info["Warehouses"]));   
            }

            if (settings_basic_info.ContainsKey("Zones"))
            {
                DBConnect.TruncateTable("zones");
                Zones.InsertBatch(DeserializeHelper.ZonesData(settings_basic_info["Zones"]));
            }
        }

        public static void GetSettingsCashClients(long cash_group_id)
        {
            List<Client> clients = SetupRequests.GetSettingsCashClientsByCashGroup(cash_group_id);
            // Keeps rows of type 'Cr' and replaces all other clients. A failed request yields an
            // empty list, which leaves the clients as they are.
            if (clients.Count == 0) return;
            DBConnect.ExecuteQuery("Delete from clients where type <> 'Cr'", "");            
            // Inserting after the delete leaves the kept 'Cr' rows alongside the fetched clients.
            // Clients of any other type are replaced.
            Clients.InsertBatch(clients);
        }

        /// <summary>
        /// Uses the same replace-per-section pattern for company data, with company_id going into
        /// the request path.
        /// </summary>
        public static void GetBasicInformation(long company_id)
        {
            Dictionary<string, string> basic_information = SetupRequests.GetBasicInformationDataDictionary(company_id);

            if (basic_information.ContainsKey("Brands"))
            {
                DBConnect.TruncateTable("brands");
                Brands.InsertBatch(DeserializeHelper.BrandsData(basic_information["Brands"]));
            }

            if (basic_information.ContainsKey("Currencies"))
            {
                DBConnect.TruncateTable("currencies");
                Currencies.InsertBatch(DeserializeHelper.CurrenciesData(basic_information["Currencies"]));
            }

            if (basic_information.ContainsKey("CreditCardAccounts"))
            {
                // Here the key, the table and the model names differ: the CreditCardAccounts
                // section fills pos_credit_card_accounts through ScmCreditCardAccounts.
                DBConnect.TruncateTable("pos_credit_card_accounts");
                ScmCreditCardAccounts.InsertBatch(DeserializeHelper.CreditCardAccountsData(basic_information["CreditCardAccounts"]));
            }

            if (basic_information.ContainsKey("DiscountsMatrix"))
            {
                DBConnect.TruncateTable("disc_sellprice_matrices");
                DiscSellpriceMatrices.InsertBatch(DeserializeHelper.DiscountsMatrixData(basic_information["DiscountsMatrix"]));
            }

            if (basic_information.ContainsKey("Groups"))
            {
                DBConnect.TruncateTable("groups");
                Groups.InsertBatch(DeserializeHelper.GroupsData(basic_information["Groups"]));
            }

            if (basic_information.ContainsKey("LocalPOSPaymentOptions"))
            {
                DBConnect.TruncateTable("pos_other_payment_options");
                PosOtherPaymentOptions.InsertBatch(DeserializeHelper.LocalPOSPaymentOptionsData(basic_information["LocalPOSPaymentOptions"]));
            }

            if (basic_information.ContainsKey("LocalPOSPaymentSettings"))
            {
                DBConnect.TruncateTable("pos_pay_settings");
                POSPaySettings.InsertBatch(DeserializeHelper.LocalPOSPaymentSettingsData(basic_information["LocalPOSPaymentSettings"]));
            }

            if (basic_information.ContainsKey("LocalPOSPermissions"))
            {
                DBConnect.TruncateTable("user_permissions");
                UserPermissions.InsertBatch(DeserializeHelper.LocalPOSPermissionsData(basic_information["LocalPOSPermissions"]));
            }

            if (basic_information.ContainsKey("Salesmen"))
            {
                DBConnect.TruncateTable("salesmen");
                Salesmen.InsertBatch(DeserializeHelper.SalesmenData(basic_information["Salesmen"]));
            }

            if (basic_information.ContainsKey("StockParameters"))
            {
                DBConnect.TruncateTable("stock_parameters");
                StockParameters.InsertBatch(DeserializeHelper.StockParametersData(basic_information["StockParameters"]));
            }

            if (basic_information.ContainsKey("SubGroups"))
            {
                DBConnect.TruncateTable("sub_groups");
                SubGroups.InsertBatch(DeserializeHelper.SubGroupsData(basic_information["SubGroups"]));
            }

            // The last sync time is set only inside this branch. A reply without CashoutAccounts
            // leaves it unchanged, even when every other section was replaced.
            if (basic_information.ContainsKey("CashoutAccounts"))
            {
                DBConnect.TruncateTable("scm_cashout_accounts");
                CashOutAccounts.InsertBatch(DeserializeHelper.CashoutAccountsData(basic_information["CashoutAccounts"]));

                // Update last basic information update at
                SystemPreferences.SetLastSyncTime(System.DateTime.Now);
            }
        }

        /// <summary>
        /// Unlike GetSettingsCashClients, this truncates the whole clients table, 'Cr' rows
        /// included, before inserting the fetched list.
        /// </summary>
        public static void GetClients(long company_id)
        {
            List<Client> clients = SetupRequests.GetClients(company_id);
            // A failed request yields an empty list: the clients and the last sync time stay.
            if (clients.Count == 0) return;
            DBConnect.TruncateTable("clients");
            Clients.InsertBatch(clients);

            // Update last clients update at
            SystemPreferences.SetLastSyncTime(System.DateTime.Now);
        }

        /// <summary>
        /// GetBasicInformation, GetClients and GetItems all write System.DateTime.Now through the
        /// same SetLastSyncTime call. The stored time therefore shows whichever of them last
        /// replaced data, not when each table was refreshed.
        /// </summary>
        public static void GetItems(long company_id)
        {
            List<Item> items = SetupRequests.GetItems(company_id);
            // As with clients, an empty result from a failed request keeps the items and the
            // last sync time.
            if (items.Count == 0) return;
            DBConnect.TruncateTable("items");
            Items.InsertBatch(items);

            // Update last items update at
            SystemPreferences.SetLastSyncTime(System.DateTime.Now);
        }
    }
}
