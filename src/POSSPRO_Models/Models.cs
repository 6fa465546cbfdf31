/*
 * Data classes with public auto-properties only, shared by JSON replies and local tables.
 * DBConnect.InsertBatch writes every public property as a column, so adding a property adds a
 * column to every insert of that type, and the table must have that column. Numeric properties
 * cannot hold null and go in as 0 when unset, while unset string properties go in as NULL.
 */
namespace POSSPRO_Models
{
    // Plain data rows: property names are the JSON keys of the ERP replies and the column names of
    // the local tables (see POSSPRO_Library/schema.sql).
    public class Company
    {
        /// <summary>
        /// Program builds Session.company from the settings' company_id alone, leaving name null.
        /// </summary>
        public long id { get; set; }
        public string name { get; set; }
    }

    public class AccReference
    {
        public long id { get; set; }
        public string name { get; set; }
    }

    public class Warehouse
    {
        public long id { get; set; }
        public string name { get; set; }
    }

    public class Zone
    {
        public long id { get; set; }
        public string name { get; set; }
    }

    public class Brand
    {
        public long id { get; set; }
        public string name { get; set; }
    }

    public class ScmCreditCardAccount
    {
        public long id { get; set; }
        public string name { get; set; }
    }

    public class Currency
    {
        public long id { get; set; }
        public string name { get; set; }
    }

    public class Group
    {
        public long id { get; set; }
        public string name { get; set; }
    }

    public class MixAndMatchItem
    {
        public long id { get; set; }
        public string name { get; set; }
    }

    public class PosOtherPaymentOption
    {
        public long id { get; set; }
        public string name { get; set; }
    }

    public class POSPaySetting
    {
        public long id { get; set; }
        public string name { get; set; }
    }

    public class Salesman
    {
        public long id { get; set; }
        public string name { get; set; }
    }

    public class StockParameter
    {
        public long id { get; set; }
        public string name { get; set; }
    }

    public class SubGroup
    {
        public long id { get; set; }
        public string name { get; set; }
    }

    public class User
    {
        public long id { get; set; }
        public string name { get; set; }
    }

    public class CashOutAccount
    {
        public long id { get; set; }
        public string name { get; set; }
    }

    public class Client
    {
        public long id { get; set; }
        /// <summary>
        /// A separate column from id; inserts write both.
        /// </summary>
        public long client_id { get; set; }
        public string name { get; set; }
        public string add1 { get; set; }
        public string phone1 { get; set; }
        public string phone2 { get; set; }
        public string email { get; set; }
        public long salesman_id { get; set; }
        public long reference_id { get; set; }
        /// <summary>
        /// LIMIT is a SQL keyword; the column still works because DBConnect puts backticks around
        /// every column name.
        /// </summary>
        public double limit { get; set; }
        public int priority { get; set; }
        public double comm { get; set; }
        public string financialRegistrationNumber { get; set; }
        public string type { get; set; }
    }

    public class Item
    {
        public long id { get; set; }
        public string name { get; set; }
        public string image { get; set; }
    }

    public class DiscSellpriceMatrix
    {
        public long id { get; set; }
        public long company_id { get; set; }
        /// <summary>
        /// These dates are whole numbers, not DateTime values, and are stored as given.
        /// </summary>
        public long fromDateInt { get; set; }
        public long toDateInt { get; set; }
        public long item_id { get; set; }
        public string itemCode { get; set; }
        public long client_id { get; set; }
        public long cash_client_id { get; set; }
        public double discount { get; set; }
        public double sellingPrice { get; set; }
    }

    public class LoyaltyCardAllocation
    {
        public long id { get; set; }
        /// <summary>
        /// Card numbers are text, so leading zeros are kept.
        /// </summary>
        public string cardNbr { get; set; }
        public long client_id { get; set; }
        /// <summary>
        /// An int rather than a bool, so it is written as a number.
        /// </summary>
        public int isActive { get; set; }
    }

    public class UserProfile
    {
        public long id { get; set; }
        /// <summary>
        /// Links a profile to its user by id.
        /// </summary>
        public long user_id { get; set; }
        public string name { get; set; }
    }

    public class UserPermission
    {
        public long id { get; set; }
        public long user_id { get; set; }
        public string name { get; set; }
    }

    public class GiftCard
    {
        public long id { get; set; }
        public string cardNumber { get; set; }
        public double balance { get; set; }
        public string currency { get; set; }
        public long client_id { get; set; }
    }

    public class GiftCardPayment
    {
        public long id { get; set; }
        public string cardNumber { get; set; }
        public long client_id { get; set; }
        public double amount { get; set; }
        public long currency_id { get; set; }
        public double balance { get; set; }
    }

    public class FattmerchantTerminal
    {
        /// <summary>
        /// A text id, unlike every other model here; Program casts the column to string when
        /// choosing a terminal.
        /// </summary>
        public string id { get; set; }
        public string name { get; set; }
    }

    public class SystemPreference
    {
        /// <summary>
        /// Read back with Convert.ToInt64, so any integer column type fits.
        /// </summary>
        public long id { get; set; }
        public string description { get; set; }
        /// <summary>
        /// Holds text such as the time string written by SetLastSyncTime.
        /// </summary>
        public string preferenceValue { get; set; }
    }

    /// <summary>
    /// Program fills this from the first pos_settings row through a JSON round trip. A NULL in a
    /// numeric column becomes a JSON null, which Newtonsoft.Json cannot put into a long, int or
    /// double, so that read throws.
    /// </summary>
    public class Setting
    {
        public long id { get; set; }
        /// <summary>
        /// Copied into Session.company as the company's id.
        /// </summary>
        public long company_id { get; set; }
        public long pos_id { get; set; }
        public long register_number { get; set; }
        public long warehouse_id { get; set; }
        public long zone_id { get; set; }
        public long default_cash_group_id { get; set; }
        public long default_cash_client_id { get; set; }
        public long default_client_account_type_id { get; set; }
        public double default_client_limit { get; set; }
        public string footer_message { get; set; }
        public string address_on_receipt { get; set; }
        public string phone_number_on_receipt { get; set; }
        public long sales_number_starting { get; set; }
        public int receipt_logo_left_padding { get; set; }
        /// <summary>
        /// The only bool here; other flags, such as isActive, are ints.
        /// </summary>
        public bool show_barcode_on_receipt { get; set; }
        public long gasoline_warehouse_id { get; set; }
    }
}
