/*
 * Tests the register's sync with the server that Erp.Url points to. Each test calls
 * RequestController, UsersAPI or SettingsAPI and then checks three things: the flash variables
 * left in Session, row counts read back through DBConnect, and the files in the image, logo and
 * data-sync folders. Most tests repeat a call to show what a second run does, for example
 * reporting "No New Data". Some change Session state before a call: the company, the API URL, the
 * demo flag or going offline.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using POSSPRO_Library;
using POSSPRO_Models;
using Xunit;

namespace ZALTEVIK.Tests
{
    /// <summary>
    /// xUnit creates a new instance for every test and disposes it afterwards, so each test runs
    /// between its own Erp.Start and Erp.Stop calls.
    /// </summary>
    public class SyncTests : IDisposable
    {
        public SyncTests()
        {
            Erp.Start();
        }

        public void Dispose()
        {
            Erp.Stop();
        }

        /// <summary>
        /// Used only with COUNT(*) queries, which return exactly one row with one column;
        /// Convert.ToInt64 makes the value comparable with long literals such as 2L.
        /// </summary>
        private static long Count(string sql)
        {
            return Convert.ToInt64(DBConnect.Query(sql, null)[0].Values.First());
        }

        [Fact]
        public void ActivationSavesTheRegistersSettings()
        {
            // Activate returns true here, and the single pos_settings row then holds the register
            // settings from the reply (id 11, footer "Thank you"); a non-empty LastSyncTime shows
            // that activation also records a sync time.
            Assert.True(RequestController.Activate(Session.ApiUrl, "cashier", "secret", "", new Setting()));

            Dictionary<string, object> row = DBConnect.Query("SELECT * FROM pos_settings", null).Single();
            Assert.Equal(11L, row["id"]);
            Assert.Equal("Thank you", row["footer_message"]);
            Assert.NotEqual("", SystemPreferences.LoadRecordByDescription("LastSyncTime").preferenceValue);
        }

        [Theory]
        [InlineData("cashier", "wrong", "Username and Password Combination you are using are wrong")]
        [InlineData("blocked", "secret", "was banned")]
        [InlineData("", "secret", "The Username field is required.")]
        public void RefusedActivationReturnsFalseAndTellsWhy(string user, string password, string shown)
        {
            // Starting at true means the Assert.False below can only pass if Activate really ran
            // inside the lambda and returned false.
            bool active = true;
            Assert.Contains(shown, Erp.Shown(() => active = RequestController.Activate(Session.ApiUrl, user, password, "", new Setting())));
            Assert.False(active);
            // A refused activation must not write any settings row.
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM pos_settings"));
        }

        [Fact]
        public void BasicInformationReplacesEveryTableAndThePrizeSubGroups()
        {
            // Brand 9 exists only locally; afterwards only the server's two brands remain, in id
            // order, which shows the table is replaced rather than merged.
            DBConnect.Execute("INSERT INTO brands (id, name) VALUES (9, 'Old brand')", null);
            RequestController.SyncNow("GetBasicInformation");

            Assert.Equal("Success", Session.GetFlashVariable("basicInformationSyncInfo"));
            Assert.Equal(new object[] { "Fizzy", "Baker" }, DBConnect.Query("SELECT name FROM brands ORDER BY id", null).Select(r => r["name"]));
            Assert.Equal(2L, Count("SELECT COUNT(*) FROM users"));
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM scm_cashout_accounts"));
            Assert.Equal("31", SystemPreferences.LoadRecordByDescription("LotteryPrizeSubGroup").preferenceValue);
            Assert.Equal("32", SystemPreferences.LoadRecordByDescription("ScratchTicketPrizeSubGroup").preferenceValue);
        }

        [Fact]
        public void BasicInformationWithoutASectionLeavesItAndSaysSo()
        {
            // For company 2 the reply has no prize section; the whole reply is then left
            // unapplied, so the subgroup preference stays empty and no brands are written.
            Session.company = new Company { id = 2 };
            RequestController.SyncNow("GetBasicInformation");

            Assert.Equal("Prize Items Not Contained", Session.GetFlashVariable("basicInformationSyncInfo"));
            Assert.Equal("", SystemPreferences.LoadRecordByDescription("LotteryPrizeSubGroup").preferenceValue);
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM brands"));
        }

        [Fact]
        public void ClientsAndItemsAreMergedAndThenHaveNoNewData()
        {
            // Client 500 exists only locally and is still there in the count of four afterwards,
            // so GetClients merges instead of replacing; client 100 ends up with the server's type
            // "Cr".
            DBConnect.Execute("INSERT INTO clients (id, name, type) VALUES (500, 'Kept locally', 'Cl')", null);
            RequestController.SyncNow("GetClients");
            RequestController.SyncNow("GetItems");

            Assert.Equal("Success", Session.GetFlashVariable("clientsSyncInfo"));
            Assert.Equal("Success", Session.GetFlashVariable("itemsSyncInfo"));
            Assert.Equal(4L, Count("SELECT COUNT(*) FROM clients"));
            Assert.Equal("Cr", DBConnect.Query("SELECT type FROM clients WHERE id = 100", null)[0]["type"]);
            Assert.Equal(3L, Count("SELECT COUNT(*) FROM items"));

            // A second run with nothing changed on the server reports "No New Data" instead of
            // "Success".
            RequestController.SyncNow("GetClients");
            RequestController.SyncNow("GetItems");
            Assert.Equal("No New Data", Session.GetFlashVariable("clientsSyncInfo"));
            Assert.Equal("No New Data", Session.GetFlashVariable("itemsSyncInfo"));
        }

        [Fact]
        public void ItemImagesAreDownloadedExtractedAndRemovedFromTheServer()
        {
            // The folder is created and emptied first, so the file list checked below holds only
            // what this sync downloaded.
            Directory.CreateDirectory(FilesAndFolders.ItemsImagesFolder);
            Array.ForEach(Directory.GetFiles(FilesAndFolders.ItemsImagesFolder), File.Delete);
            // Items are fetched first so that there is an item row to receive the image name (item
            // 1 gets cola.png).
            RequestController.SyncNow("GetItems");
            RequestController.SyncNow("GetItemsImages");

            Assert.Equal("Success", Session.GetFlashVariable("itemImagesSyncInfo"));
            Assert.Equal("cola.png", DBConnect.Query("SELECT image FROM items WHERE id = 1", null)[0]["image"]);
            Assert.Equal(new[] { "bread.png", "cola.png" },
                Directory.GetFiles(FilesAndFolders.ItemsImagesFolder).Select(Path.GetFileName).OrderBy(n => n));
            // The server's copy is removed once the images have been extracted.
            Assert.Empty(Directory.GetFiles(Erp.ServedFilesFolder()));

            RequestController.SyncNow("GetItemsImages");
            Assert.Equal("No New Data", Session.GetFlashVariable("itemImagesSyncInfo"));
        }

        [Fact]
        public void CompanyLogoIsDownloadedOnlyWhenItChanged()
        {
            // Without a local logo, the first sync has to download it; the bytes must match the
            // repository's logo.png exactly.
            FilesAndFolders.DeleteFileIfExists(FilesAndFolders.GetLogoImageFilePath());
            RequestController.SyncNow("GetCompanyLogo");
            Assert.Equal("Success", Session.GetFlashVariable("companyLogoSyncInfo"));
            Assert.Equal("CompanyLogo.png", Session.GetFlashVariable("downloadedFileName"));
            Assert.Equal(File.ReadAllBytes(Path.Combine(TestDatabase.RepositoryRoot(), "stubs", "data", "logo.png")),
                File.ReadAllBytes(FilesAndFolders.GetLogoImageFilePath()));

            // The logo is unchanged, so the sync still reports "Success" but sets no
            // downloadedFileName.
            RequestController.SyncNow("GetCompanyLogo");
            Assert.Equal("Success", Session.GetFlashVariable("companyLogoSyncInfo"));
            Assert.Null(Session.GetFlashVariable("downloadedFileName"));

            // Company 2 has no logo, which gives a different message from a reply that lacks the
            // logo field altogether.
            Session.settings.company_id = 2;
            RequestController.SyncNow("GetCompanyLogo");
            Assert.Equal("No Logo for Current Company", Session.GetFlashVariable("companyLogoSyncInfo"));

            // A server that does not know the end point answers without logoExists.
            Session.ApiUrl = Erp.Url + "old-api/";
            RequestController.SyncNow("GetCompanyLogo");
            Assert.Equal("Company Logo Not Contained", Session.GetFlashVariable("companyLogoSyncInfo"));
        }

        /// <summary>
        /// The columns for synced are left out, so the tests that count synced = 0 rely on the
        /// column's default marking these rows as unsynced; sales 101 and 102 each get a header and
        /// a detail row.
        /// </summary>
        private static void InsertUnsyncedRows()
        {
            DBConnect.Execute("INSERT INTO smvtheaders (id, salesNumber, total) VALUES (1, 101, 10), (2, 102, 20)", null);
            DBConnect.Execute("INSERT INTO smvtdetails (salesNumber, item_id, qty) VALUES (101, 1, 1), (102, 2, 2)", null);
            DBConnect.Execute("INSERT INTO pos_shifts (id, shift) VALUES (7, 'SH-1')", null);
            DBConnect.Execute("INSERT INTO cashouts (id, amount) VALUES (3, 5)", null);
            DBConnect.Execute("INSERT INTO scm_nonscannableitems (id, name, price) VALUES (4, 'Eggs', 2)", null);
        }

        [Fact]
        public void UnsyncedDataIsSentAndTheEchoedRowsAreMarkedSynced()
        {
            InsertUnsyncedRows();
            RequestController.SyncNow("SendDataToServer");

            Assert.Equal("Success", Session.GetFlashVariable("sendDataToServerInfo"));
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM smvtheaders WHERE synced = 0"));
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM pos_shifts WHERE synced = 0"));
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM cashouts WHERE synced = 0"));
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM scm_nonscannableitems WHERE synced = 0"));
            // After the send, the files built in the data sync folder are gone.
            Assert.Empty(Directory.GetFiles(FilesAndFolders.DataSyncFolder));
        }

        [Fact]
        public void AfterATransactionOnlyThatSaleIsSentAndADemoSendsNothing()
        {
            InsertUnsyncedRows();
            // The sales number 102 limits the send to that sale, so only 101 stays unsynced.
            RequestController.SyncAfterTransactions("SendDataToServer", 102);
            Assert.Equal("Success", Session.GetFlashVariable("sendDataToServerInfo"));
            Assert.Equal(new object[] { 101L }, DBConnect.Query("SELECT salesNumber FROM smvtheaders WHERE synced = 0", null).Select(r => r["salesNumber"]));

            // A demo installation sends nothing and sets no flash variable, so sale 101 stays
            // unsynced.
            Session.isDemoInstallation = "yes";
            RequestController.SyncNow("SendDataToServer");
            Assert.Null(Session.GetFlashVariable("sendDataToServerInfo"));
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM smvtheaders WHERE synced = 0"));
        }

        [Fact]
        public void SyncAfterTransactionsFetchesClientsItemsAndImages()
        {
            // The same parts can be fetched after a transaction without a sales number.
            RequestController.SyncAfterTransactions("GetClients");
            RequestController.SyncAfterTransactions("GetItems");
            RequestController.SyncAfterTransactions("GetItemsImages");

            Assert.Equal("Success", Session.GetFlashVariable("clientsSyncInfo"));
            Assert.Equal("Success", Session.GetFlashVariable("itemsSyncInfo"));
            Assert.Equal("Success", Session.GetFlashVariable("itemImagesSyncInfo"));
        }

        [Fact]
        public void UsersDataReplacesUsersProfilesAndPermissions()
        {
            // GetUsersData returns a task; .Result waits for it and must be true.
            Assert.True(UsersAPI.GetUsersData(1, false).Result);
            Assert.Equal("Success", Session.GetFlashVariable("usersSyncInfo"));
            Assert.Equal("Success", Session.GetFlashVariable("usersPermissionsSyncInfo"));
            Assert.Equal(2L, Count("SELECT COUNT(*) FROM users"));
            Assert.Equal(2L, Count("SELECT COUNT(*) FROM user_permissions"));
            Assert.Contains("Cashier", SetupRequests.GetUsersDataDictionary(1)["UsersProfiles"]);

            // Company 2 has no permissions: the empty reply clears them.
            Assert.True(UsersAPI.GetUsersData(2, false).Result);
            Assert.Equal("Success", Session.GetFlashVariable("usersPermissionsSyncInfo"));
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM user_permissions"));
            Assert.Equal("manager", DBConnect.Query("SELECT name FROM users", null).Single()["name"]);
        }

        [Fact]
        public void SettingsSetupFillsTheTablesFromTheSetupEndPoints()
        {
            // The setup call fills companies and creates two clients of type Cr.
            SettingsAPI.GetSettingsBasicInformation();
            Assert.Equal(2L, Count("SELECT COUNT(*) FROM companies"));
            Assert.Equal(2L, Count("SELECT COUNT(*) FROM clients WHERE type = 'Cr'"));
            Assert.Equal(2L, Count("SELECT COUNT(*) FROM clients"));

            // The cash clients for id 100 are added to the existing rows, giving ids 100, 101, 102
            // and 200.
            SettingsAPI.GetSettingsCashClients(100);
            Assert.Equal(new object[] { 100L, 101L, 102L, 200L }, DBConnect.Query("SELECT id FROM clients ORDER BY id", null).Select(r => r["id"]));

            SettingsAPI.GetBasicInformation(1);
            Assert.Equal(2L, Count("SELECT COUNT(*) FROM brands"));
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM salesmen"));

            // After GetClients there are three client rows where there were four before.
            SettingsAPI.GetClients(1);
            SettingsAPI.GetItems(1);
            Assert.Equal(3L, Count("SELECT COUNT(*) FROM clients"));
            Assert.Equal(3L, Count("SELECT COUNT(*) FROM items"));

            // Failed fetches keep the rows and the last sync time.
            SystemPreferences.SetLastSyncTime(new DateTime(2026, 1, 1));
            Erp.GoOffline();
            // The failing calls run inside Erp.Shown; the shown messages are ignored, and only the
            // untouched rows and the unchanged sync time are checked.
            Erp.Shown(() => { SettingsAPI.GetClients(1); SettingsAPI.GetItems(1); SettingsAPI.GetSettingsCashClients(100); });
            Assert.Equal(3L, Count("SELECT COUNT(*) FROM clients"));
            Assert.Equal(3L, Count("SELECT COUNT(*) FROM items"));
            Assert.Equal("2026-01-01 00:00:00", SystemPreferences.LoadRecordByDescription("LastSyncTime").preferenceValue);
        }

        [Fact]
        public void OfflineSyncMarksEveryPartWithoutCallingTheServer()
        {
            Erp.GoOffline();
            // One offline SyncNow call marks all six parts "No Connection to Server", not only the
            // part that was requested, and writes no clients.
            RequestController.SyncNow("GetClients");

            foreach (string key in new[] { "basicInformationSyncInfo", "clientsSyncInfo", "itemsSyncInfo", "itemImagesSyncInfo", "sendDataToServerInfo", "companyLogoSyncInfo" })
            {
                Assert.Equal("No Connection to Server", Session.GetFlashVariable(key));
            }
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM clients"));
        }
    }
}
