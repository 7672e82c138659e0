/*
 * Checks UpdateSql end to end. It reads each database's version from its VersionBD view, where
 * '1.5' gives 15 and '2.1' gives 21. It also shows the update dialog, which applies pending
 * scripts from the Sqls folder. The dialog tests write the scripts and call getFrmUpdate with both
 * versions at 10, while a Windows Forms timer presses one button. The result is true for btnCancel
 * and false once btnOk has applied the scripts. Private static fields of Configuracion are swapped
 * by reflection to try connection strings that cannot be parsed.
 */
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using LiveUpdate;
using Xunit;

[Collection("stubs")]
public class UpdateSqlTests
{
    private static readonly string Seguimiento = Configuracion.ConnectionString;
    private static readonly string Generica = Configuracion.ConnectionStringGenerica;

    [Fact]
    public void ReadsEachDatabaseVersionThroughVersionBD()
    {
        // The two views hold different values, so reading the wrong database would show.
        Stubs.Sql(Seguimiento, "DROP VIEW IF EXISTS VersionBD", "CREATE VIEW VersionBD AS SELECT '1.5' AS Version");
        Stubs.Sql(Generica, "DROP VIEW IF EXISTS VersionBD", "CREATE VIEW VersionBD AS SELECT '2.1' AS Version");

        Assert.Equal(15, new UpdateSql().getVersionSeguimiento());
        Assert.Equal(21, new UpdateSql().getVersionGenerica());

        // A first access with a connection string that is not one is logged and gives no connection.
        SetField("_connection", null);
        SetField("_connectionGenerica", null);
        SetField("_connectionString", "no es una cadena");
        SetField("_connectionStringGenerica", "no es una cadena");
        try
        {
            Assert.Null(Configuracion.Connection);
            Assert.Null(Configuracion.ConnectionGenerica);
        }
        finally
        {
            // The strings are restored in finally, so later tests that read the same static fields
            // still reach the databases even when an assertion above fails.
            SetField("_connectionString", Seguimiento);
            SetField("_connectionStringGenerica", Generica);
        }
    }

    [Fact]
    public void AceptarAppliesOnlyTheNewerScriptsInNumberOrderToTheirOwnDatabase()
    {
        WritePendingScripts();

        // btnOk gives false, meaning neither cancelled nor failed.
        Assert.False(ShowUpdateDialog("btnOk"));

        // Seguimiento_11 creates Pasos and Seguimiento_12 inserts into it and sets the view to
        // 1.2, so reaching 12 needs both scripts to run in that order.
        Assert.Equal(12, new UpdateSql().getVersionSeguimiento());
        Assert.Equal(11, new UpdateSql().getVersionGenerica());
        // The result "11,12" shows numeric order, even though Seguimiento_12 was written to disk
        // before Seguimiento_11.
        Assert.Equal("11,12", Stubs.Sql(Seguimiento, "SELECT group_concat(Script) FROM Pasos"));
        // Viejo is missing, so Seguimiento_10 was skipped as not newer than 10. Generica is
        // missing here, so Generica_11 did not run on Seguimiento.
        Assert.Equal("0", Stubs.Sql(Seguimiento, "SELECT count(*) FROM sqlite_master WHERE name IN ('Viejo', 'Generica')"));
        Assert.Equal("1", Stubs.Sql(Generica, "SELECT count(*) FROM sqlite_master WHERE name = 'Generica'"));
    }

    [Fact]
    public void CancelarAppliesNothing()
    {
        WritePendingScripts();

        // btnCancel gives true and leaves the version at 10 with no Generica table.
        Assert.True(ShowUpdateDialog("btnCancel"));

        Assert.Equal(10, new UpdateSql().getVersionSeguimiento());
        Assert.Equal("0", Stubs.Sql(Generica, "SELECT count(*) FROM sqlite_master WHERE name = 'Generica'"));
    }

    private static void SetField(string name, object value)
    {
        // GetField returns null for an unknown name, so a misspelt field fails the test with
        // NullReferenceException.
        typeof(Configuracion).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
    }

    // Both databases at version 1.0 (10); Seguimiento_10 is not newer, 11 and 12 are, and 12 needs 11.
    private static void WritePendingScripts()
    {
        // Both databases are set back to version 1.0 and lose the tables the scripts create, so
        // each dialog test starts the same.
        foreach (string db in new[] { Seguimiento, Generica })
        {
            Stubs.Sql(db, "DROP TABLE IF EXISTS Pasos", "DROP TABLE IF EXISTS Generica",
                "DROP VIEW IF EXISTS VersionBD", "CREATE VIEW VersionBD AS SELECT '1.0' AS Version");
        }
        // Deleting the Sqls folder first removes the scripts left by the other dialog test.
        string dir = Path.Combine(Configuracion.getAppPath(), "Sqls");
        if (Directory.Exists(dir))
        {
            Directory.Delete(dir, true);
        }
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "Seguimiento_10.sql"), "CREATE TABLE Viejo (x text)\r\n");
        File.WriteAllText(Path.Combine(dir, "Seguimiento_12.sql"),
            "INSERT INTO Pasos VALUES ('12')\r\nGO\r\nDROP VIEW VersionBD\r\nGO\r\nCREATE VIEW VersionBD AS SELECT '1.2' AS Version\r\n");
        File.WriteAllText(Path.Combine(dir, "Seguimiento_11.sql"),
            "CREATE TABLE Pasos (Script text)\r\nGO\r\nINSERT INTO Pasos VALUES ('11')\r\n");
        // Its second batch holds two statements joined by a semicolon and is sent as one batch.
        File.WriteAllText(Path.Combine(dir, "Generica_11.sql"),
            "CREATE TABLE Generica (x text)\r\nGO\r\nDROP VIEW VersionBD; CREATE VIEW VersionBD AS SELECT '1.1' AS Version\r\n");
    }

    // Shows the update dialog as a host does and presses one of its buttons once it is open.
    private static bool ShowUpdateDialog(string button)
    {
        // getFrmUpdate does not return while the dialog is open, so the click has to come from a
        // Windows Forms timer whose Tick runs on the dialog's message loop.
        using (Timer timer = new Timer { Interval = 200 })
        {
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form is frmUpdate)
                    {
                        // The timer stops before the click, so the button is pressed only once.
                        timer.Stop();
                        ((Button)form.Controls[button]).PerformClick();
                        return;
                    }
                }
            };
            timer.Start();
            // Both versions are passed as 10 to match the 1.0 written into the views.
            return new UpdateSql().getFrmUpdate(10, 10);
        }
    }
}
