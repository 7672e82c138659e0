/*
 * Runs one SQL script file against the second database. The file text is split into batches at GO
 * separator lines, and each batch runs through UtilSql.ExecuteNonQueryGenerica on its shared
 * static connection and transaction. All batches of the file go into that single transaction,
 * which is committed at the end. The static connection and transaction are then closed and reset
 * to null, so the next file starts a new pair. A failure rolls back, resets the same state and
 * returns false, and progress events are raised before each batch.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace LiveUpdate
{
    public class FileSqlUpdateGenerica:AFileSqlUpdate
    {

        public override bool ActualizarBD(int totalScript)
        {
            try
            {   
                int count = 0;
                using (StreamReader sr = new StreamReader(this.FullPath))
                {
                    string buffer = sr.ReadToEnd();
                    // Each GO line is replaced by a marker string that the split below cuts on.
                    // The \n forms run before the \r\n forms, so they take a CRLF-terminated GO
                    // line and leave the preceding \r at the end of the earlier batch.
                    buffer = buffer.Replace("\rgo\r\n", "1478963214789632147896321");
                    buffer = buffer.Replace("\rgO\r\n", "1478963214789632147896321");
                    buffer = buffer.Replace("\rGo\r\n", "1478963214789632147896321");
                    buffer = buffer.Replace("\rGO\r\n", "1478963214789632147896321");
                    buffer = buffer.Replace("\ngo\r\n", "1478963214789632147896321");
                    buffer = buffer.Replace("\ngO\r\n", "1478963214789632147896321");
                    buffer = buffer.Replace("\nGo\r\n", "1478963214789632147896321");
                    buffer = buffer.Replace("\nGO\r\n", "1478963214789632147896321");
                    buffer = buffer.Replace("\r\ngo\r\n", "1478963214789632147896321");
                    buffer = buffer.Replace("\r\ngO\r\n", "1478963214789632147896321");
                    buffer = buffer.Replace("\r\nGo\r\n", "1478963214789632147896321");
                    buffer = buffer.Replace("\r\nGO\r\n", "1478963214789632147896321");
                    // Catches a GO at the start of a line in any letter case when it is not
                    // followed by CRLF, for example at the end of the file or before spaces. The
                    // \b keeps words such as GOTO from matching.
                    buffer = Regex.Replace(buffer, "\ngo\\b", "1478963214789632147896321", RegexOptions.IgnoreCase);
                    // RemoveEmptyEntries drops the empty piece between two adjacent separators.
                    // For example, "A\r\nGO\r\nB" gives the two batches "A\r" and "B".
                    string[] sqls = buffer.Split(
                        new string[] { "1478963214789632147896321" }, 
                        StringSplitOptions.RemoveEmptyEntries);
                    // The first report uses 0 as the processed count, so listeners can reset
                    // before any batch runs.
                    GenerateProgressEventArgs e = new GenerateProgressEventArgs(totalScript, sqls.GetLength(0), 0);
                    InvokeGenerateProgress(e);
                    
                    foreach(string sql in sqls) 
                    {                       
                        // count is reported before it is incremented, so for n batches the values
                        // sent are 0 to n-1.
                        e = new GenerateProgressEventArgs(totalScript, sqls.GetLength(0), count);
                        InvokeGenerateProgress(e);                       
                        count++;                        
                        MyLog.getLog().Debug(sql);
                        UtilSql.ExecuteNonQueryGenerica(sql);                        
                    }
                    // Commit and reset belong together: if SqlConn or SqlTran were left set, the
                    // next file's batches would reuse this finished transaction.
                    UtilSql.SqlTran.Commit();
                    UtilSql.SqlConn.Close();
                    UtilSql.SqlTran.Dispose();
                    UtilSql.SqlTran = null;
                    UtilSql.SqlConn.Dispose();
                    UtilSql.SqlConn = null;                    
                }                
                return true;
            }
            catch (Exception e)
            {
                MyLog.getLog().Error(e.Message);
                // SqlTransaction.Connection becomes null once the transaction has completed, so a
                // rollback is tried only while it is still live.
                if (UtilSql.SqlTran.Connection != null)
                {
                    UtilSql.SqlTran.Rollback();
                }
                UtilSql.SqlConn.Close();
                UtilSql.SqlTran.Dispose();
                UtilSql.SqlTran = null;
                UtilSql.SqlConn.Dispose();
                UtilSql.SqlConn = null;
                return false;
            }
        }       
    }
}
