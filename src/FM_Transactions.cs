/*
 * Plain data shapes for a paged list of transactions: FM_Transactions carries the from, to and
 * total counts plus a list of FM_Transaction entries, and each entry may hold an
 * FM_TransactionResponse.
 */
using System.Collections.Generic;

namespace ZALTEVIK
{
    public class FM_TransactionResponse
    {
        public string AuthCode { get; set; }
        public string PNRef { get; set; }
        public string Message { get; set; }

        public FM_TransactionResponse()
        {
            AuthCode = "";
            PNRef = "";
            Message = "";
        }
    }

    public class FM_Transaction
    {
        public string id { get; set; }
        public string success { get; set; }
        public string message { get; set; }
        /// <summary>
        /// The constructor does not set this, so it stays null unless it is assigned.
        /// </summary>
        public FM_TransactionResponse response { get; set; }

        public FM_Transaction()
        {
            id = "";
            success = "";
            message = "";
        }
    }

    public class FM_Transactions
    {
        public long from { get; set; }
        public long to { get; set; }
        public long total { get; set; }
        public List<FM_Transaction> data { get; set; }

        public FM_Transactions()
        {
            from = 0;
            to = 0;
            total = 0;
            // Starts as an empty list rather than null, so callers can loop over it or add to it
            // without a check.
            data = new List<FM_Transaction>();
        }
    }
}
