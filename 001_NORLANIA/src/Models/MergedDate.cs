/*
 * Presents one BarryDate across every Prilano2 in the parent's List, read through the getter given
 * to the constructor. A value set by the caller overrides the merged one until Revert. Otherwise
 * each read of Value or Defined runs Merge again, so the result follows the current list without
 * caching.
 */
using NORLANIA.Util;
using System;
using System.Text.Json.Nodes;

namespace NORLANIA.Models
{
    public class MergedDate
    {
        private static readonly BarryDate default_date = new BarryDate(1970, 1, 1);

        private MergedPrilano2 _parent;

        private Func<Prilano2, BarryDate> _getdata;

        private BarryDate changed_value = default_date;
        /// <summary>
        /// While true, Value and Defined ignore the list; Revert clears it but leaves changed_value
        /// in place.
        /// </summary>
        private bool is_changed = false;

        private BarryDate merged_value = default_date;
        private bool merged_defined = false;

        public BarryDate Value
        {
            get
            {
                if (is_changed)
                {
                    return changed_value;
                }
                else
                {
                    Merge();
                    return merged_value;
                }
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
                if (is_changed)
                {
                    return true;
                }
                else
                {
                    Merge();
                    return merged_defined;
                }
            }
        }

        public bool Changed
        {
            get { return is_changed; }
        }



        public MergedDate(MergedPrilano2 parent, Func<Prilano2, BarryDate> getdata)
        {
            _parent = parent;
            _getdata = getdata;
        }

        /// <summary>
        /// Example: dates [A, A, A] give defined A; [A, B, A] stop at B and give undefined
        /// 1970-01-01; an empty list is also undefined.
        /// </summary>
        private void Merge()
        {
            // iterate all prilano

            bool first = true;
            BarryDate last = default_date;

            bool same = true;
            foreach (Prilano2 bx in _parent.List)
            {
                BarryDate current = _getdata(bx);

                if (first)
                {
                    last = current;
                    first = false;
                }
                else
                {
                    // Compares via BarryDate.Equals, so equal dates need not be the same object; a
                    // null first date makes this call throw once a second item is read.
                    if (!last.Equals(current))
                    {
                        same = false;
                        break;
                    }
                }
            }

            if (first)
            {
                // kein baryvox konfiguriert
                merged_defined = false;
                merged_value = default_date;
            }
            else if (same)
            {
                merged_defined = true;
                merged_value = last;
            }
            else
            {
                merged_defined = false;
                merged_value = default_date;
            }
        }

        public void Revert()
        {
            is_changed = false;
        }

    }
}
