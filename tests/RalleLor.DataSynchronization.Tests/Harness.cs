using System.Diagnostics;
using MySqlConnector;
using Xunit;

// The service keeps its settings in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalleLor.DataSynchronization.Tests
{
    /// <summary>
    /// Runs the service as Program does, against the MariaDB that scripts/mariadb.sh starts.
    /// </summary>
    public static class Harness
    {
        public const string Account = "Uid=rallelor;Pwd=rallelor;SslMode=None";
        static readonly string Root = FindRoot(AppContext.BaseDirectory);

        static string FindRoot(string dir) =>
            File.Exists(Path.Combine(dir, "scripts", "mariadb.sh")) ? dir : FindRoot(Path.GetDirectoryName(dir)!);

        /// <summary>Recreates tollserver, lane1, lane2 and plaza1 from the schema.</summary>
        public static void ResetDatabases()
        {
            using var script = Process.Start(new ProcessStartInfo("bash", Path.Combine(Root, "scripts", "mariadb.sh")) { RedirectStandardOutput = true })!;
            script.StandardOutput.ReadToEnd();
            script.WaitForExit();
            Assert.Equal(0, script.ExitCode);
        }

        public static string Connection(string database) => "Server=127.0.0.1;Port=3306;Database=" + database + ";" + Account;

        public static void Sql(string database, string sql)
        {
            using var con = new MySqlConnection(Connection(database));
            con.Open();
            new MySqlCommand(sql, con).ExecuteNonQuery();
        }

        public static long Count(string database, string from) =>
            Convert.ToInt64(Scalar(database, "SELECT COUNT(*) FROM " + from));

        public static object? Scalar(string database, string sql)
        {
            using var con = new MySqlConnection(Connection(database));
            con.Open();
            return new MySqlCommand(sql, con).ExecuteScalar();
        }

        /// <summary>
        /// Starts the host from Program.CreateHostBuilder with the settings given as arguments,
        /// waits until <paramref name="until"/> holds (30 s at most), stops it and returns the log.
        /// </summary>
        public static string RunService(Func<string, bool> until, params string[] settings)
        {
            string drive = "logs-" + Guid.NewGuid().ToString("N") + "/";
            // A short PlazaQCTUrl leaves the last run's value in place; a new process starts at "0".
            ConfigHelper.Config.PlazaQCTUrl = "0";
            using var host = Program.CreateHostBuilder(settings.Prepend("--Drive=" + drive).ToArray()).Build();
            host.StartAsync().Wait();
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed < TimeSpan.FromSeconds(30) && !until(ReadLog(drive)))
            {
                Thread.Sleep(100);
            }
            host.StopAsync().Wait();
            return ReadLog(drive);
        }

        static string ReadLog(string drive)
        {
            string folder = drive + "BelroTo/Log/ServerDataSynchronization";
            return Directory.Exists(folder) ? string.Concat(Directory.GetFiles(folder, "*.txt", SearchOption.AllDirectories).Select(File.ReadAllText)) : "";
        }
    }
}
