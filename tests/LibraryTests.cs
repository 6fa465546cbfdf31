/*
 * Tests code that runs without the server: CryptMd5 against reference hashes, the local sync
 * queries and how echoed ids mark rows as synced, and the data-sync zip builder. This class
 * doesn't start Erp, so each database test calls TestDatabase.Reset itself.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using POSSPRO_Library;
using TELBEVIO_ENCRYPT;
using Xunit;

namespace ZALTEVIK.Tests
{
    public class LibraryTests
    {
        [Theory]
        // Reference values: openssl passwd -1 -salt SALT PASSWORD
        [InlineData("password", "saltsalt", "$1$saltsalt$qjXMvbEw8oaL.CzflDtaK/")]
        [InlineData("", "ab", "$1$ab$rn6aQS/o7141mj179E/zA.")]
        [InlineData("a much longer password than sixteen bytes", "A1b2C3d4", "$1$A1b2C3d4$vAswCuQNNfUocjITmnjZ//")]
        [InlineData("abc", "INSTALL-0001", "$1$INSTALL-$gqD8PmoI5UDStA6kD9EHS1")]
        public void CryptMd5MatchesOpenssl(string password, string salt, string expected)
        {
            // The trailing "\0" ends each input where CryptMd5 stops reading, at the first NUL.
            ArrayPointer<byte> pw = new ArrayPointer<byte>(Encoding.UTF8.GetBytes(password + "\0"));
            ArrayPointer<byte> sl = new ArrayPointer<byte>(Encoding.UTF8.GetBytes(salt + "\0"));
            Assert.Equal(expected, CryptImpl.CryptMd5(pw, sl));
        }

        [Fact]
        public void UnsyncedSalesFollowTheSalesNumberAndOnlyEchoedIdsBecomeSynced()
        {
            TestDatabase.Reset();
            DBConnect.Execute("INSERT INTO smvtheaders (id, salesNumber, total) VALUES (1, 101, 10), (2, 102, 20), (3, 103, 30)", null);
            DBConnect.Execute("INSERT INTO smvtdetails (salesNumber, item_id, qty) VALUES (101, 1, 1), (102, 2, 2), (102, 3, 1)", null);
            DBConnect.Execute("INSERT INTO smvtpayments (salesNumber, amount) VALUES (101, 10), (102, 20)", null);

            // The first argument is a sales number: 0 lists all three headers, while 102 lists
            // only that sale. The string caps the row count, as "2" returning 2 of the 3 rows
            // shows.
            Assert.Equal(3, SalesHeaders.LoadAllToSyncSCMHeaders(0, "5000").Count);
            Assert.Equal(102L, SalesHeaders.LoadAllToSyncSCMHeaders(102, "5000").Single()["salesNumber"]);
            // Details and payments follow the sales number as well: sale 102 has two detail rows
            // and sale 101 has one payment.
            Assert.Equal(2, SalesDetails.LoadAllToSyncSCMDetails(102, "5000").Count);
            Assert.Single(SalesPayments.LoadAllToSyncSCMPayments(101, "5000"));
            Assert.Equal(2, SalesHeaders.LoadAllToSyncSCMHeaders(0, "2").Count);

            // Only the ids in the echoed list are marked synced, so header 2 is the only one
            // affected.
            SalesHeaders.UpdateBatchToSync(new List<Dictionary<string, string>> { new Dictionary<string, string> { { "id", "2" } } });

            Assert.Equal(new long[] { 1, 3 }, SalesHeaders.LoadAllToSyncSCMHeaders(0, "5000").Select(r => (long)r["id"]));
            // Only sale 101's single detail row is left, so marking header 2 also drops the
            // details of its sale, and asking for 102 now lists nothing.
            Assert.Single(SalesDetails.LoadAllToSyncSCMDetails(0, "5000"));
            Assert.Empty(SalesHeaders.LoadAllToSyncSCMHeaders(102, "5000"));
        }

        [Fact]
        public void ShiftsCashoutsAndNonScannableItemsAreMarkedByEchoedIds()
        {
            TestDatabase.Reset();
            DBConnect.Execute("INSERT INTO pos_shifts (id, shift) VALUES (1, 'S1'), (2, 'S2')", null);
            DBConnect.Execute("INSERT INTO cashouts (id, amount) VALUES (1, 5), (2, 6)", null);
            DBConnect.Execute("INSERT INTO cashoutdetails (cashout_id, amount) VALUES (1, 5), (2, 6)", null);
            DBConnect.Execute("INSERT INTO scm_nonscannableitems (id, name) VALUES (1, 'Bread'), (2, 'Milk')", null);

            // PosShifts takes plain ids while the other two take echoed row dictionaries. The
            // empty list marks nothing, so both items stay unsynced.
            PosShifts.UpdateBatchToSync(new long[] { 2 });
            CashOutHeaders.UpdateBatchToSync(new List<Dictionary<string, string>> { new Dictionary<string, string> { { "id", "1" } } });
            NonScannableItems.UpdateBatchToSync(new List<Dictionary<string, string>>());

            Assert.Equal("S1", PosShifts.LoadAllToSyncShifts("5000").Single()["shift"]);
            Assert.Equal(2L, CashOutHeaders.LoadAllToSyncSCMCashouts("5000").Single()["id"]);
            // Cashout details follow their header, so marking cashout 1 leaves only the detail of
            // cashout 2.
            Assert.Equal(2L, CashOutDetails.LoadAllToSyncSCMCashoutDetails("5000").Single()["cashout_id"]);
            Assert.Equal(2, NonScannableItems.LoadAllToSyncSCM_nonscannableitems("5000").Count);
        }

        [Fact]
        public void DataSyncZipHoldsOnlyTheNonEmptyParts()
        {
            string shifts = FilesAndFolders.CreateDataSyncFileFromString("[{\"id\":1}]", "shifts.txt");
            // An empty JSON array writes no file and returns an empty path.
            string cashouts = FilesAndFolders.CreateDataSyncFileFromString("[]", "cashouts.txt");
            Assert.Equal(string.Empty, cashouts);

            Dictionary<string, string> paths = new Dictionary<string, string> { { "shifts", shifts }, { "cashouts", cashouts } };
            // The empty cashouts path is left out, so the archive holds only the shifts entry with
            // its text unchanged.
            string zip = FilesAndFolders.CreateDataSyncZipFile(paths, "DataSync_test.zip", ".txt");
            using (ZipArchive archive = ZipFile.OpenRead(zip))
            {
                Assert.Equal(new[] { "shifts.txt" }, archive.Entries.Select(e => e.FullName));
                Assert.Equal("[{\"id\":1}]", new StreamReader(archive.Entries[0].Open()).ReadToEnd());
            }
            FilesAndFolders.DeleteFileIfExists(zip);
            FilesAndFolders.DeleteFileIfExists(shifts);

            // When no part is non-empty, no zip is made and the returned path is empty.
            Assert.Equal(string.Empty, FilesAndFolders.CreateDataSyncZipFile(
                new Dictionary<string, string> { { "cashouts", cashouts } }, "DataSync_empty.zip", ".txt"));
        }
    }
}
