using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using FSCommon;
using WebApi;
using Xunit;
using ZenleVio.CAD;
using ZenleVio.Upload;

namespace ZenleVio.Tests
{
    /// <summary>
    /// Job 21: a drawing file uploaded to OSS (its stand-in: the folder of the setting OssEndpoint), registered at the web
    /// service (its stand-in, started here on the address of settings.json), and the project info stored in the drawing.
    /// </summary>
    public class UploadTests : IDisposable
    {
        private readonly WebApiServer server = new WebApiServer();
        private readonly string file = Path.Combine(Path.GetTempPath(), "方案图.dwg");

        public UploadTests()
        {
            TestHost.NewDrawing();
            File.WriteAllBytes(file, Enumerable.Range(0, 20000).Select(i => (byte)i).ToArray());
        }

        public void Dispose()
        {
            server.Stop();
            File.Delete(file);
            string folder = Path.Combine(Utilities.GetDllPath(), AppInstance.OssEndpoint, "zenlevio", "P001");
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Job 21: without a project nothing is uploaded. The upload counts only when the service accepts the file
        /// details: with the service down the file is in OSS, but the project info is not saved and no completion is
        /// raised (the user is told each time). With the service up the file goes to the project's folder in OSS, its
        /// details (key, length, catalogue, design hours) are registered once, and the project info is stored in the
        /// drawing with its end time. Another control's upload is not answered by the first (slip: they shared handlers).
        /// </summary>
        [Fact]
        public void DrawingFileIsUploadedRegisteredAndProjectInfoStored()
        {
            OssFileUpload upload = new OssFileUpload();
            bool complete = false;
            upload.OnOssFileComplete += () => complete = true;
            string key = "P001/设计文档/方案图纸/方案图.dwg";
            string stored = Path.Combine(Utilities.GetDllPath(), AppInstance.OssEndpoint, "zenlevio", key);

            upload.UploadFile(new ProjectItem(), file);
            Assert.Null(upload.FilePath);
            Assert.Single(TestHost.Dialogs);

            upload.UploadFile(NewProject(), file);
            Assert.True(File.Exists(stored));
            Assert.False(complete);
            Assert.False(upload.IsUploading);
            Assert.Null(ProjectTools.GetProjectInfo());
            Assert.Equal(2, TestHost.Dialogs.Count);

            server.Start(new Uri(AppInstance.SaveDetailFileInfoUrl).GetLeftPart(UriPartial.Authority));
            File.Delete(stored);
            ProjectItem pi = NewProject();
            ProjectTools.SaveProjectInfo(pi);
            upload.UploadFile(ProjectTools.GetProjectInfo(), file);

            Assert.True(complete);
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(stored));
            Dictionary<string, string> row = server.GetRows(WebApiServer.FileInfoTable).Single();
            Assert.Equal(new[] { "P001", key, "20000", "007017" }, new[] { row["project_id"], row["filePath"], row["fileLen"], row["catalogNo"] });
            Assert.True(double.Parse(row["duration"], CultureInfo.InvariantCulture) > 24);
            ProjectItem info = ProjectTools.GetProjectInfo();
            Assert.Equal(new[] { "测试工程", pi.BEGIN_DATETIME }, new[] { info.PROJECT_NAME, info.BEGIN_DATETIME });
            Assert.False(string.IsNullOrEmpty(info.END_DATETIME));

            // another control uploads: the first one takes no part in it
            complete = false;
            new OssFileUpload().UploadFile(info, file);
            Assert.False(complete);
            Assert.Equal(2, server.GetRows(WebApiServer.FileInfoTable).Count);
        }

        private static ProjectItem NewProject()
        {
            return new ProjectItem { OPPORTUNITY_CODE = "O1", LEAD_CODE = "L1", CHG_OPPORTUNITY_CODE = "C1", PROJECT_ID = "P001", PROJECT_NAME = "测试工程", PROJECT_LEVEL = "A", CUSTOMER_NAME = "客户", BIGCUSTOMER_NAME = "大客户", NEW_AREATYPE = "华东", BEGIN_DATETIME = "2024-01-01 08:00:00", END_DATETIME = "" };
        }
    }
}
