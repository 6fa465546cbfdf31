/*
 * Probes whether the ERP server is reachable by opening a TCP connection to the host and port of
 * Session.ApiUrl, giving up after connectTimeout milliseconds.
 */
using System;
using System.Net.Sockets;

namespace POSSPRO_Library
{
    public static class Internet
    {
        public static int connectTimeout = 2000;

        /// <summary>
        /// True when the ERP server at Session.ApiUrl accepts a TCP connection within connectTimeout.
        /// </summary>
        public static bool IsInternetConnectionAvailable()
        {
            try
            {
                Uri uri = new Uri(Session.ApiUrl);
                using (TcpClient client = new TcpClient())
                {
                    IAsyncResult result = client.BeginConnect(uri.Host, uri.Port, null, null);
                    // A signalled wait can also mean a failed attempt, so Connected is checked
                    // too; any exception, a malformed URL included, yields false.
                    bool connected = result.AsyncWaitHandle.WaitOne(connectTimeout) && client.Connected;
                    if (connected)
                    {
                        client.EndConnect(result);
                    }
                    return connected;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
