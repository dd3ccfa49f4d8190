/*
 * Presents one bit position across every Prilano2 in a MergedPrilano2 as a single value. Each read
 * recomputes the merge from the parent's list, unless a value has been set. A set value overrides
 * the merged result until Revert clears it, and the merged bit is defined only when all entries
 * agree at that index.
 */
using System;

namespace NORLANIA.Models.Barry2
{
    public class MergedBit
    {
        private MergedPrilano2 _parent;
        private Func<Prilano2, BarryBitField> _getdata;
        private int _index;


        /// <summary>
        /// Marks a pending edit; changed_value stays stored after Revert but is then ignored.
        /// </summary>
        private bool is_changed;
        private bool changed_value;

        private bool merged_value;
        private bool merged_defined;

        public bool Value
        {
            get
            {
                if (is_changed) return changed_value;

                Merge();
                return merged_value;
            }
            set
            {
                is_changed = true;
                changed_value = value;
            }
        }

        public bool Defined
        {
            get
            {
                // An edit counts as defined even when the merged entries disagree.
                if (is_changed) return true;

                Merge();
                return merged_defined;
            }
        }

        public bool Changed { get { return is_changed; } }

        public MergedBit( 
                MergedPrilano2 parent,
                System.Func<Prilano2, BarryBitField> getdata,
                int index )
        {
            _parent = parent;
            _getdata = getdata;
            _index = index;
        }

        /// <summary>
        /// Bits 1,1,1 give defined true and value true. Bits 1,0,1 stop at the second entry and
        /// give defined false and value false. An empty list also gives false and false, so callers
        /// must check Defined to tell that case from a real false.
        /// </summary>
        private void Merge()
        {
            bool first = true;
            bool value = false;
            bool is_ok = true;

            foreach (Prilano2 b in _parent.List)
            {
                bool bit = _getdata(b).Data[ _index ];
                if (first)
                {
                    value = bit;
                    first = false;
                }
                else
                {
                    if (value != bit)
                    {
                        is_ok = false;
                        break;
                    }
                }
            }

            if (first)
            {
                /* we never executed the loop - i.e. there are no merged Prilano2's */
                merged_defined = false;
                merged_value = false;
            }
            else if (is_ok)
            {
                merged_defined = true;
                merged_value = value;
            }
            else
            {
                merged_defined = false;
                merged_value = false;
            }
        }

        public void Revert()
        {
            is_changed = false;
        }
    }
}
