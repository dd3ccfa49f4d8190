/*
 * Presents one BarryVersion across every Prilano2 in the parent's List, read through the getter
 * given to the constructor. A caller-set value wins until Revert; otherwise each read of Value or
 * Defined recomputes the merge from the current list. Defined tells a shared version apart from
 * the EMPTY fallback used when versions differ or the list is empty.
 */
using NORLANIA.Util;
using System;
using System.Text.Json.Nodes;

namespace NORLANIA.Models
{
    public class MergedVersion
    {
        /// <summary>
        /// BarryVersion.EMPTY, with major, minor and revision all 0, is the fallback for an empty
        /// or mixed list.
        /// </summary>
        private static readonly BarryVersion default_version = BarryVersion.EMPTY;

        private MergedPrilano2 _parent;

        private Func<Prilano2, BarryVersion> _getdata;

        private BarryVersion changed_value = default_version;
        private bool is_changed = false;

        private BarryVersion merged_value = default_version;
        private bool merged_defined = false;

        public BarryVersion Value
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



        public MergedVersion(MergedPrilano2 parent, Func<Prilano2, BarryVersion> getdata)
        {
            _parent = parent;
            _getdata = getdata;
        }

        /// <summary>
        /// Example: [v1.2, v1.2] give defined v1.2; [v1.2, v1.3] stop at the second and give
        /// undefined EMPTY.
        /// </summary>
        private void Merge()
        {
            // iterate all prilano

            bool first = true;
            BarryVersion last = default_version;

            bool same = true;
            foreach (Prilano2 bx in _parent.List)
            {
                BarryVersion current = _getdata(bx);

                if (first)
                {
                    last = current;
                    first = false;
                }
                else
                {
                    // BarryVersion.Equals compares Major, Minor and Svnref, so v1.2 r100 and v1.2
                    // r101 count as different; a null first version throws here once a second item
                    // is read.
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
                merged_value = default_version;
            }
            else if (same)
            {
                merged_defined = true;
                merged_value = last;
            }
            else
            {
                merged_defined = false;
                merged_value = default_version;
            }
        }

        /// <summary>
        /// Clears only the flag; the next read merges again.
        /// </summary>
        public void Revert()
        {
            is_changed = false;
        }

    }
}
