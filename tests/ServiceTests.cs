/*
 * Tests the calls that reach the server Erp.Start runs for each test: gift cards, cash clients
 * with loyalty cards, client discounts, shift inventory, card payments, the echo route, and what
 * each call gives when offline. Several tests make a call under a comma culture to check that
 * amounts still travel with a dot. Results arrive either as flash values in Session or as
 * dictionaries of flags. Refusals show up in the printed notification or message-box text, which
 * Erp.Shown captures.
 */
using System;
using System.Collections.Generic;
using System.Data;
using POSSPRO_Library;
using POSSPRO_Models;
using Xunit;

namespace ZALTEVIK.Tests
{
    public class ServiceTests : IDisposable
    {
        public ServiceTests()
        {
            Erp.Start();
        }

        public void Dispose()
        {
            Erp.Stop();
        }

        [Fact]
        public void GiftCardBalanceOfAKnownCardAndEmptyForAnUnknownOne()
        {
            // GC-1000 holds 50 in USD. Asking in EUR, or for an unknown card, gives a GiftCard
            // with no card number rather than null.
            GiftCard card = RequestController.fetchGiftCardBalance("GC-1000", "USD");
            Assert.Equal(50.0, card.balance);
            Assert.Equal("USD", card.currency);

            Assert.Null(RequestController.fetchGiftCardBalance("GC-1000", "EUR").cardNumber);
            Assert.Null(RequestController.fetchGiftCardBalance("GC-9999", "USD").cardNumber);
        }

        [Fact]
        public void GiftCardIsSoldOnlyWhenTheServerSoldIt()
        {
            // Only GC-1000 reports sold; both GC-2000 and an unknown card give false.
            Assert.True(SyncAPI.IsGiftCardSold("GC-1000"));
            Assert.False(SyncAPI.IsGiftCardSold("GC-2000"));
            Assert.False(SyncAPI.IsGiftCardSold("GC-9999"));
        }

        [Fact]
        public void GiftCardPaymentLowersTheBalanceAndAnAmountAboveItIsRefused()
        {
            // The result comes back as flash values: the card with its new balance of 50 - 20 =
            // 30, and the payment of 20.
            RequestController.saveGiftCardPayment("GC-1000", 101, 20, 1);
            Assert.Equal(30.0, ((GiftCard)Session.GetFlashObject("giftCard")).balance);
            Assert.Equal(20.0, ((GiftCardPayment)Session.GetFlashObject("giftCardPayment")).amount);
            Assert.Null(Session.GetFlashVariable("giftCardError"));

            // 40 is above the remaining 30, so the error names the balance with two decimals. No
            // card is flashed, and the server still holds 30.
            RequestController.saveGiftCardPayment("GC-1000", 101, 40, 1);
            Assert.Contains("at most the card balance of 30.00", Session.GetFlashVariable("giftCardError"));
            Assert.Null(Session.GetFlashObject("giftCard"));
            Assert.Equal(30.0, RequestController.fetchGiftCardBalance("GC-1000", "USD").balance);

            // A machine that writes "0,5" still pays 0.5.
            Erp.InCommaCulture(() => RequestController.saveGiftCardPayment("GC-1000", 101, 0.5, 1));
            // The new balance of 29.5 = 30 - 0.5 shows that the amount arrived unchanged.
            Assert.Equal(29.5, ((GiftCard)Session.GetFlashObject("giftCard")).balance);
        }

        [Fact]
        public void CashClientIsSavedWithItsLoyaltyCard()
        {
            // Saved on a machine that writes "250,5": the limit still arrives as 250.5.
            Client client = new Client { client_id = 100, name = "New Client", phone1 = "555-0199", limit = 250.5 };
            Dictionary<string, object> saved = null;
            Erp.InCommaCulture(() => saved = RequestController.saveCashClient(client, "LC-2002", "1"));
            // The client is read back from the reply, so its limit shows that the value made the
            // round trip.
            Assert.Equal(250.5, ((Client)saved["client"]).limit);

            Assert.True((bool)saved["clientSaved"]);
            Assert.True((bool)saved["cardSaved"]);
            long id = ((Client)saved["client"]).id;
            // The server gives the new client id 201, and the card allocation is tied to that id,
            // not to client_id 100.
            Assert.Equal(201L, id);
            Assert.Equal(id, ((LoyaltyCardAllocation)saved["card"]).client_id);

            // The saved client is a change that the register's next clients sync brings in.
            RequestController.SyncNow("GetClients");
            // The local clients table now holds the client under its server id.
            Assert.Equal("New Client", DBConnect.Query("SELECT name FROM clients WHERE id = 201", null)[0]["name"]);
        }

