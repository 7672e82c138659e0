/*
 * Finds .sql scripts in a folder whose names contain a category word, reads a version number from
 * each file name, and returns the scripts newer than the caller's current version as
 * AFileSqlUpdate objects of the matching subclass. Both public methods take the same path: list
 * the matching files, parse each name with getNroVersion, keep those above versionActual, and fill
 * in Version, NameFile and FullPath. The list comes back in the order GetFiles returns the files
 * and is not sorted here.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace LiveUpdate
{
    public static class FileSqlUpdateDA
    {
        /// <summary>
        /// The version is the second piece after splitting the name on '_' and '.', so
        /// "Generica_12.sql" gives "Generica", "12", "sql" and returns 12. If that piece is not an
        /// integer, Convert.ToInt32 throws. For example, "Generica.sql" yields "sql".
        /// </summary>
        private static int getNroVersion(String name) 
        {
            char[] delimitersFile = {'_','.'};
            String[] strKeyVersionArr = name.Split(delimitersFile);

            String strKeyVersion = strKeyVersionArr[1];

            return Convert.ToInt32(strKeyVersion);
        }

        public static List<AFileSqlUpdate> getFileSqlGenerica(String pathSqlScript, int versionActual) {
            List<AFileSqlUpdate> lstFileSqlUpdate = new List<AFileSqlUpdate>();
            DirectoryInfo dirSql = new DirectoryInfo(pathSqlScript);
            FileInfo[] fileSqls = dirSql.GetFiles("*Generica*.sql");
                        
            for (int i = 0; i < fileSqls.Length; i++)
            {
                FileInfo fileSql = fileSqls[i];
                FileSqlUpdateGenerica fileSqlUpdate = new FileSqlUpdateGenerica();
                
                int nroVersion = getNroVersion(fileSql.Name);
                                
                // The comparison is strict, so a script whose number equals versionActual counts
                // as already applied and is skipped.
                if (nroVersion > versionActual)
                {
                    fileSqlUpdate.Version = nroVersion;
                    fileSqlUpdate.NameFile = fileSql.Name;
                    fileSqlUpdate.FullPath = fileSql.FullName;

                    lstFileSqlUpdate.Add(fileSqlUpdate);
                }
            }

            return lstFileSqlUpdate;
        }

        /// <summary>
        /// This works like getFileSqlGenerica, but it matches names containing "Seguimiento" and
        /// builds FileSqlUpdateSeguimiento objects.
        /// </summary>
        public static List<AFileSqlUpdate> getFileSqlSeguimiento(String pathSqlScript, int versionActual)
        {
            List<AFileSqlUpdate> lstFileSqlUpdate = new List<AFileSqlUpdate>();
            DirectoryInfo dirSql = new DirectoryInfo(pathSqlScript);
            FileInfo[] fileSqls = dirSql.GetFiles("*Seguimiento*.sql");

            for (int i = 0; i < fileSqls.Length; i++)
            {
                FileInfo fileSql = fileSqls[i];
                FileSqlUpdateSeguimiento fileSqlUpdate = new FileSqlUpdateSeguimiento();

                int nroVersion = getNroVersion(fileSql.Name);

                if (nroVersion > versionActual)
                {
                    fileSqlUpdate.Version = nroVersion;
                    fileSqlUpdate.NameFile = fileSql.Name;
                    fileSqlUpdate.FullPath = fileSql.FullName;

                    lstFileSqlUpdate.Add(fileSqlUpdate);
                }
            }

            return lstFileSqlUpdate;
        }
    }
}
