/*
 * Represents one SQL update script file with a version number and applies it to the database.
 * ActualizarBD reads the file at FullPath, splits it into batches on lines that start with the
 * word go, and runs each batch through UtilSql, raising GenerateProgress before each one. It
 * expects UtilSql.SqlConn and UtilSql.SqlTran to be open already. On success it commits, on
 * failure it rolls back, and in both cases it disposes both objects and sets them to null.
 * CompareTo orders files by Version, so a sorted list runs scripts from the lowest version to the
 * highest.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using log4net;
namespace LiveUpdate
{
    public class FileSqlUpdate : IComparable<FileSqlUpdate>
    {
        private string _NameFile = "";
        private string _FullPath = "";
        /// <summary>
        /// This is the sort key used by CompareTo, so scripts with a lower Version come first.
        /// </summary>
        private int _Version = 0;

        public int Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        public string NameFile
        {
            get { return _NameFile; }
            set { _NameFile = value; }
        }

        public string FullPath
        {
            get { return _FullPath; }
            set { _FullPath = value; }
        }

        #region Construtor
        public FileSqlUpdate()
        {
            
        }
        #endregion

        #region Interface IComparable<FileSqlUpdate>
        public int CompareTo(FileSqlUpdate other)
        {
             // The result is negative when this script has the lower Version, so a list with
             // versions 3, 1 and 2 sorts to 1, 2, 3.
             return this.Version - other.Version;
        }
        #endregion

        /// <summary>
        /// totalScript is only passed through to every progress event. The method returns true
        /// after every batch has run and the transaction is committed, and any exception is logged
        /// and turned into false instead of being thrown.
        /// </summary>
        public bool ActualizarBD(int totalScript)
        {
            int progresso = 0;
            try
            {
                using (StreamReader sr = new StreamReader(_FullPath))
                {
                    
                    string lido = sr.ReadToEnd();                    

                    // A separator is the word "go" right after a line break, in any letter case. Each one
                    // becomes one marker string so that a single Split can find them all, whatever
                    // the line ending.
                    lido = lido.Replace("\rgo\r\n", "1478963214789632147896321");
                    lido = lido.Replace("\rgO\r\n", "1478963214789632147896321");
                    lido = lido.Replace("\rGo\r\n", "1478963214789632147896321");
                    lido = lido.Replace("\rGO\r\n", "1478963214789632147896321");

                    // This catches a go that is not followed by a line break, such as one at the
                    // end of the file or one before a space. The \b leaves words like goto alone,
                    // and the exact forms above have already been replaced along with their line
                    // break.
                    lido = Regex.Replace(lido, "\rgo\\b", "1478963214789632147896321", RegexOptions.IgnoreCase);

                    lido = lido.Replace("\ngo\r\n", "1478963214789632147896321");
                    lido = lido.Replace("\ngO\r\n", "1478963214789632147896321");
                    lido = lido.Replace("\nGo\r\n", "1478963214789632147896321");
                    lido = lido.Replace("\nGO\r\n", "1478963214789632147896321");

                    lido = Regex.Replace(lido, "\ngo\\b", "1478963214789632147896321", RegexOptions.IgnoreCase);

                    lido = lido.Replace("\r\ngo\r\n", "1478963214789632147896321");
                    lido = lido.Replace("\r\ngO\r\n", "1478963214789632147896321");
                    lido = lido.Replace("\r\nGo\r\n", "1478963214789632147896321");
                    lido = lido.Replace("\r\nGO\r\n", "1478963214789632147896321");

                    lido = Regex.Replace(lido, "\r\ngo\\b", "1478963214789632147896321", RegexOptions.IgnoreCase);

                    // Every "go" word that starts a line has become this marker, so splitting on it
                    // yields one batch per separator, and empty batches (like two separators in a
                    // row) are dropped.
                    string[] lines = lido.Split(new string[] { "1478963214789632147896321" }, StringSplitOptions.RemoveEmptyEntries);

                    // The first event reports progress 0 and the batch count before any batch
                    // runs.
                    GenerateProgressEventArgs e = new GenerateProgressEventArgs(totalScript, lines.GetLength(0), 0);
                    this.InvokeGenerateProgress(e);

                    foreach (string query in lines)
                    {
                        // progresso counts the batches already run, so with 3 batches the events
                        // carry 0, 0, 1 and 2 and never reach 3.
                        e = new GenerateProgressEventArgs(totalScript, lines.GetLength(0), progresso);
                        this.InvokeGenerateProgress(e);
                        progresso++;
                        MyLog.getLog().Debug(query);
                        // Each batch runs inside the shared UtilSql transaction, so nothing is
                        // kept until the Commit below.
                        UtilSql.ExecuteNonQueryWhitoutTrans(query);
                    }
                    UtilSql.SqlTran.Commit();
                    UtilSql.SqlConn.Close();
                    UtilSql.SqlTran.Dispose();
                    // With SqlTran and SqlConn cleared to null, the next script needs a new
                    // connection and transaction set up in UtilSql.
                    UtilSql.SqlTran = null;
                    UtilSql.SqlConn.Dispose();
                    UtilSql.SqlConn = null;
                }
                return true;
            }
            catch (Exception ex)
            {
                MyLog.getLog().Error(ex.Message);
                // The rollback happens only while the transaction still reports a connection, but
                // the cleanup below runs either way.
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

        /// <summary>
        /// The delegate used by the GenerateProgress event of this class
        /// </summary>
        public delegate void CopyProgressEventHandler(object sender, GenerateProgressEventArgs e);
        /// <summary>
        /// This event is raised before each batch of the script is executed
        /// </summary>
        public event FileSqlUpdate.CopyProgressEventHandler GenerateProgress;
        protected void InvokeGenerateProgress(GenerateProgressEventArgs e)
        {
            // With no subscribers the event is null, so this check makes progress reporting
            // optional.
            if (GenerateProgress != null)
            {
                GenerateProgress(this, e);
            }
        }
    }
}
