/*
 * Runs the service in debug mode against a temporary SQLite database and checks what it does at
 * start and stop through the event log, error.log, Console.Out and the communication center's
 * Running flag. Each test rewrites config.ini in the base folder before Start, so the service
 * reads that test's DB FILE entry. Wait polls a condition until it holds or about 30 seconds pass.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Mono.Data.Sqlite;
using Xunit;

namespace POPsService.Tests
{
    public class ServiceTests
    {
        static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// xUnit builds one class instance per test, so each test gets its own event log folder and
        /// database path.
        /// </summary>
        readonly string events = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        readonly string db = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");

        POPsService Start(string dbFile)
        {
            // Set before the service is built, so Mono's local event log writes its entries as
            // files under the events folder.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + events);
            // Only [DB] FILE is written, so any other key the service reads is absent.
            File.WriteAllText(Path.Combine(Folder, "config.ini"), "[DB]\nFILE=" + dbFile);
            var service = new POPsService();
            service.OnDebug();
            return service;
        }

        static void Wait(Func<bool> done)
        {
            // 300 tries of 100 ms give about 30 seconds. The assert checks once more, so a timeout
            // fails the test.
            for (int i = 0; i < 300 && !done(); i++)
                Thread.Sleep(100);
            Assert.True(done());
        }

        string Sql(string sql, string key = null)
        {
            using (var connection = new SqliteConnection("Data Source=" + db))
            using (var command = new SqliteCommand(sql, connection))
            {
                command.Parameters.AddWithValue("@key", key);
                connection.Open();
                return command.ExecuteScalar()?.ToString();
            }
        }

        /// <summary>
        /// Gives "" while the folder doesn't exist, which means nothing was logged.
        /// </summary>
        string EventLog() => Directory.Exists(events) ? string.Concat(Directory.GetFiles(Path.Combine(events, "Application"), "*.log").Select(File.ReadAllText)) : "";

        POPsService StartWithoutKey()
        {
            var service = Start(db);
            // Waits until the service has created the database file and its REGINFO table.
            Wait(() => File.Exists(db) && Sql("SELECT count(*) FROM sqlite_master WHERE name = 'REGINFO'") == "1");
            // Gives the service time to act on the empty table before the test looks at the logs.
            Thread.Sleep(1000);
            return service;
        }

        [Fact]
        public void StoredKeyIsRefusedInEventLog()
        {
            // Stores one key before start, so startup finds a key and then refuses it.
            Sql("CREATE TABLE REGINFO (PRODUCT_KEY TEXT); INSERT INTO REGINFO VALUES (@key)", "KEY-1");
            Start(db);
            Wait(() => EventLog().Contains("Cannot begin service work; key status: Invalid"));
            Assert.False(POPsAPI.Initializer.CommonucationCenter.Running);
        }

        [Fact]
        public void NoKeyLogsNothing()
        {
            StartWithoutKey();
            Assert.Equal("", EventLog());
            Assert.False(POPsAPI.Initializer.CommonucationCenter.Running);
        }

        [Fact]
        public void StopDisconnectsTheCenter()
        {
            var service = StartWithoutKey();
            // Starts the center by hand, so Stop has a running center to disconnect.
            POPsAPI.Initializer.CommonucationCenter.InitAsync(true);
            service.Stop();
            Assert.False(POPsAPI.Initializer.CommonucationCenter.Running);
        }

        [Fact]
        public void StartFailureGoesToErrorLogAndOnErrorLog()
        {
            var output = new StringWriter();
            var console = Console.Out;
            File.Delete(Path.Combine(Folder, "error.log"));
            Console.SetOut(output);
            try
            {
                // The database path lies in a folder that doesn't exist, so opening it fails
                // during start.
                Start(Path.Combine(events, "missing", "pos.db"));
                Wait(() => output.ToString().Contains("[POPs Service]"));
            }
            finally
            {
                // Puts the console back even when the wait fails.
                Console.SetOut(console);
            }
            // The console message must also appear in error.log. The file was deleted first, so
            // only this run's lines count.
            Assert.Contains(output.ToString().Trim(), File.ReadAllText(Path.Combine(Folder, "error.log")));
        }
    }
}
