namespace NORLANIA.FileHandling
{
    /// <summary>
    /// The largest of the measured values pushed in, 0 while none was pushed.
    /// </summary>
    public class Maximum
    {
        private bool _any;

        public int ValueInt { get; private set; }

        public void push(int value)
        {
            if (!_any || value > ValueInt)
                ValueInt = value;
            _any = true;
        }
    }
}
