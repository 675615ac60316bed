// Stand-in for FTDI's FTChipID wrapper (not served by any package registry): only the members
// this program calls, over chip ids kept in memory. No chip is attached unless a test adds one.
using System;
using System.Collections.Generic;

namespace FTChipID
{
    public class ChipIDException : Exception
    {
        public ChipIDException(string message) : base(message)
        {
        }
    }

    public static class ChipID
    {
        /// <summary>
        /// The chip ids of the attached devices, in device order.
        /// </summary>
        public static readonly List<int> AttachedChipIds = new List<int>();

        public static void GetNumDevices(ref int numDevices)
        {
            numDevices = AttachedChipIds.Count;
        }

        public static void GetDeviceChipID(int deviceIndex, ref int chipId)
        {
            if (deviceIndex < 0 || deviceIndex >= AttachedChipIds.Count)
            {
                throw new ChipIDException("No device at index " + deviceIndex);
            }
            chipId = AttachedChipIds[deviceIndex];
        }
    }
}
