using NORLANIA.FileHandling;
using Xunit;

namespace Tests.Norlania
{
    // The HID commands reduce a series of ADC/magnitude/frequency readings to one value.
    public class MeasurementFilterTests
    {
        [Fact]
        public void AverageSkipsSettlingReadingsAndRoundsTheMean()
        {
            // The argument 1 leaves out the first reading, 9000: three are counted, and the mean
            // of 10, 11 and 11 is 10.67, which rounds to 11.
            var average = new Average(1);
            foreach (int v in new[] { 9000, 10, 11, 11 })
                average.push(v);
            Assert.Equal(3, average.Counter);
            Assert.Equal(11, average.ValueInt);
        }

        [Fact]
        public void AverageOfFrequenciesDoesNotOverflowAndIsZeroWhenEmpty()
        {
            var average = new Average(0);
            Assert.Equal(0, average.ValueInt);
            // Sixty readings of 457000000 add up to 27,420,000,000, which is beyond both int and
            // uint.
            for (int i = 0; i < 60; i++)
                average.push(457000000u);
            Assert.Equal(457000000, average.ValueInt);
        }

        [Fact]
        public void MaximumTakesTheLargestEvenWhenAllAreNegative()
        {
            var maximum = new Maximum();
            foreach (int v in new[] { -30, -5, -12 })
                maximum.push(v);
            Assert.Equal(-5, maximum.ValueInt);
        }
    }
}
