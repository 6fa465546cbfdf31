/*
 * Gives each table that the sync fills a small class holding its name and forwarding its rows to
 * DBConnect.InsertBatch, so a list of models becomes one multi-row INSERT. ReplaceIntoBatch passes
 * replace = true for tables refreshed in place. Users and UserProfiles can be emptied with
 * TruncateTable before a reload. Items can also change one row's image, and Settings reports its
 * count in a dictionary.
 */
using System.Collections.Generic;
using POSSPRO_Models;

namespace POSSPRO_Library
{
    // One class per local table that the sync fills; the rows' properties are its columns.
    public class Companies
    {
        /// <summary>
        /// Each Table constant is the exact name written between backticks in the generated SQL.
        /// </summary>
        public const string Table = "companies";

        public static void InsertBatch(List<Company> rows)
        {
            // The affected-row count is discarded. An empty or null list writes nothing, and a row
            // whose primary key already exists makes the INSERT fail with an exception.
            DBConnect.InsertBatch(Table, rows);
        }
    }

    public class AccReferences
    {
        public const string Table = "acc_references";

        public static void InsertBatch(List<AccReference> rows)
        {
            DBConnect.InsertBatch(Table, rows);
        }
    }

    public class Clients
    {
        public const string Table = "clients";

        /// <summary>
        /// Plain INSERT; use ReplaceIntoBatch when some clients may already be stored.
        /// </summary>
        public static void InsertBatch(List<Client> rows)
        {
            DBConnect.InsertBatch(Table, rows);
        }

        /// <summary>
        /// Existing clients with the same primary key are overwritten by the new rows, while
        /// clients not in the list stay as they are.
        /// </summary>
        public static void ReplaceIntoBatch(List<Client> rows)
        {
            DBConnect.InsertBatch(Table, rows, true);
        }
    }

    public class Warehouses
    {
        public const string Table = "warehouses";

        public static void InsertBatch(List<Warehouse> rows)
        {
            DBConnect.InsertBatch(Table, rows);
        }
    }

    public class Zones
    {
        public const string Table = "zones";

        public static void InsertBatch(List<Zone> rows)
        {
            DBConnect.InsertBatch(Table, rows);
        }
    }

    public class Brands
    {
        public const string Table = "brands";

        public static void InsertBatch(List<Brand> rows)
        {
            DBConnect.InsertBatch(Table, rows);
        }
    }

    public class Currencies
    {
        public const string Table = "currencies";

        public static void InsertBatch(List<Currency> rows)
        {
            DBConnect.InsertBatch(Table, rows);
        }
    }

    public class ScmCreditCardAccounts
    {
        /// <summary>
        /// The class name and the table name differ; the constant is what the statement uses.
        /// </summary>
        public const string Table = "pos_credit_card_accounts";

        public static void InsertBatch(List<ScmCreditCardAccount> rows)
        {
            DBConnect.InsertBatch(Table, rows);
        }
    }

    public class DiscSellpriceMatrices
    {
        public const string Table = "disc_sellprice_matrices";

        public static void InsertBatch(List<DiscSellpriceMatrix> rows)
        {
            DBConnect.InsertBatch(Table, rows);
        }
    }

    public class Groups
    {
        public const string Table = "groups";

        public static void InsertBatch(List<Group> rows)
        {
            DBConnect.InsertBatch(Table, rows);
        }
    }

    public class PosOtherPaymentOptions
    {
        public const string Table = "pos_other_payment_options";

        public static void InsertBatch(List<PosOtherPaymentOption> rows)
        {
            DBConnect.InsertBatch(Table, rows);
        }
    }

    public class POSPaySettings
    {
        public const string Table = "pos_pay_settings";

        public static void InsertBatch(List<POSPaySetting> rows)
        {
            DBConnect.InsertBatch(Table, rows);
        }
    }

    public class UserPermissions
    {
        public const string Table = "user_permissions";

