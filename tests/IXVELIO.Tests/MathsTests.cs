/*
 * Checks `Maths` helpers: HCF, and unit formatting in decimal and binary steps.
 */
using IXVELIO.Util;
using Xunit;

namespace IXVELIO.Tests
{
    public class MathsTests
    {
        [Fact]
        public void BitRatesAreFormattedInDecimalUnits()
        {
            Assert.Equal(6, Maths.FindHCF(48, 18));
            Assert.Equal("1.5 M", Maths.FormatInUnitsForBitRate(1500000));
            // 3,145,728 is 3 × 1024 × 1024, so this formatter uses binary steps.
            Assert.Equal("3 M", Maths.FormatInUnits(3145728));
        }
    }
}
