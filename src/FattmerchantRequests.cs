/*
 * Wraps calls to the card-terminal payment API as static methods. Each one builds a RestSharp
 * request with its own parameters and passes it, with a relative endpoint, to
 * RequestHelper.ExecuteFattmerchantGet or ExecuteFattmerchantPost. Those add the base URL, API key
 * header and stored cookies. Each wrapper then swaps a null result for an empty object, so callers
 * can read the result without a null check.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using POSSPRO_Library;
using POSSPRO_Models;

namespace ZALTEVIK
{
    public class FattmerchantRequests
    {

        public static List<FattmerchantTerminal> GetTerminalsDataDictionary(bool showErrorMessage)
        {
            RestSharp.RestRequest request = new RestSharp.RestRequest();

            // A null result means nothing was deserialized, for example after a failed call. In
            // that case the caller gets an empty list, never null.
            List<FattmerchantTerminal> terminalsData = RequestHelper.ExecuteFattmerchantGet<List<FattmerchantTerminal>>(request, "terminal/register", showErrorMessage);
            
            if (terminalsData != null)
            {
                return terminalsData;
            }
            else
            {
                return new List<FattmerchantTerminal>();
            }

        }

        public static Dictionary<string,string> TerminalChargeQueue(double total, double tax, string invoiceId, bool showErrorMessage, bool PrintFattmerchantReceipt)
        {
            RestSharp.RestRequest request = new RestSharp.RestRequest();
            request.Method = RestSharp.Method.POST;

            // Invariant culture keeps the decimal separator a dot whatever the machine locale, so
            // 12.5 is sent as "12.5" and not "12,5".
            request.AddParameter("total", total.ToString(CultureInfo.InvariantCulture));
            request.AddParameter("meta[tax]", tax.ToString(CultureInfo.InvariantCulture));
            // The subtotal is derived here, not passed in. Rounding to two places removes double
            // error: total 10.7 and tax 0.7 give 10 and not a value like 9.9999999.
            request.AddParameter("meta[subtotal]", Math.Round((total - tax), 2).ToString(CultureInfo.InvariantCulture));
            // A dash and a time-of-day suffix built from the HHmmss pattern are appended. Two
            // charges for the same invoice made in different seconds therefore carry different
            // values.
            request.AddParameter("meta[invoiceId]", (invoiceId + "-"+ ToDBDateTime.FormatTimeAsString(DateTime.Now, "HHmmss")));
            if (PrintFattmerchantReceipt)
            {
                request.AddParameter("printReceipt", "Merchant");
            }
            else
            {
                request.AddParameter("printReceipt", "No");
            }
            request.AddParameter("promptCardType", "True");
            // The terminal is taken from session state, so Session.FattmerchantTerminalId must
            // hold a register id before a charge is queued.
            request.AddParameter("register", Session.FattmerchantTerminalId);

            Dictionary<string, string> chargeData = RequestHelper.ExecuteFattmerchantPost<Dictionary<string, string>>(request, "terminal/charge/queue", showErrorMessage);

            if (chargeData != null)
            {
                return chargeData;
            }
            else
            {
                return new Dictionary<string, string>();
            }

        }

        public static Dictionary<string, string> GetTransactionById(string id, bool showErrorMessage)
        {
            RestSharp.RestRequest request = new RestSharp.RestRequest();

            // The id is appended to the path as is, so id "abc" requests transaction/abc.
            Dictionary<string, string> transactionData = RequestHelper.ExecuteFattmerchantGet<Dictionary<string,string>>(request, "transaction/" + id, showErrorMessage);

            if (transactionData != null)
            {
                return transactionData;
            }
            else
            {
                return new Dictionary<string, string>();
            }
        }

       
        public static FM_Transactions SearchLastTransaction(double total,DateTime startDate, bool showErrorMessage)
        {
            RestSharp.RestRequest request = new RestSharp.RestRequest();

            // The query asks for charges matching this total and startDate, sorted by created_at
            // descending. The first entry returned is the newest match.
            request.AddParameter("sort", "created_at");
            request.AddParameter("order", "DESC");
            request.AddParameter("type", "charge");
            request.AddParameter("total", total.ToString(CultureInfo.InvariantCulture));
            request.AddParameter("startDate", ToDBDateTime.FormatDateTimeAsString(startDate, false));


            FM_Transactions transactions = RequestHelper.ExecuteFattmerchantGet<FM_Transactions>(request, "transaction", showErrorMessage);
            
            if (transactions != null)
            {
                return transactions;
            }
            else
            {
                return new FM_Transactions();
            }
        }

    }
}