        [Fact]
        public void RefusedCardOrClientIsReported()
        {
            Dictionary<string, object> saved = null;
            // LC-1001 is already held by another client, so the client is saved but the card is
            // not, and the server's reason is shown.
            string shown = Erp.Shown(() => saved = RequestController.saveCashClient(new Client { client_id = 100, name = "Other" }, "LC-1001", "1"));
            Assert.True((bool)saved["clientSaved"]);
            Assert.False((bool)saved["cardSaved"]);
            Assert.Contains("cardNbr is given to another client", shown);

            // An empty name stops the client save, and the card is not saved either.
            shown = Erp.Shown(() => saved = RequestController.saveCashClient(new Client { client_id = 100, name = "" }, "", "1"));
            Assert.False((bool)saved["clientSaved"]);
            Assert.False((bool)saved["cardSaved"]);
            Assert.Contains("name is required", shown);
        }

        [Fact]
        public void ClientDiscountIsSavedWithANewIdThenDeleted()
        {
            // Saved on a machine that writes "12,5": the discount still arrives as 12.5.
            DiscSellpriceMatrix discount = new DiscSellpriceMatrix { company_id = 1, item_id = 2, client_id = 101, discount = 12.5, fromDateInt = 20260101, toDateInt = 20261231 };
            Dictionary<string, object> saved = null;
            Erp.InCommaCulture(() => saved = RequestController.saveClientDiscount("Bread", discount));

            Assert.True((bool)saved["discountSaved"]);
            Assert.Equal(12.5, ((DiscSellpriceMatrix)saved["discount"]).discount);
            long id = ((DiscSellpriceMatrix)saved["discount"]).id;
            // The server assigns id 2. The first delete succeeds, and a second delete of the same
            // id is refused with a shown message.
            Assert.Equal(2L, id);
            Assert.True((bool)RequestController.deleteClientDiscount(id)["discountDeleted"]);
            Assert.Contains("Discount cannot be Deleted", Erp.Shown(() => Assert.False((bool)RequestController.deleteClientDiscount(id)["discountDeleted"])));
        }

        [Fact]
        public void RefusedDiscountIsReported()
        {
            Dictionary<string, object> saved = null;
            // A discount of 150 is out of range. The refused reply carries only the flag, with no
            // discount key at all.
            string shown = Erp.Shown(() => saved = RequestController.saveClientDiscount("Bread", new DiscSellpriceMatrix { item_id = 2, discount = 150 }));
            Assert.False((bool)saved["discountSaved"]);
            Assert.False(saved.ContainsKey("discount"));
            Assert.Contains("discount must be between 0 and 100", shown);
        }

        [Fact]
        public void ShiftInventoryChangesTheQuantityAndTheReportListsItemsBelowZero()
        {
            // The reply's qoh is the quantity after the change: item 1 ends at -2, and item 2
            // reads 1.
            Dictionary<string, object> saved = RequestController.saveLocalPosShiftInventory(1, 1, 7, "SH-2");
            Assert.True((bool)saved["shiftInventorySaved"]);
            Assert.Equal(-2.0, (double)saved["qoh"]);
            Assert.Equal(1.0, (double)RequestController.saveLocalPosShiftInventory(1, 2, 1, "SH-2")["qoh"]);
            // A machine that writes "0,5" sends 0.5 and reads the reply's "0.5" as 0.5.
            Erp.InCommaCulture(() => saved = RequestController.saveLocalPosShiftInventory(1, 2, 0.5, "SH-2"));
            // The reply's "0.5" is parsed as 0.5 even under the comma culture.
            Assert.Equal(0.5, (double)saved["qoh"]);

            // Only the item below zero in shift SH-2 is listed, which is the -2 item named Cola;
            // item 2 at 0.5 is not.
            DataTable negative = SyncAPI.GetPosShiftNegativeInventorybyWarehouseDT("SH-2", 0);
            Assert.Equal(1, negative.Rows.Count);
            Assert.Equal("Cola", negative.Rows[0]["name"]);
        }

        [Fact]
        public void ShiftInventoryOfAnUnknownItemAndTheReportOfAnUnknownShiftAreRefused()
        {
            Dictionary<string, object> saved = null;
            // An unknown item is refused with the server's text, and the flag comes back false.
            Assert.Contains("Item 99 is not known", Erp.Shown(() => saved = RequestController.saveLocalPosShiftInventory(1, 99, 1, "SH-1")));
            Assert.False((bool)saved["shiftInventorySaved"]);

            DataTable negative = null;
            // An unknown shift shows a message but still returns an empty table rather than null.
            Assert.Contains("Negative Inventory cannot be received", Erp.Shown(() => negative = SyncAPI.GetPosShiftNegativeInventorybyWarehouseDT("SH-9", 0)));
            Assert.Equal(0, negative.Rows.Count);
        }

