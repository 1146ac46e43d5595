/*
 * Checks inch conversion, unit names, and the mapping of color counts to Mono and CMYK, with any
 * other count shown as its number.
 */
using AGCT.PS;
using Xunit;

namespace JobParser.Tests
{
    public class UnitTests
    {
        [Fact]
        public void JobSizeAndColorModeRules()
        {
            Assert.Equal(2.0, NSPMethods.ConvertInch2AnyUnit(EUNIT.INCH, 2.0));
            // 2 in × 25.4 = 50.8 mm, compared to 10 decimal places to absorb floating-point
            // rounding.
            Assert.Equal(50.8, NSPMethods.ConvertInch2AnyUnit(EUNIT.MM, 2.0), 10);
            Assert.Equal("inch", AGCTMethods.GetUnitName(EUNIT.INCH));
            Assert.Equal("mm", AGCTMethods.GetUnitName(EUNIT.MM));
            Assert.Equal("Mono", NSPMethods.GetColorMode(1));
            Assert.Equal("CMYK", NSPMethods.GetColorMode(4));
            Assert.Equal("6", NSPMethods.GetColorMode(6));
        }
    }
}
