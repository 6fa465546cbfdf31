/*
 * Selects rows still flagged synced = 0 for upload and flags them synced = 1 once sent, with one
 * small class per table forwarding to UnsyncedRows. Every load is ordered by id and capped by a
 * row limit given as text, so repeated load-and-mark rounds work through the backlog. Child rows
 * are chosen by their parent's flag rather than their own, so marking the parent is what removes
 * them from later loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace POSSPRO_Library
{
    /// <summary>
    /// Rows that the register recorded and has not yet sent to the ERP (synced = 0). Sales details,
    /// detail items and payments go with their unsynced header; cash-out details with their
    /// unsynced cash-out. A salesNumber of 0 means all sales. The limit is the row limit.
    /// </summary>
    public class UnsyncedRows
    {
        public static List<Dictionary<string, object>> Load(string sql, long salesNumber, string limit)
        {
            // The limit string goes through Convert.ToInt32: "50" caps at 50 rows, null gives 0
            // and so no rows, and non-numeric text throws a FormatException. @salesNumber is
            // always supplied, whether the SQL uses it or not.
            return DBConnect.Query(sql + " LIMIT @limit",
                new Dictionary<string, object> { { "@salesNumber", salesNumber }, { "@limit", Convert.ToInt32(limit) } });
        }

        public static List<Dictionary<string, object>> Load(string table, string limit)
        {
            return Load("SELECT * FROM `" + table + "` WHERE `synced` = 0 ORDER BY `id`", 0, limit);
        }

        public static List<Dictionary<string, object>> LoadWithSalesHeader(string table, long salesNumber, string limit)
        {
            // The limit counts detail rows, not headers. With salesNumber 1001, only details of
            // header 1001 come back, and only while that header is unsynced; with 0, details of
            // every unsynced header come back.
            return Load("SELECT d.* FROM `" + table + "` d JOIN `smvtheaders` h ON h.`salesNumber` = d.`salesNumber`"
                + " WHERE h.`synced` = 0 AND (@salesNumber = 0 OR h.`salesNumber` = @salesNumber) ORDER BY d.`id`", salesNumber, limit);
        }

        /// <summary>
        /// Marks as synced the rows of these ids.
        /// </summary>
        public static int MarkSynced(string table, IEnumerable<long> ids)
        {
            // Materialised once so the count check and the indexing see the same ids.
            List<long> idList = ids.ToList();
            if (idList.Count == 0)
            {
                return 0;
            }
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            for (int i = 0; i < idList.Count; i++)
            {
                // Each id gets its own parameter: ids 5 and 9 give "IN (@id0, @id1)"; the order of
                // the keys does not matter for IN.
                parameters["@id" + i] = idList[i];
            }
            return DBConnect.Execute("UPDATE `" + table + "` SET `synced` = 1 WHERE `id` IN (" + string.Join(", ", parameters.Keys) + ")", parameters);
        }

        /// <summary>
        /// Marks as synced the rows whose "id" the server echoed back.
        /// </summary>
        public static int MarkSynced(string table, List<Dictionary<string, string>> echoedRows)
        {
            // Echoed rows without an "id" are skipped, and a non-numeric id throws; an empty reply
            // marks nothing and returns 0.
            return MarkSynced(table, echoedRows.Where(row => row.ContainsKey("id")).Select(row => Convert.ToInt64(row["id"])));
        }
    }

    public class GasolineItems
    {
        public static List<Dictionary<string, object>> LoadAllToSyncGasolineItems(string limit)
        {
            return UnsyncedRows.Load("gasoline_items", limit);
        }
    }

    public class GasolinePumps
    {
        public static List<Dictionary<string, object>> LoadAllToSyncPumpsItems(string limit)
        {
            return UnsyncedRows.Load("pump_nozzle_items", limit);
        }
    }

    public class GasolinePumpMixedItems
    {
        public static List<Dictionary<string, object>> LoadAllToSyncPumpsMixedItems(string limit)
        {
            return UnsyncedRows.Load("pump_nozzle_mixed_items", limit);
        }
    }

    public class NonScannableItems
    {
        public static List<Dictionary<string, object>> LoadAllToSyncSCM_nonscannableitems(string limit)
        {
            return UnsyncedRows.Load("scm_nonscannableitems", limit);
        }

        public static int UpdateBatchToSync(List<Dictionary<string, string>> rows)
        {
            return UnsyncedRows.MarkSynced("scm_nonscannableitems", rows);
        }
    }

    public class PosShifts
    {
        public static List<Dictionary<string, object>> LoadAllToSyncShifts(string limit)
        {
            return UnsyncedRows.Load("pos_shifts", limit);
        }

        public static int UpdateBatchToSync(long[] ids)
        {
            // Takes the ids directly instead of echoed rows.
            return UnsyncedRows.MarkSynced("pos_shifts", ids);
        }
    }

    public class SalesHeaders
    {
        public static List<Dictionary<string, object>> LoadAllToSyncSCMHeaders(long salesNumber, string limit)
        {
            // A salesNumber of 0 loads all unsynced headers; any other value loads just that sale,
            // if it is still unsynced.
            return UnsyncedRows.Load("SELECT * FROM `smvtheaders` WHERE `synced` = 0 AND (@salesNumber = 0 OR `salesNumber` = @salesNumber) ORDER BY `id`", salesNumber, limit);
        }

        public static int UpdateBatchToSync(List<Dictionary<string, string>> rows)
        {
            // Marking headers synced also drops their details, detail items and payments from
            // later loads, since those are selected through the header's flag.
            return UnsyncedRows.MarkSynced("smvtheaders", rows);
        }
    }

    public class SalesDetails
    {
        public static List<Dictionary<string, object>> LoadAllToSyncSCMDetails(long salesNumber, string limit)
        {
            return UnsyncedRows.LoadWithSalesHeader("smvtdetails", salesNumber, limit);
        }
    }

    public class SalesDetailNonScannableItems
    {
        public static List<Dictionary<string, object>> LoadAllToSyncSCMDetailsItems(string limit)
        {
            // Always 0, so detail items of every unsynced sale are loaded.
            return UnsyncedRows.LoadWithSalesHeader("smvtdetail_items", 0, limit);
        }
    }

    public class SalesPayments
    {
        public static List<Dictionary<string, object>> LoadAllToSyncSCMPayments(long salesNumber, string limit)
        {
            return UnsyncedRows.LoadWithSalesHeader("smvtpayments", salesNumber, limit);
        }
    }

    public class CashOutHeaders
    {
        public static List<Dictionary<string, object>> LoadAllToSyncSCMCashouts(string limit)
        {
            return UnsyncedRows.Load("cashouts", limit);
        }

        public static int UpdateBatchToSync(List<Dictionary<string, string>> rows)
        {
            return UnsyncedRows.MarkSynced("cashouts", rows);
        }
    }

    public class CashOutDetails
    {
        public static List<Dictionary<string, object>> LoadAllToSyncSCMCashoutDetails(string limit)
        {
            // Details follow their cash-out's flag, so CashOutHeaders.UpdateBatchToSync is what
            // stops them loading again.
            return UnsyncedRows.Load("SELECT d.* FROM `cashoutdetails` d JOIN `cashouts` c ON c.`id` = d.`cashout_id` WHERE c.`synced` = 0 ORDER BY d.`id`", 0, limit);
        }
    }
}