        [Fact]
        public void CardPaymentIsPushedAndFetchedBack()
        {
            // A pushed payment gets a non-zero id and a pUID, and fetching it back needs both.
            Dictionary<string, string> pushed = SyncAPI.PushSquarePayment("Square", 12.5, 1, 1, 1, 1001);
            Assert.NotEqual("0", pushed["id"]);

            Dictionary<string, string> fetched = SyncAPI.FetchSquarePayment(pushed["id"], pushed["pUID"]);
            Assert.Equal(pushed["id"], fetched["id"]);
            Assert.Equal("12.5", fetched["amount"]);
            // A wrong pUID gives id "0", and so does pushing an amount of 0.
            Assert.Equal("0", SyncAPI.FetchSquarePayment(pushed["id"], "other")["id"]);
            Assert.Equal("0", SyncAPI.PushSquarePayment("Square", 0, 1, 1, 0, 1002)["id"]);

            // A machine that writes "12,5" still sends 12.5 and 1.5.
            Erp.InCommaCulture(() => pushed = SyncAPI.PushSquarePayment("Square", 12.5, 1, 1, 1.5, 1003));
            // Both the amount and the tips are echoed back written with a dot.
            Assert.Equal(new[] { "12.5", "1.5" }, new[] { pushed["amount"], pushed["tipsAmount"] });
        }

        [Fact]
        public void FetchingAPaymentWithoutIdAsksNoServer()
        {
            Erp.GoOffline();
            // Even with nothing listening, an empty id yields exactly one key, id "0".
            Assert.Equal(new Dictionary<string, string> { { "id", "0" } }, SyncAPI.FetchSquarePayment("", "abc"));
        }

        [Fact]
        public void EchoListsTheShiftsAndSalesHeadersSent()
        {
            Dictionary<string, List<Dictionary<string, string>>> body = new Dictionary<string, List<Dictionary<string, string>>>
            {
                { "shifts", new List<Dictionary<string, string>> { new Dictionary<string, string> { { "id", "7" } } } },
                { "smvtheaders", new List<Dictionary<string, string>> { new Dictionary<string, string> { { "id", "1" }, { "total", "10" } } } }
            };
            // The echo flattens the nested body into key[index][field]=value lines under a "Get
            // Data:" header.
            string echo = RequestHelper.TestApiEcho(body, false);
            Assert.Equal(Environment.NewLine + "Get Data: " + Environment.NewLine
                + string.Join(Environment.NewLine, "shifts[0][id]=7", "smvtheaders[0][id]=1", "smvtheaders[0][total]=10"), echo);

            // An async POST keeps its method: its parameters go in the body, not the echoed query.
            RestSharp.RestRequest post = new RestSharp.RestRequest();
            post.AddParameter("shift", "SH-1");
            // Because POST is kept, the parameter travels in the body, so the echoed query text
            // getData is empty.
            Assert.Equal("", RequestHelper.ExecuteAsync<Dictionary<string, string>>(post, "testing_only/echo/", RestSharp.Method.POST, false).Result["getData"]);
        }

        [Fact]
        public void OfflineCallsReturnTheirOfflineResults()
        {
            Erp.GoOffline();
            // Offline, each call returns its empty or false result: a card with no number, a flash
            // error, and dictionaries whose flags are all false.
            Assert.Null(RequestController.fetchGiftCardBalance("GC-1000", "USD").cardNumber);
            RequestController.saveGiftCardPayment("GC-1000", 101, 20, 1);
            Assert.Equal("No Connection to Server", Session.GetFlashVariable("giftCardError"));

            Dictionary<string, object> client = null;
            // The client save both shows the connection message and returns both flags false.
            Assert.Contains("No Connection to Server", Erp.Shown(() => client = RequestController.saveCashClient(new Client { name = "X" }, "", "0")));
            Assert.Equal(new Dictionary<string, object> { { "clientSaved", false }, { "cardSaved", false } }, client);
            Assert.Equal(new Dictionary<string, object> { { "discountSaved", false } }, RequestController.saveClientDiscount("", new DiscSellpriceMatrix()));
            Assert.Equal(new Dictionary<string, object> { { "discountDeleted", false } }, RequestController.deleteClientDiscount(1));
            Assert.Equal(new Dictionary<string, object> { { "shiftInventorySaved", false } }, RequestController.saveLocalPosShiftInventory(1, 1, 1, "SH-1"));
        }
    }
}
