using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using POSSPRO_Library;
using POSSPRO_Models;

namespace ZALTEVIK.Tests
{
    /// <summary>
    /// Runs the ERP and card-terminal stand-in (stubs/erp_server.py) for the tests: Start gives a
    /// fresh server with the data file's data, points Session at it as an activated register of
    /// company 1 and empties the local tables. A test class starts it in its constructor and stops
    /// it in Dispose.
    /// </summary>
    public static class Erp
    {
        private static Process server;
        public static string Url;

        public static void Start()
        {
            Stop();
            int port = FreePort();
            server = Process.Start(new ProcessStartInfo("python3", "stubs/erp_server.py --port " + port)
            {
                WorkingDirectory = TestDatabase.RepositoryRoot(),
                UseShellExecute = false
            });
            Url = "http://127.0.0.1:" + port + "/";
            PointSessionAt(Url);
            for (int i = 0; i < 100 && !Internet.IsInternetConnectionAvailable(); i++)
            {
                System.Threading.Thread.Sleep(50);
            }
            Session.settings = new Setting { id = 11, company_id = 1, pos_id = 1, register_number = 1, warehouse_id = 1 };
            Session.company = new Company { id = 1 };
            Session.isDemoInstallation = "no";
            Session.InstallationId = "TEST-REGISTER-1";
            Session.ApiAuthHash = string.Empty;
            Session.FattmerchantTerminalId = "T-100";
            TestDatabase.Reset();
        }

        /// <summary>
        /// Points Session at a port where nothing listens.
        /// </summary>
        public static void GoOffline()
        {
            PointSessionAt("http://127.0.0.1:" + FreePort() + "/");
        }

        /// <summary>
        /// The folder where the running stand-in keeps the files it serves.
        /// </summary>
        public static string ServedFilesFolder()
        {
            return Directory.GetDirectories(Path.GetTempPath(), "erp-stand-in-" + server.Id + "-*")[0];
        }

        /// <summary>
        /// What the notifications and message boxes (the stand-ins print them) showed during the action.
        /// </summary>
        public static string Shown(Action action)
        {
            TextWriter original = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(original);
            }
            return output.ToString();
        }

        /// <summary>
        /// Runs the action as on a machine whose culture writes 12.5 as "12,5".
        /// </summary>
        public static void InCommaCulture(Action action)
        {
            CultureInfo original = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                action();
            }
            finally
            {
                CultureInfo.CurrentCulture = original;
            }
        }

        private static void PointSessionAt(string url)
        {
            Session.ApiBaseUrl = url;
            Session.ApiUrl = url + "api/";
            Session.FattmerchantApiBaseUrl = url + "fattmerchant/";
        }

        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static void Stop()
        {
            if (server != null && !server.HasExited)
            {
                string folder = ServedFilesFolder();
                server.Kill();
                server.WaitForExit();
                Directory.Delete(folder, true);
            }
        }
    }
}
