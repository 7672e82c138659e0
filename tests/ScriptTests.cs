using System.IO;
using LiveUpdate;
using Xunit;

[Collection("stubs")]
public class ScriptTests
{
    private static readonly string Seguimiento = Configuracion.ConnectionString;

    private static string Script(string text)
    {
        string path = Path.Combine(Stubs.Folder, Path.GetRandomFileName());
        File.WriteAllText(path, text);
        return path;
    }

    [Fact]
    public void SeguimientoScriptRunsEachGoBatchInOneTransaction()
    {
        Stubs.Sql(Seguimiento, "DROP TABLE IF EXISTS Lotes", "DROP TABLE IF EXISTS Roto");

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
        Assert.False(failing.ActualizarBD(1));
        Assert.Equal("0", Stubs.Sql(Seguimiento, "SELECT count(*) FROM sqlite_master WHERE name = 'Roto'"));
    }

    [Fact]
    public void FileSqlUpdateRunsOnTheCallersTransaction()
    {
        Stubs.Sql(Seguimiento, "DROP TABLE IF EXISTS Unix", "DROP TABLE IF EXISTS UnixRoto");

        UtilSql.SqlConn = Configuracion.Connection;
        UtilSql.SqlConn.Open();
        UtilSql.SqlTran = UtilSql.SqlConn.BeginTransaction();
        FileSqlUpdate ok = new FileSqlUpdate { FullPath = Script("CREATE TABLE Unix (x text,\ngoles text)\nGO\nINSERT INTO Unix VALUES ('a', 'b')\n") };
        Assert.True(ok.ActualizarBD(1));
        Assert.Null(UtilSql.SqlTran);
        Assert.Equal("1", Stubs.Sql(Seguimiento, "SELECT count(*) FROM Unix"));

        UtilSql.SqlConn = Configuracion.Connection;
        UtilSql.SqlConn.Open();
        UtilSql.SqlTran = UtilSql.SqlConn.BeginTransaction();
        FileSqlUpdate failing = new FileSqlUpdate { FullPath = Script("CREATE TABLE UnixRoto (x text)\ngo\nINSERT INTO NoExiste VALUES (1)\n") };
        Assert.False(failing.ActualizarBD(1));
        Assert.Equal("0", Stubs.Sql(Seguimiento, "SELECT count(*) FROM sqlite_master WHERE name = 'UnixRoto'"));
    }
}
