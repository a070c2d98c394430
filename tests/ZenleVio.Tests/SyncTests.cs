using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using FSCommon;
using FSCommon.DB;
using Mono.Data.Sqlite;
using OracleServer;
using Xunit;
using ZenleVio.Update;

namespace ZenleVio.Tests
{
    /// <summary>
    /// Job 22: the sync copies the server's changed catalogue rows into the local database.
    /// </summary>
    public class SyncTests
    {
        [Fact]
        public void ChangedServerRowReachesTheLocalDatabaseStampedWithTheServersClock()
        {
            TestHost.NewDrawing();
            AppInstance.localdb = DBHandler.CreateDB();
            string before = Version();
            MakeServer("INSERT INTO BASE_DRAWING (DRAWING_ID, CATALOG_ID, DRAWING_VERSION, ISCURVER, FILE_CONTENT, DRAW_STYLE, IMG_NAME, SCALE_X, STATUS, TIME_STAMP) "
                + "VALUES ('DSYNC', 'C002', 2, 'Y', X'0102', 'VirticalView', 'SYNC001', 1.5, '0', '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "')");
            Server.ClockOffset = TimeSpan.FromHours(5);
            try
            {
                new UpdateDBData().BeginUpdate();
                Wait(() => Version() != before && !System.Windows.Forms.Application.OpenForms.OfType<FrmUpdateProcess>().Any(), false);

                DataRow row = AppInstance.localdb.Execute("SELECT * FROM BASE_DRAWING WHERE DRAWING_ID = 'DSYNC'").Tables[0].Rows.Cast<DataRow>().Single();
                Assert.Equal("SYNC001", row["IMG_NAME"]);
                Assert.Equal(1.5, Convert.ToDouble(row["SCALE_X"]));
                Assert.Equal(new byte[] { 1, 2 }, (byte[])row["FILE_CONTENT"]);
                // The new sync time is the server's clock (SYSTIMESTAMP), not this machine's.
                Assert.InRange(DateTime.Parse(Version()), Server.Now.AddMinutes(-2), Server.Now);
            }
            finally
            {
                Server.ClockOffset = TimeSpan.Zero;
                int n = 0;
                AppInstance.localdb.Execute("DELETE FROM BASE_DRAWING WHERE DRAWING_ID = 'DSYNC'; UPDATE VERSION SET DatabaseVer = '" + before + "'", ref n);
                File.Delete(Server.DataFile);
            }
        }

        [Fact]
        public void WithoutTheServerTheSyncTellsTheUserAndChangesNothing()
        {
            TestHost.NewDrawing();
            AppInstance.localdb = DBHandler.CreateDB();
            string before = Version();
            File.Delete(Server.DataFile);

            new UpdateDBData().BeginUpdate();
            Wait(() => TestHost.Dialogs.Count > 0, true);

            Assert.Equal(new[] { "提示" }, TestHost.Dialogs);
            Assert.Equal(before, Version());
        }

        /// <summary>The stored time of the last sync.</summary>
        private static string Version()
        {
            return AppInstance.localdb.Execute("SELECT DatabaseVer FROM VERSION").Tables[0].Rows[0][0].ToString();
        }

        /// <summary>A server holding the schema of its script and the given rows.</summary>
        private static void MakeServer(string rows)
        {
            File.Delete(Server.DataFile);
            string script = File.ReadAllText(Path.Combine(Utilities.GetDllPath(), "Resources", "Data", "oracleserver.sql"));
            using (SqliteConnection server = new SqliteConnection("Data Source=" + Server.DataFile))
            {
                server.Open();
                using (SqliteCommand command = server.CreateCommand())
                {
                    command.CommandText = script + ";" + rows;
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Lets the sync's thread run until done; with pump the test's timer closes the modal windows (message boxes,
        /// and the progress form too, so not while the sync should write).
        /// </summary>
        private static void Wait(Func<bool> done, bool pump)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "the sync did not finish");
                if (pump)
                {
                    System.Windows.Forms.Application.DoEvents();
                }
                Thread.Sleep(50);
            }
        }
    }
}
