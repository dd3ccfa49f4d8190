namespace NORLANIA.FileHandling
{
    /// <summary>
    /// Mean of the measured values pushed in. The first <c>skip</c> values are settling readings and
    /// are left out.
    /// </summary>
    public class Average
    {
        private readonly int _skip;
        private int _skipped;
        private long _sum;

        /// <summary>
        /// Number of values in the mean.
        /// </summary>
        public int Counter { get; private set; }

        /// <summary>
        /// The mean rounded to the nearest whole number, 0 while no value is counted.
        /// </summary>
        public int ValueInt => Counter == 0 ? 0 : (int)System.Math.Round((double)_sum / Counter, System.MidpointRounding.AwayFromZero);

        public Average(int skip)
        {
            _skip = skip;
        }

        public void push(long value)
        {
            if (_skipped < _skip)
            {
                _skipped++;
                return;
            }
            _sum += value;
            Counter++;
        }
    }
}
