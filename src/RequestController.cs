/*
 * Gates server calls behind an internet check and routes them to SyncAPI, the UI notifier or
 * Session flash variables. Sync requests are chosen by a part name string. Offline attempts,
 * depending on the method, mark sync status flash keys with "No Connection to Server", show an
 * error toast, or return placeholder results with false flags. Methods returning dictionaries hand
 * back SyncAPI's dictionary unchanged when online, so the false-flag keys exist only on the
 * offline path. FattmerchantGetTerminals is the exception and calls through with no connectivity
 * check.
 */
using System.Collections.Generic;
using POSSPRO_Library;
using POSSPRO_Models;
using POSSPRO_UI;

namespace ZALTEVIK
{
    public class RequestController
    {
        public static bool Activate(string url, string userName, string password, string remarks, Setting settings)
        {
            // Offline activation shows an error toast and returns false without contacting
            // SyncAPI.
            if (Internet.IsInternetConnectionAvailable())
            {
                return SyncAPI.Activate(url, userName, password, remarks, settings);
            }
            else
            {
                APINotification.ShowNotification("API Error", "No Connection to Server, Try Again Later", Notifications.Wpf.NotificationType.Error);
                return false;
            }
        }

        /// <summary>
        /// Dispatches one sync step by exact, case-sensitive part name. Any unlisted name does
        /// nothing, even when online.
        /// </summary>
        public static void SyncNow(string part)
        {
            if (Internet.IsInternetConnectionAvailable())
            {
                // SendDataToServer is not wrapped in the second connectivity check that the
                // download parts use.
                if (part == "SendDataToServer")
                {
                    // Demo installations never upload. The 0 passed here differs from
                    // SyncAfterTransactions, which forwards its salesNumber.
                    if (Session.isDemoInstallation != "yes")
                    {
                        SyncAPI.SendDataToServer(0);
                    }
                }
                else if (part == "GetBasicInformation")
                {
                    // Connectivity is checked again, so if the link drops between the two checks
                    // only this part's flash key is set, not all six.
                    if (Internet.IsInternetConnectionAvailable())
                    {
                        SyncAPI.GetBasicInformation(Session.company.id, false);
                    }
                    else
                    {
                        Session.SetFlashVariable("basicInformationSyncInfo", "No Connection to Server");
                    }
                }
                else if (part == "GetClients")
                {
                    if (Internet.IsInternetConnectionAvailable())
                    {
                        // Clients, items and item images are all fetched for the session's
                        // company, POS and register. Session.company and Session.settings must be
                        // set before these parts are requested, or the property reads throw.
                        SyncAPI.GetClients(Session.company.id, Session.settings.pos_id, Session.settings.register_number, false);
                    }
                    else
                    {
                        Session.SetFlashVariable("clientsSyncInfo", "No Connection to Server");
                    }
                }
                else if (part == "GetItems")
                {
                    if (Internet.IsInternetConnectionAvailable())
                    {
                        SyncAPI.GetItems(Session.company.id, Session.settings.pos_id, Session.settings.register_number, false);
                    }
                    else
                    {
                        Session.SetFlashVariable("itemsSyncInfo", "No Connection to Server");
                    }
                }
                else if (part == "GetItemsImages")
                {
                    if (Internet.IsInternetConnectionAvailable())
                    {
                        SyncAPI.GetItemsImages(Session.company.id, Session.settings.pos_id, Session.settings.register_number, false);
                    }
                    else
                    {
                        Session.SetFlashVariable("itemImagesSyncInfo", "No Connection to Server");
                    }
                }
                else if (part == "GetCompanyLogo")
                {
                    if (Internet.IsInternetConnectionAvailable())
                    {
                        // The logo step takes no company, POS or register arguments.
                        SyncAPI.GetCompanyLogo(false);
                    }
                    else
                    {
                        Session.SetFlashVariable("companyLogoSyncInfo", "No Connection to Server");
                    }
                }
            }
            else
            {
                // When offline at entry, all six status keys are marked, whichever part was
                // requested.
                Session.SetFlashVariable("basicInformationSyncInfo", "No Connection to Server");
                Session.SetFlashVariable("clientsSyncInfo", "No Connection to Server");
                Session.SetFlashVariable("itemsSyncInfo", "No Connection to Server");
                Session.SetFlashVariable("itemImagesSyncInfo", "No Connection to Server");
                Session.SetFlashVariable("sendDataToServerInfo", "No Connection to Server");
                Session.SetFlashVariable("companyLogoSyncInfo", "No Connection to Server");
            }
        }

