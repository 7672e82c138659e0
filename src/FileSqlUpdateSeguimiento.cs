/*
 * Runs one SQL script file through UtilSql's shared connection and transaction. It splits the text
 * into batches at GO separator lines and executes the batches in order, raising a progress event
 * before each one. If every batch succeeds it commits and returns true. On any exception it logs
 * the message, rolls back when the transaction still has a connection, and returns false. Either
 * way it closes and disposes the shared connection and transaction and sets both to null.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace LiveUpdate
{
    public class FileSqlUpdateSeguimiento : AFileSqlUpdate
    {
        public override bool ActualizarBD(int totalScript)
        {
            try
            {
                int procesados = 0;

                String strScript = "";
                using (StreamReader sr = new StreamReader(FullPath))
                {
                    strScript = sr.ReadToEnd();
                    
                    // Each case spelling of GO is swapped for the marker string when it stands on
                    // its own line, preceded by \r, \n or \r\n and followed by \r\n.
                    strScript = strScript.Replace("\rgo\r\n", "1478963214789632147896321");
                    strScript = strScript.Replace("\rgO\r\n", "1478963214789632147896321");
                    strScript = strScript.Replace("\rGo\r\n", "1478963214789632147896321");
                    strScript = strScript.Replace("\rGO\r\n", "1478963214789632147896321");

                    strScript = strScript.Replace("\ngo\r\n", "1478963214789632147896321");
                    strScript = strScript.Replace("\ngO\r\n", "1478963214789632147896321");
                    strScript = strScript.Replace("\nGo\r\n", "1478963214789632147896321");
                    strScript = strScript.Replace("\nGO\r\n", "1478963214789632147896321");

                    strScript = strScript.Replace("\r\ngo\r\n", "1478963214789632147896321");
                    strScript = strScript.Replace("\r\ngO\r\n", "1478963214789632147896321");
                    strScript = strScript.Replace("\r\nGo\r\n", "1478963214789632147896321");
                    strScript = strScript.Replace("\r\nGO\r\n", "1478963214789632147896321");
                    // This catch-all regex also handles a GO after \n that is followed by any
                    // non-word character or by the end of the text, such as a final "GO" with no
                    // line break after it.
                    strScript = Regex.Replace(strScript, "\ngo\\b", "1478963214789632147896321", RegexOptions.IgnoreCase);

                    String[] delimiters = { "1478963214789632147896321" };
                    // RemoveEmptyEntries drops empty pieces, such as the one left after a trailing
                    // GO, so no blank batch is sent to the database.
                    string[] arrayScript = strScript.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);

                    // An initial event reports 0 processed before any batch runs. totalScript is
                    // passed through unchanged, and the batch count becomes TotalCampos.
                    GenerateProgressEventArgs progreso = new 
                        GenerateProgressEventArgs(totalScript, arrayScript.GetLength(0), 0);
                    InvokeGenerateProgress(progreso);

                    foreach (String scriptLine in arrayScript)
                    {
                        // Progress is raised before the batch executes, so it counts only the
                        // batches finished earlier. With 3 batches, the events report 0, 0, 1 and
                        // 2, and none reports 3.
                        progreso = new GenerateProgressEventArgs(totalScript, arrayScript.GetLength(0), procesados);
                        InvokeGenerateProgress(progreso);
                        procesados++;

                        MyLog.getLog().Debug(scriptLine);
                        UtilSql.ExecuteNonQuerySeguimiento(scriptLine);
                    }

                    // The commit comes only after every batch has run, so a failing batch leaves
                    // the earlier batches of this file uncommitted and they reach the rollback in
                    // the catch.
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
                // The rollback is attempted only while the transaction still reports a connection.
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
