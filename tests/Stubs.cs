using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// Starts the stand-ins of stubs/ for the tests of the "stubs" collection, which run one at a time,
// and stops them after.
public class Stubs : IDisposable
{
    public const int SqlPort = 14331;
    public const int WebPort = 18081;

    /// <summary>The tests' own temp folder, deleted when they end.</summary>
    public static readonly string Folder = Path.Combine(Path.GetTempPath(), "liveupdate-tests-" + Guid.NewGuid().ToString("N"));

    /// <summary>The folder that the update web stand-in serves.</summary>
    public static readonly string Web = Path.Combine(Folder, "web");

    private readonly Process _sql;
    private readonly Process _web;

    public Stubs()
    {
        Directory.CreateDirectory(Web);
        _sql = Start("sqlserver.py", SqlPort, Path.Combine(Folder, "data"));
        _web = Start("updateserver.py", WebPort, Web);
    }

    public static string StubsFolder
    {
        get { return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs")); }
    }

    private static Process Start(string stub, int port, string folder)
    {
        Process process = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(StubsFolder, stub) + "\" " + port + " \"" + folder + "\"")
        {
            UseShellExecute = false
        });
        for (int tries = 0; tries < 100; tries++)
        {
            try
            {
                using (new TcpClient("127.0.0.1", port))
                {
                    return process;
                }
            }
            catch (SocketException)
            {
                Thread.Sleep(100);
            }
        }
        throw new Exception(stub + " did not start");
    }

    /// <summary>Runs constant SQL statements on a database of the stand-in and returns the first value of the last one.</summary>
    public static object Sql(string connectionString, params string[] statements)
    {
        using (SqlConnection connection = new SqlConnection(connectionString))
        {
            connection.Open();
            object value = null;
            foreach (string statement in statements)
            {
                value = new SqlCommand(statement, connection).ExecuteScalar();
            }
            return value;
        }
    }

    public void Dispose()
    {
        foreach (Process stub in new[] { _sql, _web })
        {
            stub.Kill();
            stub.WaitForExit();
        }
        Directory.Delete(Folder, true);
    }
}

[CollectionDefinition("stubs")]
public class StubsCollection : ICollectionFixture<Stubs>
{
}
