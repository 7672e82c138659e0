/*
 * Reads the current schema version of both databases and shows the update dialog. Each version
 * reader runs the stored procedure VersionBD on one of the configured connections. It takes the
 * Version value of the first row, drops a dot near its start and parses the rest as an integer. It
 * returns -1 when there is no row, when the value is null or when anything fails. getFrmUpdate
 * passes both versions to frmUpdate, shows it modally and reports whether the update did not
 * complete.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace LiveUpdate
{
    public class UpdateSql
    {
        public bool getFrmUpdate(int versionSeguimiento, int versionGenerica)
        {
            try
            {
                frmUpdate frm = new frmUpdate();
                frm.VersionSeguimiento = versionSeguimiento;
                frm.VersionGenerica = versionGenerica;
                frm.ShowDialog();
                // Returns true when the user cancelled or the update hit an error; either way the
                // caller should not treat the database as updated.
                return (frm.getCancel() || frm.Error);
            }
            catch (Exception e)
            {
                MyLog.getLog().Error(e.Message);
                // The exception is logged and then passed on to the caller.
                throw e;
            }
        }

        public int getVersionSeguimiento()
        {
            SqlDataReader reader = null;
            try
            {
                // Connection returns a new unopened connection, or null on failure. With null, the
                // Open call below throws and the catch returns -1.
                using (SqlConnection cnn = Configuracion.Connection)
                {
                    using (SqlCommand cmd = new SqlCommand())
                    { 
                        string version = null;
                        cnn.Open();
                        cmd.Connection = cnn;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandText = "VersionBD";
                        cmd.CommandTimeout = 90;

                        reader = cmd.ExecuteReader();
                        if (reader.Read())
                        {
                            if (!Convert.IsDBNull(reader["Version"]))
                            {
                                version = reader["Version"].ToString();
                                // LastIndexOfAny with start index 1 searches only positions 1 and
                                // 0, so only a dot there is removed. For example, "1.25" becomes
                                // "125" and parses to 125. With no dot in those positions the
                                // index is -1, Remove throws, and the catch shows the message and
                                // returns -1.
                                version = version.Remove(version.LastIndexOfAny(
                                new char[] { '.' }, 1), 1);
                            }
                        }

                        if (version != null)
                        {
                            return Convert.ToInt32(version);
                        }
                        // -1 is the shared "unknown" result for an empty result set or a null
                        // Version.
                        return -1;
                    }
                }
            }
            catch (Exception e)
            {
                MyLog.getLog().Error("Error:" + e.Message);
                // The failure is also shown to the user in a message box before -1 is returned.
                MessageBox.Show(e.Message, "UpdateSql->getVersionSql");
                return -1;
            }
        }

        public int getVersionGenerica()
        {
            SqlDataReader reader = null;
            try
            {
                // Runs the same steps as getVersionSeguimiento against the second database.
                using (SqlConnection cnn = Configuracion.ConnectionGenerica) 
                {
                    using (SqlCommand cmd = new SqlCommand())
                    {
                        string version = null;
                        cnn.Open();
                        cmd.Connection = cnn;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandText = "VersionBD";
                        cmd.CommandTimeout = 90;

                        reader = cmd.ExecuteReader();
                        if (reader.Read())
                        {
                            if (!Convert.IsDBNull(reader["Version"]))
                            {
                                version = reader["Version"].ToString();
                                version = version.Remove(version.LastIndexOfAny(
                                new char[] { '.' }, 1), 1);
                            }
                        }

                        if (version != null)
                        {
                            return Convert.ToInt32(version);
                        }
                        return -1;
                    }
                }
            }
            catch (Exception e)
            {
                MyLog.getLog().Error("Error:" + e.Message);
                MessageBox.Show(e.Message, "UpdateSql->getVersionSql");
                return -1;
            }
        }
    }
}
