using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using CZStudio.CommonLibrary.DataBaseService;
using FSCommon;
using FSCommon.DB;
using Mono.Data.Sqlite;
using OracleServer;
using WebApi;
using Xunit;
using ZenleVio.Update;

namespace ZenleVio.Tests
{
    /// <summary>
    /// Job 22: the sync copies the server's changed catalogue rows into the local database.
    /// </summary>
    public class SyncTests : IDisposable
    {
        private readonly WebApiServer service = new WebApiServer();

        /// <summary>The sync runs only when the maker's service (or any network) answers: its stand-in is started.</summary>
        public SyncTests()
        {
            service.Start(new Uri(AppInstance.SaveDataUrl).GetLeftPart(UriPartial.Authority));
        }

        public void Dispose()
        {
            service.Stop();
        }

        /// <summary>
        /// Job 22: a new server row is inserted locally, a changed one updates its local row, and one marked deleted
        /// (STATUS 9) removes it; the new sync time is the server's clock (SYSTIMESTAMP), not this machine's. A sync whose
        /// progress form the user closes keeps nothing (slip: it hung, or committed without the remaining tables).
        /// </summary>
        [Fact]
        public void ChangedServerRowsReachTheLocalDatabaseStampedWithTheServersClock()
        {
            TestHost.NewDrawing();
            AppInstance.localdb = DBHandler.CreateDB();
            string before = Version();
            int n = 0;
            AppInstance.localdb.Execute("INSERT INTO BASE_DRAWING (DRAWING_ID, TITLE, STATUS) VALUES ('DSYNC2', '旧', '0'), ('DSYNC3', '旧', '0')", ref n);
            MakeServer("INSERT INTO BASE_DRAWING (DRAWING_ID, CATALOG_ID, DRAWING_VERSION, ISCURVER, FILE_CONTENT, DRAW_STYLE, IMG_NAME, TITLE, SCALE_X, STATUS, TIME_STAMP) VALUES "
                + "('DSYNC', 'C002', 2, 'Y', X'0102', 'VirticalView', 'SYNC001', '新', 1.5, '0', datetime('now', 'localtime')), "
                + "('DSYNC2', 'C002', 2, 'Y', X'03', 'VirticalView', 'SYNC002', '改', 1, '0', datetime('now', 'localtime')), "
                + "('DSYNC3', 'C002', 2, 'Y', X'04', 'VirticalView', 'SYNC003', '删', 1, '9', datetime('now', 'localtime')), "
                + "('DSYNC4', 'C002', 1, 'Y', NULL, 'VirticalView', 'SYNC004', '无图', 1, '0', datetime('now', 'localtime')), "
                + string.Join(", ", Enumerable.Range(0, 1000).Select(i => "('FSYNC" + i + "', 'C002', 1, 'Y', NULL, 'VirticalView', 'F', 'F', 1, '0', datetime('now', 'localtime'))")));
            Server.ClockOffset = TimeSpan.FromHours(5);
            try
            {
                // the user closes the progress form while the sync writes: nothing is kept and the sync time stays
                TestHost.Answering = form => form is FrmUpdateProcess && form.BeginInvoke(new Action(form.Close)) != null;
                new UpdateDBData().BeginUpdate();
                Wait(() => TestHost.Dialogs.Count > 0);
                Assert.Equal(before, Version());
                Assert.Equal(2L, AppInstance.localdb.Execute("SELECT COUNT(*) FROM BASE_DRAWING WHERE DRAWING_ID LIKE '_SYNC%'").Tables[0].Rows[0][0]);
                TestHost.Dialogs.Clear();

                // the sync closes its progress form itself once it has written
                TestHost.Answering = form => form is FrmUpdateProcess;
                new UpdateDBData().BeginUpdate();
                Wait(() => Version() != before && !System.Windows.Forms.Application.OpenForms.OfType<FrmUpdateProcess>().Any());
                Assert.Empty(TestHost.Dialogs);

                DataRow[] rows = AppInstance.localdb.Execute("SELECT * FROM BASE_DRAWING WHERE DRAWING_ID LIKE 'DSYNC%' ORDER BY DRAWING_ID").Tables[0].Rows.Cast<DataRow>().ToArray();
                Assert.Equal(new[] { "SYNC001", "SYNC002", "SYNC004" }, rows.Select(r => r["IMG_NAME"]));
                Assert.Equal(new[] { "新", "改", "无图" }, rows.Select(r => r["TITLE"]));
                Assert.Equal(1.5, Convert.ToDouble(rows[0]["SCALE_X"]));
                Assert.Equal(new byte[] { 1, 2 }, (byte[])rows[0]["FILE_CONTENT"]);
                Assert.Equal(DBNull.Value, rows[2]["FILE_CONTENT"]);
                Assert.InRange(DateTime.Parse(Version()), Server.Now.AddMinutes(-2), Server.Now);
            }
            finally
            {
                TestHost.Answering = null;
                Server.ClockOffset = TimeSpan.Zero;
                AppInstance.localdb.dbobj.ExecuteSQL("DELETE FROM BASE_DRAWING WHERE DRAWING_ID LIKE '_SYNC%'; UPDATE VERSION SET DatabaseVer = @VER", false,
                    new List<DBSPParamater> { new DBSPParamater { Name = "@VER", Value = before } });
                AppInstance.CloseDatabase();
                File.Delete(Server.DataFile);
            }
        }

        /// <summary>Job 22, error path: without the server the sync tells the user and changes nothing.</summary>
        [Fact]
        public void WithoutTheServerTheSyncTellsTheUserAndChangesNothing()
        {
            TestHost.NewDrawing();
            AppInstance.localdb = DBHandler.CreateDB();
            string before = Version();
            File.Delete(Server.DataFile);

            new UpdateDBData().BeginUpdate();
            Wait(() => TestHost.Dialogs.Count > 0);

            Assert.Equal(new[] { "提示" }, TestHost.Dialogs);
            Assert.Equal(before, Version());
            AppInstance.CloseDatabase();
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

        /// <summary>Lets the sync's thread run until done, while the test's timer closes the message boxes.</summary>
        private static void Wait(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "the sync did not finish");
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(50);
            }
        }
    }
}