        /// <summary>
        /// Same dispatch as SyncNow, without basic information and logo.
        /// </summary>
        public static void SyncAfterTransactions(string part, long salesNumber = 0)
        {
            // When offline at entry, five status keys are marked, basicInformationSyncInfo among
            // them, and companyLogoSyncInfo keeps its previous value.
            if (Internet.IsInternetConnectionAvailable())
            {
                if (part == "SendDataToServer")
                {
                    if (Session.isDemoInstallation != "yes")
                    {
                        // salesNumber defaults to 0, the same value SyncNow always sends.
                        SyncAPI.SendDataToServer(salesNumber);
                    }
                }
                else if (part == "GetClients")
                {
                    if (Internet.IsInternetConnectionAvailable())
                    {
                        SyncAPI.GetClients(Session.company.id, Session.settings.pos_id, Session.settings.register_number, false);
                    }
                    else
                    {
                        Session.SetFlashVariable("clientsSyncInfo", "No Connection to Server");
                    }
                }
                else if (part == "GetItems")
                {
                    if (Internet.IsInternetConnectionAvailable())
                    {
                        SyncAPI.GetItems(Session.company.id, Session.settings.pos_id, Session.settings.register_number, false);
                    }
                    else
                    {
                        Session.SetFlashVariable("itemsSyncInfo", "No Connection to Server");
                    }
                }
                else if (part == "GetItemsImages")
                {
                    if (Internet.IsInternetConnectionAvailable())
                    {
                        SyncAPI.GetItemsImages(Session.company.id, Session.settings.pos_id, Session.settings.register_number, false);
                    }
                    else
                    {
                        Session.SetFlashVariable("itemImagesSyncInfo", "No Connection to Server");
                    }
                }

            }
            else
            {
                Session.SetFlashVariable("basicInformationSyncInfo", "No Connection to Server");
                Session.SetFlashVariable("clientsSyncInfo", "No Connection to Server");
                Session.SetFlashVariable("itemsSyncInfo", "No Connection to Server");
                Session.SetFlashVariable("itemImagesSyncInfo", "No Connection to Server");
                Session.SetFlashVariable("sendDataToServerInfo", "No Connection to Server");
            }
        }

        public static GiftCard fetchGiftCardBalance(string cardNumber, string currencyCode)
        {
            if (Internet.IsInternetConnectionAvailable())
            {
                return SyncAPI.GetGiftCardBalance(cardNumber, currencyCode);
            }
            else
            {
               // When offline, returns a GiftCard with default field values instead of null, so
               // callers can read its fields without a null check.
               return new GiftCard {};
            }
        }

        public static void saveGiftCardPayment(string cardNumber, long client_id, double cardAmount, long currency_id)
        {
            if (Internet.IsInternetConnectionAvailable())
            {
                SyncAPI.saveGiftCardPayment(cardNumber, client_id, cardAmount, currency_id);
            }
            else
            {
                // Unlike the save methods below, no toast is shown here. The failure is only
                // recorded in the giftCardError flash variable.
                Session.SetFlashVariable("giftCardError", "No Connection to Server");
            }
        }

        /// <summary>
        /// loyaltyCardNumberIsActive is a string and is passed through to SyncAPI unparsed.
        /// </summary>
        public static Dictionary<string,object> saveCashClient(Client client, string loyaltyCardNumber, string loyaltyCardNumberIsActive)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            if (Internet.IsInternetConnectionAvailable())
            {
                // The online result replaces the empty dictionary, so its keys are whatever
                // SyncAPI returns.
                data = SyncAPI.saveCashClientWithLoyaltyCard(client, loyaltyCardNumber, loyaltyCardNumberIsActive);
            }
            else
            {
                APINotification.ShowNotification("API Error", "No Connection to Server, Try Again Later", Notifications.Wpf.NotificationType.Error);
                // Both flags are false offline, because neither the client nor its loyalty card
                // was sent.
                data.Add("clientSaved", false);
                data.Add("cardSaved", false);
            }
            return data;
        }
        public static Dictionary<string, object> saveClientDiscount(string searchItemKey, DiscSellpriceMatrix discount)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            if (Internet.IsInternetConnectionAvailable())
            {
                // Follows the same pattern: SyncAPI's dictionary when online, otherwise a toast
                // and discountSaved set to false.
                data = SyncAPI.saveClientDiscount(searchItemKey, discount);
            }
            else
            {
                APINotification.ShowNotification("API Error", "No Connection to Server, Try Again Later", Notifications.Wpf.NotificationType.Error);
                data.Add("discountSaved", false);
            }
            return data;
        }
        public static Dictionary<string, object> deleteClientDiscount(long discount_id)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            if (Internet.IsInternetConnectionAvailable())
            {
                // When offline, returns discountDeleted as false after the toast.
                data = SyncAPI.deleteClientDiscount(discount_id);
            }
            else
            {
                APINotification.ShowNotification("API Error", "No Connection to Server, Try Again Later", Notifications.Wpf.NotificationType.Error);
                data.Add("discountDeleted", false);
            }
            return data;
        }
        public static Dictionary<string, object> saveLocalPosShiftInventory(long warehouse_id, long item_id, double qty, string shift)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            if (Internet.IsInternetConnectionAvailable())
            {
                // qty and shift go straight to SyncAPI. When offline, shiftInventorySaved is
                // returned as false.
                data = SyncAPI.saveLocalPosShiftInventory(warehouse_id, item_id, qty, shift);
            }
            else
            {
                APINotification.ShowNotification("API Error", "No Connection to Server, Try Again Later", Notifications.Wpf.NotificationType.Error);
                data.Add("shiftInventorySaved", false);
            }
            return data;
        }

        public static void FattmerchantGetTerminals()
        {
            // Unlike the other entry points, there is no connectivity check, so an offline call
            // reaches the request layer directly. FattmerchantAPI.GetTerminals fetches before it
            // truncates the stored terminals.
            FattmerchantAPI.GetTerminals();
        }

    }
}
