/*
 * Identifies the FTDI USB devices attached to the PC and copies what it finds into the shared
 * AppClass singleton. GetFTDI uses the ChipID library and records a chip ID as a hex DeviceID.
 * GetDeviceConnected only checks that FTD2XX reports at least one device. GetFTDIDeviceInfo
 * requires exactly one device, stores its serial number and description, opens it, and for FT232R
 * parts reads the EEPROM description and user area. Each method fetches AppClass.Instance itself,
 * so they can be called in any order, and each reports a bool while catching its own exceptions.
 */
using System;
using System.Windows;
using FTD2XX_NET;
using FTChipID;

namespace GarraNia
{
    /// <summary>
    /// Handles gathering serial number and other info from the FTDI chip which is
    /// being used to interface the PC to the module under test
    /// </summary>
    public class DAFTDI
    {
        /// <summary>
        /// Reassigned from AppClass.Instance at the start of every method, so no method depends on
        /// another having run first.
        /// </summary>
        private AppClass appClass = null;
        public bool GetFTDI()
        {
            bool bResult = true;
            int iNumDevices = 0;
            int iId = 0;
            appClass = AppClass.Instance;

            try
            {
                string strMessage = String.Empty;
                ChipID.GetNumDevices(ref iNumDevices);

                if (iNumDevices > 0)
                {
                    for (int i = 0; i < iNumDevices; i++)
                    {
                        // Each call overwrites iId, so only the chip ID of the last index in the
                        // loop is kept.
                        ChipID.GetDeviceChipID(i, ref iId);
                    }

                    // An ID of zero or below leaves DeviceID unchanged, but the method still
                    // returns true.
                    if (iId > 0)
                    {
                        // Formatted as uppercase hex with no padding, for example 6699 becomes
                        // "1A2B".
                        appClass.DeviceID = iId.ToString("X");
                    }
                }
                else
                {
                    bResult = false;
                }
            }
            catch (ChipIDException exc)
            {
                string strMessage = exc.Message;
                bResult = false;
            }

            return bResult;
        }

        public bool GetDeviceConnected()
        {
            bool bResult = false;
            appClass = AppClass.Instance;
            FTDI ftdiDevice = new FTDI();
            FTDI.FT_STATUS ftStatus = FTDI.FT_STATUS.FT_OK;

            try
            {
                // Get Number of Devices
                UInt32 ftdiDeviceCount = 0;
                ftStatus = ftdiDevice.GetNumberOfDevices(ref ftdiDeviceCount);

                if (ftStatus != FTDI.FT_STATUS.FT_OK)
                {
                    return bResult;
                }

                // Any count of one or more gives true; the devices are never opened.
                if (ftdiDeviceCount == 0)
                {
                    return bResult;
                }

                //Initilise Detected 
                bResult = true;

            }
            catch (Exception ex)
            {
                string strMessage = ex.Message;
            }

            return bResult;
        }

        public bool GetFTDIDeviceInfo()
        {
            bool bResult = false;
            appClass = AppClass.Instance;
            FTDI ftdiDevice = new FTDI();
            FTDI.FT_STATUS ftStatus = FTDI.FT_STATUS.FT_OK;

            try
            {
                // Get Number of Devices
                UInt32 ftdiDeviceCount = 0;
                ftStatus = ftdiDevice.GetNumberOfDevices(ref ftdiDeviceCount);

                if (ftStatus != FTDI.FT_STATUS.FT_OK)
                {
                    return bResult;
                }

                if (ftdiDeviceCount == 0)
                {
                    return bResult;
                }
                else if (ftdiDeviceCount != 1)
                {
                    return bResult;
                }

                FTDI.FT_DEVICE_INFO_NODE[] ftdiDeviceList = new FTDI.FT_DEVICE_INFO_NODE[ftdiDeviceCount];
                ftStatus = ftdiDevice.GetDeviceList(ftdiDeviceList);

                if (ftStatus == FTDI.FT_STATUS.FT_OK)
                {
                    appClass.SerialNumber = ftdiDeviceList[0].SerialNumber.ToString();
                    // For FT232R parts this description is replaced further down by the one read
                    // from the EEPROM.
                    appClass.Application = ftdiDeviceList[0].Description.ToString();
                }
                else
                {
                    return bResult;
                }


                // Open by Serial Number

                ftStatus = ftdiDevice.OpenBySerialNumber(ftdiDeviceList[0].SerialNumber);
                if (ftStatus != FTDI.FT_STATUS.FT_OK)
                {
                    return bResult;
                }

                // Get Device Type

                if (ftdiDeviceList[0].Type == FTDI.FT_DEVICE.FT_DEVICE_232R)
                {

                    FTDI.FT232R_EEPROM_STRUCTURE eepromData = new FTDI.FT232R_EEPROM_STRUCTURE();

                    try
                    {
                        // If this throws, the exception is swallowed and ftStatus keeps the FT_OK
                        // value from the open call.
                        ftStatus = ftdiDevice.ReadFT232REEPROM(eepromData);

                        appClass.Application = eepromData.Description.ToString();
                    }
                    catch (FTDI.FT_EXCEPTION ex)
                    {
                        string strMessage = ex.Message;
                    }

                    if (ftStatus != FTDI.FT_STATUS.FT_OK)
                    {
                        ftdiDevice.Close();
                        return bResult;
                    }

                    // Read User Area Size
                    if (ftStatus == FTDI.FT_STATUS.FT_OK)
                    {
                        try
                        {
                            UInt32 userAreaSize = 0;
                            ftdiDevice.EEUserAreaSize(ref userAreaSize);
                            byte[] userArea = new byte[userAreaSize];
                            // The size is fetched first so that the buffer can be allocated, and
                            // the status of this read decides the method's final result.
                            ftStatus = ftdiDevice.EEReadUserArea(userArea, ref userAreaSize);
                        }
                        catch (Exception ex)
                        {
                            string strMessage = ex.Message;
                        }
                    }
                }
            }
            catch (FTDI.FT_EXCEPTION ex)
            {
                string strMessage = ex.Message;
            }
            finally
            {
                // Runs on every exit from the try block, including the early returns that happen
                // before the device has been opened.
                ftdiDevice.Close();
            }

            // The result is true only when the last recorded status is FT_OK, so a failed
            // user-area read turns the whole call false.
            if (ftStatus != FTDI.FT_STATUS.FT_OK)
            {
                ftdiDevice.Close();
                return bResult;
            }
            else
            {
                //close just in case it is already not done so
                ftdiDevice.Close();
                bResult = true;
                return bResult;
            }

        }

        /// <summary>
        /// Convert Bytes to INT32
        /// </summary>
        /// <param name="bytes">Bytes array for conversion</param>
        /// <returns>Returns the INT32 read from the bytes written out in HEX</returns>
        public static int BytesToInt(byte[] bytes)
        {
            // Each byte becomes two hex digits and the string is then parsed as base 16, for
            // example {0x01, 0x2A} gives "012A", which is 298. Four bytes whose top bit is set
            // come out negative.
            string tmp = "";
            for (int i = 0; i < bytes.Length; i++)
                tmp += (bytes[i].ToString("X2"));

            return Convert.ToInt32(tmp, 16);
        }
    }
}
