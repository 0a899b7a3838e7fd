/*
 * Holds one SqlConnection for the life of a database transaction. The constructor opens the
 * connection and begins the transaction through the Database object, and the State field records
 * whether it is still running. Commit ends it through Database.CommitTrans. Dispose rolls back
 * anything still running and then releases the connection, so work is kept only if Commit is
 * called before Dispose. Code in the same assembly reads Connection to run its commands inside the
 * transaction.
 */
using System;
using System.Data.SqlClient;



namespace ME.SQL
{
    public class Transaction
        : IDisposable
    {
        /// <summary>
        /// Commit and Rollback go ahead only in Running; Dispose always ends in None.
        /// </summary>
        enum State
        {
            None = 0,
            Running = 1,
            Committed = 2,
            RolledBack = 3,
        }

        private Database database;

        /// <summary>
        /// Becomes null once Dispose has run, so callers must not keep it past the Transaction's
        /// lifetime.
        /// </summary>
        internal SqlConnection Connection
        {
            get { return connection; }
        }
        private SqlConnection connection = null;

        private State state = State.None;

        /// <summary>
        /// The transaction is already running when the constructor returns. If opening or beginning
        /// throws, no instance exists to dispose, so the connection is disposed here.
        /// </summary>
        public Transaction(Database database)
        {
            this.database = database;
            try
            {
                Begin();
            }
            catch (Exception)
            {
                // Begin sets Running only as its last step, so after a failure the state is still
                // None. Dispose then skips the rollback and only disposes whatever connection was
                // created.
                Dispose();
                throw;
            }
        }


        #region IDisposable Members

        /// <summary>
        /// The finally block disposes the connection even if the rollback throws, and that
        /// exception still reaches the caller. A second call finds state None and connection null,
        /// so it does nothing.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (state == State.Running)
                    Rollback();
            }
            finally
            {
                if (connection != null)
                {
                    connection.Dispose();
                    connection = null;
                }

                state = State.None;
            }
        }

        #endregion

        /// <summary>
        /// The guards stop a second connection from replacing one still held. State becomes Running
        /// only after BeginTrans returns, so a failed begin never looks like a live transaction.
        /// </summary>
        private void Begin()
        {
            if (state == State.Running)
                throw new Exception("Volán Begin na již běžící transakci");

            if (connection != null)
                throw new Exception("Transaction - jiný problém");

            connection = new SqlConnection(database.ConnectionString);
            connection.Open();
            
            database.BeginTrans(connection);

            state = State.Running;
        }

        /// <summary>
        /// Setting Committed stops Dispose from rolling back. A second Commit throws because the
        /// state is no longer Running.
        /// </summary>
        public void Commit()
        {
            if (state != State.Running || connection == null)
                throw new Exception("Není co commitovat, transakce neběží");

            database.CommitTrans(connection);

            state = State.Committed;
        }

        /// <summary>
        /// Called only from Dispose, and only when the state is Running.
        /// </summary>
        private void Rollback()
        {
            if (state != State.Running || connection == null)
                throw new Exception("Není co commitovat, transakce neběží");

            database.Rollback(connection);

            state = State.RolledBack;
        }

        /// <summary>
        /// Opens a connection only when none is held. If opening fails, the field is reset to null
        /// so a later call can try again.
        /// </summary>
        private void OpenConnection()
        {
            if (connection == null)
            {
                try
                {
                    connection = new SqlConnection(database.ConnectionString);
                    connection.Open();
                }
                catch (Exception E)
                { 
                    connection = null;
                    throw E;
                }
            }                
        }
    }
}