        public static void InsertBatch(List<UserPermission> rows)
        {
            DBConnect.InsertBatch(Table, rows);
        }
    }

    public class Salesmen
    {
        public const string Table = "salesmen";

        public static void InsertBatch(List<Salesman> rows)
        {
            DBConnect.InsertBatch(Table, rows);
        }
    }

    public class StockParameters
    {
        public const string Table = "stock_parameters";

        public static void InsertBatch(List<StockParameter> rows)
        {
            DBConnect.InsertBatch(Table, rows);
        }
    }

    public class SubGroups
    {
        public const string Table = "sub_groups";

        public static void InsertBatch(List<SubGroup> rows)
        {
            DBConnect.InsertBatch(Table, rows);
        }
    }

    public class CashOutAccounts
    {
        /// <summary>
        /// Stored in scm_cashout_accounts, a name unlike the class name.
        /// </summary>
        public const string Table = "scm_cashout_accounts";

        public static void InsertBatch(List<CashOutAccount> rows)
        {
            DBConnect.InsertBatch(Table, rows);
        }
    }

    public class Items
    {
        public const string Table = "items";

        public static void InsertBatch(List<Item> rows)
        {
            DBConnect.InsertBatch(Table, rows);
        }

        /// <summary>
        /// Rows whose id already exists replace the stored item whole, image column included, with
        /// the values in the list.
        /// </summary>
        public static void ReplaceIntoBatch(List<Item> rows)
        {
            DBConnect.InsertBatch(Table, rows, true);
        }

        public static void UpdateItemImage(long id, string image)
        {
            // Changes the image of one item by id; an unknown id changes nothing and raises no
            // error.
            DBConnect.Execute("UPDATE `items` SET `image` = @image WHERE `id` = @id",
                new Dictionary<string, object> { { "@image", image }, { "@id", id } });
        }
    }

    public class Users
    {
        public const string Table = "users";

        public static void InsertBatch(List<User> rows)
        {
            DBConnect.InsertBatch(Table, rows);
        }

        /// <summary>
        /// Empties the table, so a following InsertBatch reloads it without duplicate-key clashes.
        /// </summary>
        public static void TruncateTable()
        {
            DBConnect.TruncateTable(Table);
        }
    }

    public class UserProfiles
    {
        public const string Table = "user_profiles";

        public static void InsertBatch(List<UserProfile> rows)
        {
            DBConnect.InsertBatch(Table, rows);
        }

        /// <summary>
        /// Empties user_profiles the same way, so a reload starts from no rows.
        /// </summary>
        public static void TruncateTable()
        {
            DBConnect.TruncateTable(Table);
        }
    }

    public class MixAndMatchItems
    {
        public const string Table = "mix_and_match_items";

        public static void InsertBatch(List<MixAndMatchItem> rows)
        {
            DBConnect.InsertBatch(Table, rows);
        }
    }

    public class LoyaltyCardAllocations
    {
        public const string Table = "loyalty_card_allocations";

        public static void InsertBatch(List<LoyaltyCardAllocation> rows)
        {
            DBConnect.InsertBatch(Table, rows);
        }
    }

    public class FattmerchantTerminals
    {
        /// <summary>
        /// The rows' id is text, unlike the numeric ids of the other tables.
        /// </summary>
        public const string Table = "fattmerchant_terminals";

        public static void InsertBatch(List<FattmerchantTerminal> rows)
        {
            DBConnect.InsertBatch(Table, rows);
        }
    }

    public class Settings
    {
        public static Dictionary<string, int> InsertRecord(Setting setting)
        {
            // A plain INSERT of the single Setting, its id included; the count is 1 when it goes
            // in.
            int affected = DBConnect.InsertBatch("pos_settings", new List<Setting> { setting });
            // Callers read the count under the key "number_of_affected_rows".
            return new Dictionary<string, int> { { "number_of_affected_rows", affected } };
        }
    }
}
