/*
 * Holds the current BLEStick and raises CurrentBLEStickChanged on every assignment.
 * mark_as_disconnected swaps in a fresh BLEStick. Update re-raises the event after the existing
 * object was changed in place.
 */
using System;
using NORLANIA.Models;

namespace NORLANIA.Stores
{
    public class BLEStickStore
    {
        private BLEStick _currentBLEStick;

        public event Action CurrentBLEStickChanged;

        public BLEStick CurrentBLEStick
        {
            get => _currentBLEStick;
            set
            {
                _currentBLEStick = value;
                CurrentBLEStickChanged?.Invoke();
            }
        }

        public BLEStickStore()
        {
            _currentBLEStick = new BLEStick();
        }

        internal void mark_as_disconnected()
        {
            CurrentBLEStick = new BLEStick();
        }

        internal void Update()
        {
            CurrentBLEStickChanged?.Invoke();
        }
    }
}
