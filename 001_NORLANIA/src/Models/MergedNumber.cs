/*
 * Presents one int across every Prilano2 in the parent's List, read through the getter given to
 * the constructor. A caller-set value wins until Revert; otherwise each read of Value or Defined
 * recomputes the merge from the current list. Defined tells a real shared 0 apart from the 0
 * returned when values differ or the list is empty.
 */
using System;
using System.Text.Json.Nodes;

namespace NORLANIA.Models
{
    public class MergedNumber
    {
        private MergedPrilano2 _parent;

        private Func<Prilano2, int> _getdata;

        private int changed_value = 0;
        /// <summary>
        /// Setting Value marks it changed even when the new value equals the merged one.
        /// </summary>
        private bool is_changed = false;

        private int merged_value = 0;
        private bool merged_defined = false;

        public int Value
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


        public MergedNumber(MergedPrilano2 parent, Func<Prilano2, int> getdata)
        {
            _parent = parent;
            _getdata = getdata;
        }

        /// <summary>
        /// Example: values [5, 5, 5] give defined 5; [5, 7, 5] stop at 7 and give undefined 0; an
        /// empty list gives undefined 0.
        /// </summary>
        private void Merge()
        {
            // iterate all prilano

            bool first = true;
            int last = 0;

            bool same = true;
            foreach (Prilano2 bx in _parent.List)
            {
                int current = _getdata(bx);

                if (first)
                {
                    last = current;
                    first = false;
                }
                else
                {
                    if (last != current)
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
                merged_value = 0;
            }
            else if (same)
            {
                merged_defined = true;
                merged_value = last;
            }
            else
            {
                merged_defined = false;
                merged_value = 0;
            }
        }

        /// <summary>
        /// Only the flag is cleared; the next read recomputes the merge.
        /// </summary>
        public void Revert()
        {
            is_changed = false;
        }
    }
}
