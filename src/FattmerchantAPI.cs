/*
 * Wraps the Fattmerchant request layer for the POS: it refreshes the locally stored terminal list
 * and turns charge, lookup and search responses into small string dictionaries with fixed keys.
 * The charge and lookup paths always add id, success and message, filling in fallbacks when the
 * response lacks them. The search path adds keys only when matches exist, and can also add
 * authcode, pnref and a skip flag.
 */
using POSSPRO_Library;
using POSSPRO_Models;
using System;
using System.Collections.Generic;

namespace ZALTEVIK
{
    public class FattmerchantAPI
    {
        public static void GetTerminals()
        {
            // The fetch runs before the truncate, so an exception from the fetch leaves the stored
            // rows intact. An empty result still empties the table.
            List<FattmerchantTerminal> terminals = FattmerchantRequests.GetTerminalsDataDictionary(true);
            DBConnect.TruncateTable("fattmerchant_terminals");
            FattmerchantTerminals.InsertBatch(terminals);
        }

        public static Dictionary<string, string> TerminalChargeQueue(double total, double tax, string invoiceId, bool PrintFattmerchantReceipt)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            Dictionary<string, string> responseData = FattmerchantRequests.TerminalChargeQueue(total, tax, invoiceId, true, PrintFattmerchantReceipt);
            data.Add("id", responseData.ContainsKey("id") ? responseData["id"] : String.Empty);
            data.Add("success", responseData.ContainsKey("success") ? responseData["success"] : String.Empty);
            // Validation text is appended on its own line: message "Declined" with validation
            // "amount" becomes "Declined", a newline, then "Validation Error: amount".
            data.Add("message", (responseData.ContainsKey("message") ? responseData["message"] : String.Empty) + (responseData.ContainsKey("validation") ? Environment.NewLine + "Validation Error: " + responseData["validation"] : String.Empty));
            return data;
        }

        public static Dictionary<string, string> GetTransactionById(string id)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            Dictionary<string, string> responseData = FattmerchantRequests.GetTransactionById(id, true);
            // The fallbacks differ from TerminalChargeQueue: a missing id keeps the requested id,
            // and a missing success reads as "false".
            data.Add("id", responseData.ContainsKey("id") ? responseData["id"] : id);
            data.Add("success", responseData.ContainsKey("success") ? responseData["success"] : "false");
            data.Add("message", responseData.ContainsKey("message") ? responseData["message"] : "wait, response has no message");
            return data;
        }

        public static Dictionary<string, string> SearchLastTransaction(double total)
        {
            // Only transactions from the last ten minutes of local time are searched.
            DateTime sinceDateTime = DateTime.Now.AddMinutes(-10);
            Dictionary<string, string> data = new Dictionary<string, string>();
            FM_Transactions responseDataObj = FattmerchantRequests.SearchLastTransaction(total, sinceDateTime, true);
            if(responseDataObj.total > 0)
            {
                foreach(FM_Transaction FmTran in responseDataObj.data)
                {
                    // Convert.ToBoolean accepts "true" or "false" in any letter case and treats
                    // null as false. Any other text throws FormatException.
                    if(Convert.ToBoolean(FmTran.success) == true)
                    {
                        data.Add("id", FmTran.id);
                        data.Add("success", FmTran.success);
                        data.Add("message", FmTran.message);
                        if (FmTran.response != null && !String.IsNullOrEmpty(FmTran.response.AuthCode)) { data.Add("authcode", FmTran.response.AuthCode); data.Add("pnref", FmTran.response.PNRef); }
                    }
                    else
                    {
                        data.Add("id", FmTran.id);
                        data.Add("success", FmTran.success);
                        data.Add("message", FmTran.message);
                    }
                    // Only the first returned transaction is used. Its keys are added once, so no
                    // duplicate-key exception can occur.
                    break;
                }
                // Added whenever the search reports any matches, even if data held none. With zero
                // matches the dictionary is returned empty.
                data.Add("skipFattmerchantPaymentStatusFetch", "1");
            }
            return data;
        }
    }
}
