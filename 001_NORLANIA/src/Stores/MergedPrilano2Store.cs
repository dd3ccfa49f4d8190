/*
 * Owns one MergedPrilano2 for the store's lifetime, together with the firmware reader and the
 * image and owner info chosen for it. Add, remove, clear and revert go through Merged and then
 * raise OnChanged. OnManualUpdateWhenChanged lets callers notify after editing state directly.
 */
using System;
using System.Collections.Generic;
using NORLANIA.FileHandling;
using NORLANIA.HID.Commands;
using NORLANIA.Models;
using SYVALIX_Updater_BLE.ResourceFiles;

namespace NORLANIA.Stores
{
    /// <summary>
    /// Wraps a MergedPrilano2 and raises OnChanged both for list edits and for content changes of
    /// any device in the list.
    /// </summary>
    public class MergedPrilano2Store
    {
        public MergedPrilano2 Merged { get; }
        public ContentObservableCollection<Prilano2> List {  get { return Merged.List; } }
        public SyvalixImageInfo Image { get; set; }
        public SyvalixImageInfo Owner { get; set; }
        public ResourceFileReader Firmware { get; set; }

        public event Action OnChanged;

        public MergedPrilano2Store()
        {
            Merged = new MergedPrilano2();

            // Content changes of each element reach OnChanged through this handler, which ignores
            // the element argument.
            Merged.List.OnContentChanged += EventOnCollectionChange;
        }

        private void EventOnCollectionChange(Prilano2 element)
        {
            OnChanged?.Invoke();
        }

        public void RemoveDevice(Prilano2 prilano)
        {
            Merged.Remove(prilano);
            OnChanged?.Invoke();
        }

        public void AddDevice(Prilano2 prilano)
        {
            Merged.Add(prilano);
            OnChanged?.Invoke();
        }

        public void OnManualUpdateWhenChanged()
        {
            OnChanged?.Invoke();
        }

        /// <summary>
        /// Clears all three attachments, whereas Revert resets only Firmware and keeps Image and
        /// Owner.
        /// </summary>
        public void ClearDevices()
        {
            Merged.Clear();
            Firmware = null;
            Image = null;
            Owner = null;
            OnChanged?.Invoke();
        }

        public void Revert()
        {
            Merged.Revert();
            Firmware = null;
            OnChanged?.Invoke();
        }

        public bool AreAllPrilanoStatusIconReady()
        {
            // An empty list counts as not ready; otherwise every device's StatusIcon must equal
            // "done".
            if (Merged.List.Count == 0)
            {
                return false;
            }
            foreach (Prilano2 prilano in Merged.List)
            {
                if (prilano.StatusIcon != "done")
                {
                    return false;
                }
            }
            return true;
        }
    }
}
