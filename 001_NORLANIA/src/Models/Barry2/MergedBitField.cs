/*
 * Groups 32 MergedBits, one per bit index, which share one parent and one selector that picks the
 * BarryBitField out of each Prilano2. Revert clears every edit, and get_snapshot copies each bit's
 * Value, taking the edit where present and the merge otherwise, with undefined bits as false.
 */
namespace NORLANIA.Models.Barry2
{
    public class MergedBitField
    {
        private static readonly int N = 32;

        public MergedBit[] Data
        {
            get
            {
                return list;
            }
        }

        private MergedBit[] list = new MergedBit[N];

        public MergedBitField(MergedPrilano2 parent, System.Func<Prilano2, BarryBitField> getdata )
        {
            for (int i = 0; i < N; i++)
            {
                list[i] = new MergedBit(parent, getdata, i);
            }
        }

        public void Revert()
        {
            foreach (MergedBit b in list) {
                b.Revert();
            }
        }

        public BarryBitField get_snapshot()
        {
            bool[] snapshot = new bool[N];
            for (int i = 0; i < N; i++)
            {
                snapshot[i] = list[i].Value;
            }

            return new BarryBitField(snapshot);
        }

        /// <summary>
        /// Sets every bit as an edit from the given field, index by index, so Changed becomes true
        /// for all 32 even where the value matches the merge.
        /// </summary>
        internal void Mimic(BarryBitField ctlShowMenus)
        {
            int n = 0;
            foreach (MergedBit b in this.Data)
            {
                b.Value = ctlShowMenus.Data[n++];
            }
        }
    }
}
