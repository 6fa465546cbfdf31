/*
 * Tests the card-terminal calls against the server that Erp.Start starts and Erp.Stop ends. The
 * areas covered are storing the terminal list, queuing and fetching charges, refusing an unknown
 * register, and finding the newest charge of a total. xUnit builds a new instance for each test,
 * so every test begins on fresh server data and empty local tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using POSSPRO_Library;
using Xunit;

namespace ZALTEVIK.Tests
{
    public class FattmerchantTests : IDisposable
    {
        public FattmerchantTests()
        {
            Erp.Start();
        }

        public void Dispose()
        {
            Erp.Stop();
        }

        [Fact]
        public void TerminalsAreStoredLocally()
        {
            RequestController.FattmerchantGetTerminals();
            // The rows are ordered by id so the comparison does not depend on insert order.
            Assert.Equal(new object[] { "T-100", "T-200" }, DBConnect.Query("SELECT id FROM fattmerchant_terminals ORDER BY id", null).Select(r => r["id"]));
        }

        [Fact]
        public void QueuedChargeCanBeFetchedById()
        {
            Dictionary<string, string> charge = FattmerchantAPI.TerminalChargeQueue(12.5, 2.5, "1001", true);
            Assert.Equal("true", charge["success"]);
            Assert.Equal("Charge approved", charge["message"]);

            Dictionary<string, string> fetched = FattmerchantAPI.GetTransactionById(charge["id"]);
            Assert.Equal(new Dictionary<string, string> { { "id", charge["id"] }, { "success", "true" }, { "message", "Charge approved" } }, fetched);

            // With true, the reply carries the queued charge's own fields. The subtotal 10.0 is
            // the total 12.5 less the tax 2.5, and the register is the terminal id that Erp.Start
            // put in Session.
            Dictionary<string, string> queued = FattmerchantRequests.GetTransactionById(charge["id"], true);
            Assert.Equal(new[] { "12.5", "2.5", "10.0", "Merchant", "T-100" },
                new[] { queued["total"], queued["tax"], queued["subtotal"], queued["printReceipt"], queued["register"] });
            // The invoice id is the given number followed by a dash and six digits.
            Assert.Matches("^1001-[0-9]{6}$", queued["invoiceId"]);

            Dictionary<string, string> unknown = FattmerchantAPI.GetTransactionById("no-such-id");
            // An unknown id still returns all three keys, with success "false" and a fixed
            // message.
            Assert.Equal(new Dictionary<string, string> { { "id", "no-such-id" }, { "success", "false" }, { "message", "wait, response has no message" } }, unknown);

            // A machine that writes "12,5" queues the same figures and finds the charge by its total.
            Erp.InCommaCulture(() => charge = FattmerchantAPI.TerminalChargeQueue(12.5, 2.5, "1004", false));
            queued = FattmerchantRequests.GetTransactionById(charge["id"], true);
            Assert.Equal(new[] { "12.5", "2.5", "10.0" }, new[] { queued["total"], queued["tax"], queued["subtotal"] });
            Erp.InCommaCulture(() => Assert.Equal(charge["id"], FattmerchantAPI.SearchLastTransaction(12.5)["id"]));
        }

        [Fact]
        public void ChargeToAnUnknownRegisterBringsTheValidationText()
        {
            // This is set after Erp.Start, so the charge names a register the server rejects. The
            // server's two lines of validation text come back joined by a newline, and the id is
            // empty.
            Session.FattmerchantTerminalId = "T-999";
            Dictionary<string, string> charge = FattmerchantAPI.TerminalChargeQueue(12.5, 2.5, "1001", false);
            Assert.Equal("", charge["id"]);
            Assert.Equal("false", charge["success"]);
            Assert.Equal("The given data was invalid." + Environment.NewLine + "Validation Error: register: The selected register is invalid.", charge["message"]);
        }

        [Fact]
        public void LastTransactionIsTheNewestChargeOfThatTotal()
        {
            FattmerchantAPI.TerminalChargeQueue(12.5, 2.5, "1001", false);
            string newest = FattmerchantAPI.TerminalChargeQueue(12.5, 2.5, "1002", false)["id"];
            // This charge has a different total, so it must not count as the newest charge of
            // 12.5.
            FattmerchantAPI.TerminalChargeQueue(7, 1, "1003", false);

            Dictionary<string, string> last = FattmerchantAPI.SearchLastTransaction(12.5);
            Assert.Equal(newest, last["id"]);
            Assert.Equal("true", last["success"]);
            Assert.Matches("^[0-9]{6}$", last["authcode"]);
            Assert.NotEmpty(last["pnref"]);
            // A found charge carries "1" in this key. A total with no charge, such as 99, gives an
            // empty dictionary rather than an error.
            Assert.Equal("1", last["skipFattmerchantPaymentStatusFetch"]);

            Assert.Empty(FattmerchantAPI.SearchLastTransaction(99));
        }
    }
}
