// Stand-in for FTDI's FTD2XX_NET wrapper (not served by any package registry): only the members
// this program calls, over devices kept in memory. No device is attached unless a test adds one.
using System;
using System.Collections.Generic;

namespace FTD2XX_NET
{
    public class FTDI
    {
        public enum FT_STATUS
        {
            FT_OK,
            FT_DEVICE_NOT_FOUND,
            FT_DEVICE_NOT_OPENED,
            FT_EEPROM_WRITE_FAILED
        }

        public enum FT_DEVICE
        {
            FT_DEVICE_BM,
            FT_DEVICE_232R
        }

        public class FT_DEVICE_INFO_NODE
        {
            public FT_DEVICE Type;
            public string SerialNumber = string.Empty;
            public string Description = string.Empty;
        }

        public class FT_EEPROM_DATA
        {
            public string Description = string.Empty;
        }

        public class FT232R_EEPROM_STRUCTURE : FT_EEPROM_DATA
        {
        }

        public class FT_EXCEPTION : Exception
        {
            public FT_EXCEPTION(string message) : base(message)
            {
            }
        }

        /// <summary>
        /// One attached chip: what the device list reports, its EEPROM description and user area.
        /// </summary>
        public class Device
        {
            public FT_DEVICE Type = FT_DEVICE.FT_DEVICE_232R;
            public string SerialNumber = string.Empty;
            public string Description = string.Empty;
            public string EepromDescription = string.Empty;
            public byte[] UserArea = new byte[64];
        }

        public static readonly List<Device> AttachedDevices = new List<Device>();

        private Device openDevice;

        public FT_STATUS GetNumberOfDevices(ref uint devcount)
        {
            devcount = (uint)AttachedDevices.Count;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS GetDeviceList(FT_DEVICE_INFO_NODE[] devicelist)
        {
            if (devicelist.Length < AttachedDevices.Count)
            {
                throw new FT_EXCEPTION("The device list is smaller than the number of devices.");
            }
            for (int i = 0; i < AttachedDevices.Count; i++)
            {
                devicelist[i] = new FT_DEVICE_INFO_NODE
                {
                    Type = AttachedDevices[i].Type,
                    SerialNumber = AttachedDevices[i].SerialNumber,
                    Description = AttachedDevices[i].Description
                };
            }
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS OpenBySerialNumber(string serialnumber)
        {
            openDevice = AttachedDevices.Find(d => d.SerialNumber == serialnumber);
            return openDevice == null ? FT_STATUS.FT_DEVICE_NOT_FOUND : FT_STATUS.FT_OK;
        }

        /// <summary>
        /// Of the whole FT232R EEPROM that FTDI's wrapper reads, this stub fills in only
        /// Description and leaves every other field of ee232r as it was.
        /// </summary>
        public FT_STATUS ReadFT232REEPROM(FT232R_EEPROM_STRUCTURE ee232r)
        {
            if (openDevice == null)
            {
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            }
            CheckIs232R();
            ee232r.Description = openDevice.EepromDescription;
            return FT_STATUS.FT_OK;
        }

        /// <summary>
        /// Of ee232r, this stub writes only Description, while FTDI's wrapper writes every field of
        /// the structure to the chip.
        /// </summary>
        public FT_STATUS WriteFT232REEPROM(FT232R_EEPROM_STRUCTURE ee232r)
        {
            if (openDevice == null)
            {
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            }
            CheckIs232R();
            openDevice.EepromDescription = ee232r.Description;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS EEUserAreaSize(ref uint UASize)
        {
            if (openDevice == null)
            {
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            }
            UASize = (uint)openDevice.UserArea.Length;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS EEReadUserArea(byte[] UserAreaDataBuffer, ref uint numBytesRead)
        {
            if (openDevice == null)
            {
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            }
            numBytesRead = (uint)Math.Min(UserAreaDataBuffer.Length, openDevice.UserArea.Length);
            Array.Copy(openDevice.UserArea, UserAreaDataBuffer, numBytesRead);
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS EEWriteUserArea(byte[] UserAreaDataBuffer)
        {
            if (openDevice == null)
            {
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            }
            if (UserAreaDataBuffer.Length > openDevice.UserArea.Length)
            {
                return FT_STATUS.FT_EEPROM_WRITE_FAILED;
            }
            Array.Copy(UserAreaDataBuffer, openDevice.UserArea, UserAreaDataBuffer.Length);
            return FT_STATUS.FT_OK;
        }

        /// <summary>
        /// Unlike FTDI's wrapper, where CyclePort makes the device drop off the USB bus and
        /// enumerate again, this stub only checks that a device is open and returns FT_OK.
        /// </summary>
        public FT_STATUS CyclePort()
        {
            if (openDevice == null)
            {
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            }
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Close()
        {
            openDevice = null;
            return FT_STATUS.FT_OK;
        }

        private void CheckIs232R()
        {
            if (openDevice.Type != FT_DEVICE.FT_DEVICE_232R)
            {
                throw new FT_EXCEPTION("The device is not an FT232R.");
            }
        }
    }
}
