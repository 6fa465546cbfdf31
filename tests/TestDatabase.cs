using System.IO;
using POSSPRO_Library;

namespace ZALTEVIK.Tests
{
    /// <summary>
    /// The local MariaDB database of the tests (created by scripts/run.sh): Reset empties the
    /// tables the tests fill and reseeds the preferences.
    /// </summary>
    public static class TestDatabase
    {
        public static string RepositoryRoot()
        {
            DirectoryInfo dir = new DirectoryInfo(System.AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "stubs", "erp_server.py")))
            {
                dir = dir.Parent;
            }
            return dir.FullName;
        }

        public static void Reset()
        {
            foreach (string table in new[] { "smvtheaders", "smvtdetails", "smvtdetail_items", "smvtpayments", "pos_shifts",
                "scm_nonscannableitems", "cashouts", "cashoutdetails", "clients", "items", "pos_settings", "users",
                "user_profiles", "user_permissions", "fattmerchant_terminals", "brands" })
            {
                DBConnect.TruncateTable(table);
            }
            DBConnect.Execute("UPDATE system_preferences SET preferenceValue = ''", null);
        }
    }
}
