using Xunit;

namespace ZenleVio.Tests
{
    /// <summary>
    /// Job 18: the settings and line types come from the shipped bar.dat.
    /// </summary>
    public class ConfigTests
    {
        [Fact]
        public void LineTypesAreReadByName()
        {
            LineType di = ConfigHelper.GetLineType("DI");
            Assert.Equal("TEXT", di.Type);
            Assert.Equal("DI", di.Text);
            Assert.Null(ConfigHelper.GetLineType("di"));
            Assert.Equal("Normal", ConfigHelper.Config.Settings.LineTypes[0].Name);
        }
    }
}
