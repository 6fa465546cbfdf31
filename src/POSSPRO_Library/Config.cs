namespace POSSPRO_Library
{
    /// <summary>
    /// Time limits of the server requests (milliseconds) and the local database's connection.
    /// </summary>
    public static class Config
    {
        public static int requestsTimeout = 30000;
        public static int requestsReadWriteTimeout = 60000;
        public static int fattmerchantRequestsTimeout = 30000;
        public static int fattmerchantRequestsReadWriteTimeout = 60000;

        public static string dbServer = "127.0.0.1";
        public static uint dbPort = 3306;
        public static string dbName = "zaltevik";
        public static string dbUser = "zaltevik";
        public static string dbPassword = "zaltevik";
    }
}
