using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using FSCommon;
using FSCommon.DB;
using WebApi;
using Xunit;
using ZenleVio.Model.DB;

namespace ZenleVio.Tests
{
    /// <summary>
    /// Job 20: table rows saved, searched and deleted through the maker's web service (its stand-in, started here on the
    /// address of settings.json) and the local database.
    /// </summary>
    public class CloudDataTests : IDisposable
    {
        private readonly WebApiServer server = new WebApiServer();

        public CloudDataTests()
        {
            TestHost.NewDrawing();
            AppInstance.localdb = DBHandler.CreateDB();
        }

        public void Dispose()
        {
            server.Stop();
            AppInstance.CloseDatabase();
        }

        /// <summary>
        /// Job 20: as ComposeTools saves a compose: its rows go to the service and to the local database (text quoted
        /// with its quotes doubled, numbers as numbers, JsonIgnore'd members left out), are found by either search, and are
        /// deleted from both, items first.
        /// </summary>
        [Fact]
        public void ComposeIsSavedSearchedAndDeletedRemotelyAndLocally()
        {
            server.Start(new Uri(AppInstance.SaveDataUrl).GetLeftPart(UriPartial.Authority));
            string id = Utilities.GuidTo16String();
            string cond = "COMPOSE_ID = '" + id + "'";
            dsbase_compose compose = new dsbase_compose { compose_id = id, compose_group_id = "CG001", compose_name = "测试+组合", basepos_x = 1500.5, status = "0" };
            dsbase_compose_item item = new dsbase_compose_item { compose_item_id = id + "-1", compose_id = id, drawing_id = "D0001", img_name = "SB001", offset_x = 250, seq = 1, text_str = "it's", handle = "2A", status = "0" };

            // as ComposeTools.SaveCompose: the service first, then the local database
            Assert.True(compose.SaveDatabase(new List<base_dbtable> { compose, item }));
            Dictionary<base_dbtable, List<base_dbtable>> rows = new Dictionary<base_dbtable, List<base_dbtable>> { { compose, new List<base_dbtable> { item } } };
            Assert.True(compose.SaveLocalDatabase(rows));
            // saved again, its keys are taken: the save fails
            Assert.False(compose.SaveLocalDatabase(rows));

            // the search's values reach the service as written
            DataRow remote = new dsbase_compose().SearchData(cond + " AND compose_name = '测试+组合'", "compose_name", true).Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal("测试+组合", remote["compose_name"]);
            Assert.Equal("1500.5", remote["basepos_x"]);
            dsbase_compose_item local = (dsbase_compose_item)new dsbase_compose_item().SearchLocalModel(cond + " AND STATUS = '0'").Single();
            Assert.Equal(new object[] { 250.0, 1, "SB001", "it's", null }, new object[] { local.offset_x, local.seq, local.img_name, local.text_str, local.handle });

            // the items first, then the compose
            Assert.True(compose.DeleteData(new Dictionary<base_dbtable, string> { { new dsbase_compose_item { compose_id = id }, cond }, { new dsbase_compose { compose_id = id }, cond } }));
            Assert.Equal(0, new dsbase_compose_item().SearchData(cond, null, false).Tables[0].Rows.Count);
            Assert.Equal(0, new dsbase_compose().SearchData(cond, null, false).Tables[0].Rows.Count);
            Assert.Null(new dsbase_compose_item().SearchLocalModel(cond));
            Assert.Null(new dsbase_compose().SearchLocalModel(cond));

            // text boxes bound to a number and to a text
            Panel panel = new Panel();
            panel.Controls.Add(new TextBox { Tag = "basepos_x", Text = "12.5" });
            panel.Controls.Add(new TextBox { Tag = "compose_name", Text = "改名" });
            compose.MakeModel(panel);
            Assert.Equal(new object[] { 12.5, "改名" }, new object[] { compose.basepos_x, compose.compose_name });
        }

        /// <summary>
        /// Job 20, error paths: with the service not answering, a save fails and a search gives nothing; a search that
        /// the service rejects gives nothing too; each time the user is told.
        /// </summary>
        [Fact]
        public void SaveAndSearchFailWhenTheServiceDoesNotAnswerOrRejects()
        {
            dsbase_compose compose = new dsbase_compose { compose_id = Utilities.GuidTo16String(), compose_name = "x" };

            Assert.False(compose.SaveDatabase(new List<base_dbtable> { compose }));
            Assert.Null(compose.SearchData(null, null, false));
            server.Start(new Uri(AppInstance.SaveDataUrl).GetLeftPart(UriPartial.Authority));
            compose.SaveDatabase(new List<base_dbtable> { compose });
            Assert.Null(compose.SearchData("NO_SUCH_COLUMN = 1", null, false));
            Assert.Equal(new[] { "提示", "提示", "提示" }, TestHost.Dialogs);
        }
    }
}
