using Xunit;

namespace ZenleVio.Tests
{
    /// <summary>
    /// Job 18: the settings and line types come from the shipped bar.dat.
    /// </summary>
    public class ConfigTests
    {
        /// <summary>Job 18: a line type is found by its exact name, with the dash pattern that the text line type is built from.</summary>
        [Fact]
        public void LineTypesAreReadByName()
        {
            LineType di = ConfigHelper.GetLineType("DI");
            Assert.Equal("TEXT", di.Type);
            Assert.Equal("DI", di.Text);
            Assert.Equal(new[] { 250.0, -100, -125 }, di.DashLength);
            Assert.Null(ConfigHelper.GetLineType("di"));
            Assert.Equal("Normal", ConfigHelper.Config.Settings.LineTypes[0].Name);
        }
    }
}
