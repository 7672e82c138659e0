/*
 * Checks how the FileSqlUpdate classes split a script file on GO lines and apply the batches. The
 * two database classes each open their own transaction and keep nothing when any batch fails.
 * FileSqlUpdate instead runs on the connection and transaction the caller leaves in UtilSql.
 * Scripts go to random files in Stubs.Folder, and the results are read back with Stubs.Sql.
 */
using System.IO;
using LiveUpdate;
using Xunit;

[Collection("stubs")]
public class ScriptTests
{
    /// <summary>
    /// The connection strings come from Configuracion, so the checks read the same databases the
    /// library writes.
    /// </summary>
    private static readonly string Seguimiento = Configuracion.ConnectionString;
    private static readonly string Generica = Configuracion.ConnectionStringGenerica;

    private static string Script(string text)
    {
        // A random name keeps each script apart from the others, and the folder is deleted
        // together with the fixture.
        string path = Path.Combine(Stubs.Folder, Path.GetRandomFileName());
        File.WriteAllText(path, text);
        return path;
    }

    [Fact]
    public void DatabaseScriptsRunEachGoBatchInOneTransaction()
    {
        // Dropping the tables first means the test starts from no tables, whatever ran before it.
        Stubs.Sql(Seguimiento, "DROP TABLE IF EXISTS Lotes", "DROP TABLE IF EXISTS Roto");

        // The separators are spelled go, Go and gO, so the split has to ignore case. One CREATE
        // and two INSERTs give the count of 2.
        FileSqlUpdateSeguimiento ok = new FileSqlUpdateSeguimiento
        {
            FullPath = Script("CREATE TABLE Lotes (x text)\r\ngo\r\nINSERT INTO Lotes VALUES ('a')\r\nGo\r\nINSERT INTO Lotes VALUES ('b')\r\ngO\r\n")
        };
        Assert.True(ok.ActualizarBD(1));
        Assert.Equal("2", Stubs.Sql(Seguimiento, "SELECT count(*) FROM Lotes"));

        FileSqlUpdateSeguimiento failing = new FileSqlUpdateSeguimiento
        {
            FullPath = Script("CREATE TABLE Roto (x text)\r\nGO\r\nINSERT INTO NoExiste VALUES (1)\r\n")
        };
        // The CREATE batch succeeds before the INSERT into a missing table fails. A count of 0 for
        // Roto therefore shows that the whole script was undone, not only the failing batch.
        Assert.False(failing.ActualizarBD(1));
        Assert.Equal("0", Stubs.Sql(Seguimiento, "SELECT count(*) FROM sqlite_master WHERE name = 'Roto'"));

        // LF line ends and a last GO with no line break after it, through each database's class.
        string lf = Script("DROP TABLE IF EXISTS Lf\nGO\nCREATE TABLE Lf (x text)\ngo\nINSERT INTO Lf VALUES ('a')\nGO");
        // The same file goes through both classes. Its last GO has no line break after it, so it
        // must still act as a separator. Each database ends with one row.
        Assert.True(new FileSqlUpdateSeguimiento { FullPath = lf }.ActualizarBD(1));
        Assert.True(new FileSqlUpdateGenerica { FullPath = lf }.ActualizarBD(1));
        Assert.Equal("1", Stubs.Sql(Seguimiento, "SELECT count(*) FROM Lf"));
        Assert.Equal("1", Stubs.Sql(Generica, "SELECT count(*) FROM Lf"));
    }

    [Fact]
    public void FileSqlUpdateRunsOnTheCallersTransaction()
    {
        Stubs.Sql(Seguimiento, "DROP TABLE IF EXISTS Unix", "DROP TABLE IF EXISTS UnixRoto");

        // FileSqlUpdate opens no connection of its own, so UtilSql.SqlConn must be open and
        // UtilSql.SqlTran begun before ActualizarBD runs.
        UtilSql.SqlConn = Configuracion.Connection;
        UtilSql.SqlConn.Open();
        UtilSql.SqlTran = UtilSql.SqlConn.BeginTransaction();
        // The column line goles starts with go, so only a whole GO line may split the script.
        FileSqlUpdate ok = new FileSqlUpdate { FullPath = Script("CREATE TABLE Unix (x text,\ngoles text)\nGO\nINSERT INTO Unix VALUES ('a', 'b')\n") };
        Assert.True(ok.ActualizarBD(1));
        // After success UtilSql.SqlTran is null, which is why the connection and transaction are
        // set up again before the second script.
        Assert.Null(UtilSql.SqlTran);
        Assert.Equal("1", Stubs.Sql(Seguimiento, "SELECT count(*) FROM Unix"));

        UtilSql.SqlConn = Configuracion.Connection;
        UtilSql.SqlConn.Open();
        UtilSql.SqlTran = UtilSql.SqlConn.BeginTransaction();
        FileSqlUpdate failing = new FileSqlUpdate { FullPath = Script("CREATE TABLE UnixRoto (x text)\ngo\nINSERT INTO NoExiste VALUES (1)\n") };
        Assert.False(failing.ActualizarBD(1));
        // The caller's transaction also undoes the earlier CREATE when a later batch fails.
        Assert.Equal("0", Stubs.Sql(Seguimiento, "SELECT count(*) FROM sqlite_master WHERE name = 'UnixRoto'"));
    }
}
