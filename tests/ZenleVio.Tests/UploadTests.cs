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
        }

        [Fact]
        public void DrawingFileIsUploadedRegisteredAndProjectInfoStored()
        {
            server.Start(new Uri(AppInstance.SaveDetailFileInfoUrl).GetLeftPart(UriPartial.Authority));
            ProjectItem pi = NewProject("P001");
            ProjectTools.SaveProjectInfo(pi);
            OssFileUpload upload = new OssFileUpload();
            bool complete = false;
            upload.OnOssFileComplete += () => complete = true;

            upload.UploadFile(ProjectTools.GetProjectInfo(), file);

            Assert.True(complete);
            string key = "P001/设计文档/方案图纸/方案图.dwg";
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(Utilities.GetDllPath(), AppInstance.OssEndpoint, "zenlevio", key)));
            Dictionary<string, string> row = server.GetRows(WebApiServer.FileInfoTable).Single();
            Assert.Equal("P001", row["project_id"]);
            Assert.Equal(key, row["filePath"]);
            Assert.Equal("20000", row["fileLen"]);
            Assert.Equal("007017", row["catalogNo"]);
            Assert.True(double.Parse(row["duration"], CultureInfo.InvariantCulture) > 24);
            ProjectItem stored = ProjectTools.GetProjectInfo();
            Assert.Equal("测试工程", stored.PROJECT_NAME);
            Assert.Equal(pi.BEGIN_DATETIME, stored.BEGIN_DATETIME);
            Assert.False(string.IsNullOrEmpty(stored.END_DATETIME));
        }

        /// <summary>
        /// The upload counts only when the service accepts the file details: with the service down the file is in OSS,
        /// but the project info is not saved and no completion is raised.
        /// </summary>
        [Fact]
        public void UnregisteredUploadSavesNoProjectInfo()
        {
            OssFileUpload upload = new OssFileUpload();
            bool complete = false;
            upload.OnOssFileComplete += () => complete = true;

            upload.UploadFile(NewProject("P002"), file);

            Assert.True(File.Exists(Path.Combine(Utilities.GetDllPath(), AppInstance.OssEndpoint, "zenlevio", "P002/设计文档/方案图纸/方案图.dwg")));
            Assert.False(complete);
            Assert.False(upload.IsUploading);
            Assert.Null(ProjectTools.GetProjectInfo());
        }

        private static ProjectItem NewProject(string id)
        {
            return new ProjectItem { OPPORTUNITY_CODE = "O1", LEAD_CODE = "L1", CHG_OPPORTUNITY_CODE = "C1", PROJECT_ID = id, PROJECT_NAME = "测试工程", PROJECT_LEVEL = "A", CUSTOMER_NAME = "客户", BIGCUSTOMER_NAME = "大客户", NEW_AREATYPE = "华东", BEGIN_DATETIME = "2024-01-01 08:00:00", END_DATETIME = "" };
        }
    }
}
