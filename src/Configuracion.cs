/*
 * Supplies the connection strings for two databases, read from the application settings, and hands
 * out SqlConnection objects built from them. Each string is read once through a shared
 * AppSettingsReader and cached in a static field. The Connection and ConnectionGenerica getters
 * build a new, unopened connection on every call and keep only the latest one in a static field.
 * UpdateSql and UtilSql open the connections they receive. The application path is also cached on
 * the first request.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;

namespace LiveUpdate
{
    public class Configuracion
    {
        private static AppSettingsReader _confReader = null;
        private static String _connectionString = null;
        private static String _connectionStringGenerica = null;
        private static String _AppPath = null;
        private static SqlConnection _connection = null;
        private static SqlConnection _connectionGenerica = null;

        /// <summary>
        /// Creates the settings reader on first use. Every getter below calls this first, so
        /// _confReader is never null when they read from it.
        /// </summary>
        private static void confReader()
        {
            if (_confReader == null)
            {
                _confReader = new AppSettingsReader();
            }
        }
  
        /// <summary>
        /// Conecction String a la base de data
        /// </summary>
        public static String ConnectionString
        {
            get
            {
                confReader();
                // The value is cached after the first read, so later edits to the settings are not
                // seen. A missing key makes the reader throw, and this getter does not catch it.
                if (_connectionString == null)
                {
                    _connectionString = (string)_confReader.GetValue("connectionString", typeof(string));
                }
                return _connectionString;
            }
        }

        /// <summary>
        /// Conecction String a la base de data
        /// </summary>
        public static String ConnectionStringGenerica
        {
            get
            {
                confReader();
                if (_connectionStringGenerica == null)
                {
                    _connectionStringGenerica = (string)_confReader.GetValue("connectionStringGenerica", typeof(string));
                }
                return _connectionStringGenerica;
            }
        }

        public static SqlConnection Connection
        {
            get
            {
                try
                {
                    confReader();
                    // Builds a new connection object on every call and returns it unopened. The
                    // field is overwritten each time, so it holds only the most recent connection.
                    _connection = new SqlConnection(ConnectionString);
                    return _connection;
                }
                catch (Exception e)
                {
                    // Any failure, including a missing setting, is logged and turned into a null
                    // return, so callers must handle null.
                    MyLog.getLog().Error("Configuracion.Connection() " + e.Message);
                    if (_connection != null)
                    {
                        if (_connection.State == ConnectionState.Open)
                        {
                            _connection.Close();
                        }
                        _connection.Dispose();
                    }
                    _connection = null;
                    return null;
                }
            }
        }

        public static SqlConnection ConnectionGenerica
        {
            get
            {
                try
                {
                    confReader();
                    // Follows the same pattern as Connection, but uses the second database's
                    // connection string.
                    _connectionGenerica = new SqlConnection(ConnectionStringGenerica);
                    return _connectionGenerica;
                }
                catch (Exception e)
                {
                    MyLog.getLog().Error("Configuracion.ConnectionGenerica() " + e.Message);
                    if (_connectionGenerica != null)
                    {
                        if (_connectionGenerica.State == ConnectionState.Open)
                        {
                            _connectionGenerica.Close();
                        }
                        _connectionGenerica.Dispose();
                    }
                    _connectionGenerica = null;
                    return null;
                }
            }
        }

        /// <summary>
        /// Directoery Path de la App
        /// </summary>
        public static String getAppPath()
        {
            // The working directory is captured on the first call, so later changes to the current
            // directory do not affect the result.
            if (_AppPath == null)
            {
                _AppPath = System.Environment.CurrentDirectory;
            }
            return _AppPath;
        }
    }
}
