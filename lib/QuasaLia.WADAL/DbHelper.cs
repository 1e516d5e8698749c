using System;
using System.Configuration;
using System.Data;
using Npgsql;

namespace QuasaLia.WADAL
{
    /// <summary>
    /// Opens a connection per call from the QuasaLia connection string; inside a TransactionScope the
    /// connection enlists in it. The values are passed as the parameters @p0, @p1, ... in order.
    /// </summary>
    internal static class DbHelper
    {
        public static DataTable Query(string sql, params object[] values)
        {
            using (NpgsqlConnection conn = Open())
            using (IDataReader reader = Command(conn, sql, values).ExecuteReader())
            {
                DataTable dt = new DataTable();
                dt.Load(reader);
                return dt;
            }
        }

        public static int Execute(string sql, params object[] values)
        {
            using (NpgsqlConnection conn = Open())
            {
                return Command(conn, sql, values).ExecuteNonQuery();
            }
        }

        private static NpgsqlConnection Open()
        {
            NpgsqlConnection conn = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["QuasaLia"].ConnectionString);
            conn.Open();
            return conn;
        }

        private static NpgsqlCommand Command(NpgsqlConnection conn, string sql, object[] values)
        {
            NpgsqlCommand cmd = new NpgsqlCommand(sql, conn);
            for (int i = 0; i < values.Length; i++)
            {
                cmd.Parameters.AddWithValue("p" + i, values[i] ?? DBNull.Value);
            }
            return cmd;
        }
    }
}
