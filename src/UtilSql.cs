/*
 * Holds one static SqlConnection and one static SqlTransaction, shared by every caller, and runs
 * SQL text on them. Each Execute method opens a connection only when the static field is null.
 * Whichever database was opened first therefore stays in use until a caller sets SqlConn back to
 * null. The two transactional methods likewise begin a transaction only when none is held.
 * Committing, closing and resetting both fields is left to the caller, as FileSqlUpdateGenerica
 * does after each file.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace LiveUpdate
{
    public static class UtilSql
    {
        private static SqlTransaction sqlTran = null;

        public static SqlTransaction SqlTran
        {
            get { return UtilSql.sqlTran; }
            set { UtilSql.sqlTran = value; }
        }

        private static SqlConnection sqlConn = null;

        public static SqlConnection SqlConn
        {
            get { return UtilSql.sqlConn; }
            set { UtilSql.sqlConn = value; }
        }

        public static int ExecuteNonQueryWhitoutTrans(String sql)
        {
            try
            {
                // Opens the first database's connection on first use. If a connection is already
                // held, it is reused whatever database it points at.
                if (sqlConn == null)
                {
                    sqlConn = Configuracion.Connection;
                    if (sqlConn.State == ConnectionState.Closed)
                    {
                        sqlConn.Open();
                    }
                }
                // The command joins whatever transaction is currently held, or none when sqlTran
                // is null.
                SqlCommand myCommand = new SqlCommand(sql, sqlConn, sqlTran);
                int rows = myCommand.ExecuteNonQuery();                
                return rows;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static int ExecuteNonQuerySeguimiento(String sql)
        {
            try
            {
                if (sqlConn == null)
                {
                    sqlConn = Configuracion.Connection;
                    if (sqlConn.State == ConnectionState.Closed)
                    {
                        sqlConn.Open();
                    }
                }
                // One transaction spans every call until a caller commits it and clears SqlTran.
                if (sqlTran == null)
                {
                    sqlTran = sqlConn.BeginTransaction();
                }
                SqlCommand myCommand = new SqlCommand(sql, sqlConn, sqlTran);
                int rows = myCommand.ExecuteNonQuery();                                
                return rows;
            }
            catch (Exception e)
            {
                // Both the error message and the SQL text that failed are logged before the
                // exception is passed on.
                MyLog.getLog().Error(e.Message);
                MyLog.getLog().Error(sql);
                throw e;
            }
        }

        public static int ExecuteNonQueryGenerica(String sql)
        {
            try
            {
                if (sqlConn == null)
                {
                    // Uses the same first-use setup as the other methods, but with the second
                    // database's connection string.
                    sqlConn = Configuracion.ConnectionGenerica;
                    if (sqlConn.State == ConnectionState.Closed)
                    {
                        sqlConn.Open();
                    }
                }
                if (sqlTran == null)
                {
                    sqlTran = sqlConn.BeginTransaction();
                }
                SqlCommand myCommand = new SqlCommand(sql, sqlConn, sqlTran);
                int rows = myCommand.ExecuteNonQuery();                                    
                return rows;
            }
            catch (Exception e)
            {
                MyLog.getLog().Error(e.Message);
                MyLog.getLog().Error(sql);
                throw e;
            }
        }    
    }
}
