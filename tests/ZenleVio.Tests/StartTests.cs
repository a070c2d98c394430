using System;
using System.Data;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using FSCommon;
using Xunit;
using ZenleVio.CAD;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenleVio.Tests
{
    /// <summary>
    /// Job 1: the host finds the plug-in's start in ZenleVio.dll and runs it in an open drawing.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void HostFindsTheStartWhichOpensTheLocalDatabaseCreatingItWhenMissing()
        {
            string file = Path.Combine(Utilities.GetDllPath(), "Resources", "Data", "localdb.db");
            File.Delete(file);
            AcApp.DocumentManager.Add("acad.dwt");
            Type startType = typeof(PluginStart).Assembly.GetTypes()
                .Single(t => typeof(IExtensionApplication).IsAssignableFrom(t) && !t.IsAbstract);
            IExtensionApplication start = (IExtensionApplication)Activator.CreateInstance(startType);
            start.Initialize();
            try
            {
                Assert.True(File.Exists(file));
                DataRow row = CADUtilities.GetImageRow("D0001");
                Assert.Equal("SB001", row["IMG_NAME"]);
            }
            finally
            {
                start.Terminate();
            }
        }
    }
}
