/*
 * Merges one boolean field across the Prilano2 units of a MergedPrilano2, or holds a user edit
 * that overrides them. Unless an edit is held, each read recomputes the result from the parent's
 * List.
 */
using NORLANIA.Models;
using System;
using System.Collections.Generic;

namespace NORLANIA.Models
{
    public class MergedBinary
    {

        MergedPrilano2 _parent;
        Func<Prilano2, bool> _getdata;
        bool is_changed;
        bool changed_value;
        bool merged_value;
        bool merged_defined;

        /// <summary>
        /// An edit wins until Revert. Otherwise every read reruns Merge, so units added or removed
        /// since the last read are counted.
        /// </summary>
        public bool Value {
            get {
                if (is_changed) {
                    return changed_value;
                }
                Merge();
                return merged_value;
            }
            set {
                this.is_changed = true;
                this.changed_value = value;
            }
        }


        public bool Defined {
            get {
                if (is_changed) {
                    return true;
                }
                Merge();
                return merged_defined;
            }
        }

        public bool Changed {
            get {
                return this.is_changed;
            }
        }
        
        public MergedBinary(MergedPrilano2 parent, Func<Prilano2, bool> getdata) {
            _parent = parent;
            _getdata = getdata;
        }

        /// <summary>
        /// Agreement check. [true, true] gives defined and true. [true, false] stops at the second
        /// unit and gives undefined and false. An empty list also gives undefined and false.
        /// </summary>
        private void Merge() {
            bool not_found = true;
            bool val = false;
            bool has_val = true;
            foreach (var b in _parent.List) {
                bool v = _getdata(b);
                if (not_found) {
                    val = v;
                    not_found = false;
                    continue;
                }
                if (val != v) {
                    has_val = false;
                    break;
                }
            }
            if (not_found) {
                this.merged_defined = false;
                this.merged_value = false;
                return;
            }
            if (has_val) {
                this.merged_defined = true;
                this.merged_value = val;
                return;
            }
            this.merged_defined = false;
            this.merged_value = false;
            return;
        }

        /// <summary>
        /// Clears only the flag. The old edited value stays stored but is ignored until the next
        /// set.
        /// </summary>
        public void Revert() {
            this.is_changed = false;
        }
    }
}
