using System;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Xunit;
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
        public void HostFindsTheStartAndRunsIt()
        {
            AcApp.DocumentManager.Add("acad.dwt");
            Type startType = typeof(PluginStart).Assembly.GetTypes()
                .Single(t => typeof(IExtensionApplication).IsAssignableFrom(t) && !t.IsAbstract);
            IExtensionApplication start = (IExtensionApplication)Activator.CreateInstance(startType);
            start.Initialize();
            start.Terminate();
        }
    }
}
