using System;
using System.Data.SqlClient;

namespace ME.SQL
{
    /// <summary>
    /// Databaze SQL Serveru, na ktere bezi Transaction. Transakce se vede prikazy T-SQL na
    /// vlastnim spojeni transakce, takze se s ni potvrdi nebo odvola vse, co na tom spojeni probehne.
    /// </summary>
    public class Database
    {
        private string strConnectionString;

        public Database(string strConnectionString)
        {
            this.strConnectionString = strConnectionString;
        }

        public string ConnectionString
        {
            get { return strConnectionString; }
        }

        public void BeginTrans(SqlConnection connection)
        {
            Execute(connection, "BEGIN TRANSACTION");
        }

        public void CommitTrans(SqlConnection connection)
        {
            Execute(connection, "COMMIT TRANSACTION");
        }

        public void Rollback(SqlConnection connection)
        {
            Execute(connection, "ROLLBACK TRANSACTION");
        }

        private static void Execute(SqlConnection connection, string strSQL)
        {
            using (SqlCommand command = new SqlCommand(strSQL, connection))
                command.ExecuteNonQuery();
        }
    }
}
