using System.Configuration;
using System.Data;
using MySqlConnector;

namespace Staff.New
{
    public static class ConnectConfig
    {
        /// <summary>
        /// A new open connection to the cloud database named by the "cloud" connection string.
        /// </summary>
        public static IDbConnection ConnectToCloud
        {
            get
            {
                var conn = new MySqlConnection(ConfigurationManager.ConnectionStrings["cloud"].ConnectionString);
                conn.Open();
                return conn;
            }
        }
    }
}
