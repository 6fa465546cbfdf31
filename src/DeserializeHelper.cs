/*
 * Converts JSON text into the POS model types with Newtonsoft.Json, with one static method per
 * target shape: a list of models, a single model, a long array or a string dictionary. Each method
 * is a single JsonConvert.DeserializeObject call with no checks of its own, so the library decides
 * the edge cases. A null argument throws ArgumentNullException, malformed JSON or a shape mismatch
 * throws a JSON exception, and the JSON literal null comes back as null. Callers must catch these
 * exceptions themselves.
 */
using Newtonsoft.Json;
using POSSPRO_Models;
using System.Collections.Generic;

namespace ZALTEVIK
{
    class DeserializeHelper
    {
        /// <summary>
        /// Expects a JSON array. A single object such as {"id":1} is a shape mismatch and throws
        /// instead of yielding a one-element list.
        /// </summary>
        public static List<Company> CompaniesData(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<List<Company>>(JSON_txt);
        }

        public static List<AccReference> ReferencesData(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<List<AccReference>>(JSON_txt);
        }

        /// <summary>
        /// The element type is Client, so each array entry is read against the Client model's
        /// properties.
        /// </summary>
        public static List<Client> CashGroupsData(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<List<Client>>(JSON_txt);
        }

        public static List<Warehouse> WarehousesData(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<List<Warehouse>>(JSON_txt);
        }

        public static List<Zone> ZonesData(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<List<Zone>>(JSON_txt);
        }

        public static List<Brand> BrandsData(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<List<Brand>>(JSON_txt);
        }

        public static List<ScmCreditCardAccount> CreditCardAccountsData(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<List<ScmCreditCardAccount>>(JSON_txt);
        }

        public static List<Currency> CurrenciesData(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<List<Currency>>(JSON_txt);
        }

        public static List<Group> GroupsData(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<List<Group>>(JSON_txt);
        }

        /// <summary>
        /// List counterpart of ClientDiscount, which reads one DiscSellpriceMatrix object instead
        /// of an array.
        /// </summary>
        public static List<DiscSellpriceMatrix> DiscountsMatrixData(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<List<DiscSellpriceMatrix>>(JSON_txt);
        }

        public static List<MixAndMatchItem> MixAndMatchData(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<List<MixAndMatchItem>>(JSON_txt);
        }

        /// <summary>
        /// Reads an array, while LoyaltyCard below reads a single allocation object.
        /// </summary>
        public static List<LoyaltyCardAllocation> LoyaltyCardAllocation(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<List<LoyaltyCardAllocation>>(JSON_txt);
        }

        public static List<PosOtherPaymentOption> LocalPOSPaymentOptionsData(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<List<PosOtherPaymentOption>>(JSON_txt);
        }

        public static List<POSPaySetting> LocalPOSPaymentSettingsData(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<List<POSPaySetting>>(JSON_txt);
        }

        public static List<Salesman> SalesmenData(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<List<Salesman>>(JSON_txt);
        }

        public static List<StockParameter> StockParametersData(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<List<StockParameter>>(JSON_txt);
        }

        public static List<SubGroup> SubGroupsData(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<List<SubGroup>>(JSON_txt);
        }

        /// <summary>
        /// Has the same target type as UserProfilesData, so both methods return equal results for
        /// the same text.
        /// </summary>
        public static List<UserProfile> UsersProfilesData(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<List<UserProfile>>(JSON_txt);
        }

        public static List<User> UsersData(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<List<User>>(JSON_txt);
        }

        public static List<UserProfile> UserProfilesData(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<List<UserProfile>>(JSON_txt);
        }

        public static List<UserPermission> LocalPOSPermissionsData(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<List<UserPermission>>(JSON_txt);
        }

        public static List<CashOutAccount> CashoutAccountsData(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<List<CashOutAccount>>(JSON_txt);
        }

        /// <summary>
        /// Reads a bare JSON array of integers: "[3,7,12]" gives a long[] of length 3 holding 3, 7
        /// and 12.
        /// </summary>
        public static long[] LongIntArray(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<long[]>(JSON_txt);
        }

        /// <summary>
        /// Reads a flat JSON object: {"a":"1","b":"2"} yields keys a and b mapped to "1" and "2".
        /// </summary>
        public static Dictionary<string, string> StringsDictionary(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(JSON_txt);
        }

        public static GiftCard CardData(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<GiftCard>(JSON_txt);
        }

        public static GiftCardPayment CardPayment(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<GiftCardPayment>(JSON_txt);
        }


        /// <summary>
        /// Single-object reader, so an array input throws instead of returning its first element.
        /// </summary>
        public static Client Client(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<Client>(JSON_txt);
        }

        /// <summary>
        /// Reads one Setting object, so a JSON array here throws.
        /// </summary>
        public static Setting Settings(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<Setting>(JSON_txt);
        }

        public static DiscSellpriceMatrix ClientDiscount(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<DiscSellpriceMatrix>(JSON_txt);
        }

        public static LoyaltyCardAllocation LoyaltyCard(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<LoyaltyCardAllocation>(JSON_txt);
        }

        /// <summary>
        /// Reads an array of FattmerchantTerminal records, the type that FattmerchantAPI stores in
        /// the fattmerchant_terminals table.
        /// </summary>
        public static List<FattmerchantTerminal> TerminalsData(string JSON_txt)
        {
            return JsonConvert.DeserializeObject<List<FattmerchantTerminal>>(JSON_txt);
        }
    }
}
