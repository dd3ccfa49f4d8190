/*
 * Presents one string across every Prilano2 in the parent's List, read through the getter given to
 * the constructor. A caller-set value wins until Revert; otherwise each read of Value or Defined
 * recomputes the merge from the current list. Defined tells a shared empty string apart from the
 * empty fallback used when values differ or the list is empty.
 */
using System;
using System.Text.Json.Nodes;

namespace NORLANIA.Models
{
    public class MergedString
    {
        private static string default_string = "";

        private MergedPrilano2 _parent;

        private Func<Prilano2, string> _getdata;

        private string changed_value = default_string;
        private bool is_changed = false;

        private string merged_value = default_string;
        private bool merged_defined = false;

        public string Value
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
                // A null assignment still counts as changed, and Defined then reports true.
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


        public MergedString(MergedPrilano2 parent, Func<Prilano2, string> getdata)
        {
            _parent = parent;
            _getdata = getdata;
        }

        /// <summary>
        /// Example: ["a", "a"] give defined "a"; ["a", "b", "a"] stop at "b" and give undefined "";
        /// an empty list gives undefined "".
        /// </summary>
        private void Merge()
        {
            // iterate all prilano

            bool first = true;
            string last = default_string;

            bool same = true;
            foreach (Prilano2 bx in _parent.List)
            {
                string current = _getdata(bx);

                if (first)
                {
                    last = current;
                    first = false;
                }
                else
                {
                    // String != compares contents ordinally, so equal texts from different
                    // instances match; two null values also count as equal.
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
                merged_value = default_string;
            }
            else if (same)
            {
                merged_defined = true;
                merged_value = last;
            }
            else
            {
                merged_defined = false;
                merged_value = default_string;
            }
        }

        public void Revert()
        {
            is_changed = false;
        }
    }
}
