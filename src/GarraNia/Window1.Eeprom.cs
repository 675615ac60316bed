/*
 * Works on the first USB device that the FTDI D2XX wrapper lists, and also runs several unrelated
 * window tasks. For the device, it can read the FT232R EEPROM description for display, or rewrite
 * that description and the EEPROM user area with an application name, a two-byte version and an
 * optional block fetched from the web service, then cycle the port so the device restarts. Each
 * device routine uses the same sequence: count devices, fill the device list, open entry 0 by
 * serial number, act on it, then close the handle. The other tasks are background workers that
 * erase a completed session and flash platform XML, a worker that rotates advert banners loaded
 * from the web service, and helpers that translate a stored language name for display. Status text
 * goes through UpdateInfoWindowText with strings from res_man and cul, and worker threads reach
 * controls through Dispatcher.BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Net.NetworkInformation;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using GarraNia.WebService;

using System.Runtime.CompilerServices;
using FTD2XX_NET;



namespace GarraNia
{
    public partial class Window1 : Window, IProgressContext
    {
        /// <summary>
        /// This method gets the Firmware Version and EEPROM Data from a connected device.
        /// </summary>
        /// <param name="GetInfo"></param>
        private void GetFTDI_EEPROM_DeviceInfo(bool GetInfo)
        {
            // The count stays 0 unless GetNumberOfDevices succeeds, and it sets the length of the
            // device list array allocated below.
            UInt32 ftdiDeviceCount = 0;
            FTDI.FT_STATUS ftStatus = FTDI.FT_STATUS.FT_OK;

            // Create new instance of the FTDI class
            FTDI myFtdiDevice = new FTDI();
            // The status of this count call decides everything that follows, because a failure
            // here ends the method before any device is opened.
            ftStatus = myFtdiDevice.GetNumberOfDevices(ref ftdiDeviceCount);

            // Up to the EEPROM read, every message is gated by GetInfo, so a write run (GetInfo
            // false) stays quiet when the device cannot be found or opened.
            if (ftStatus == FTDI.FT_STATUS.FT_OK)
            {
                // The second call, with an empty string, adds nothing to the text beyond the line
                // above.
                if (GetInfo) { UpdateInfoWindowText("Number of FTDI devices: " + ftdiDeviceCount + "\r\n"); UpdateInfoWindowText(""); }

            }
            else
            {
                if (GetInfo) { UpdateInfoWindowText("Failed to get number of devices (error " + ftStatus.ToString() + ")\r\n"); }
                // No handle has been opened yet, so the method returns without calling Close.
                return;
            }

            // If no devices available, return
            if (ftdiDeviceCount == 0)
            {
                // ftStatus is still FT_OK on this path, so the text shows that status even though
                // the cause is a zero count.
                if (GetInfo) { UpdateInfoWindowText("Failed to get number of devices (error " + ftStatus.ToString() + ")\r\n"); }

            }
            else
            {
                // Allocate storage for device info list
                FTDI.FT_DEVICE_INFO_NODE[] ftdiDeviceList = new FTDI.FT_DEVICE_INFO_NODE[ftdiDeviceCount];
                // Populate our device list
                ftStatus = myFtdiDevice.GetDeviceList(ftdiDeviceList);
                // The list call failed before anything was opened, so the method returns without
                // calling Close.
                if (ftStatus != FTDI.FT_STATUS.FT_OK)
                {
                    if (GetInfo) { UpdateInfoWindowText("Failed to get device list (error " + ftStatus.ToString() + ")\r\n"); }
                    return;
                }

                // Open first device in our list by serial number
                ftStatus = myFtdiDevice.OpenBySerialNumber(ftdiDeviceList[0].SerialNumber);
                // Only entry 0 of the list is used, whatever the count. For example, with two
                // adapters attached, index 0 is opened and index 1 is ignored.
                if (ftStatus != FTDI.FT_STATUS.FT_OK)
                {

                    if (GetInfo) { UpdateInfoWindowText("Failed to open device (error " + ftStatus.ToString() + ")\r\n"); }

                }
                else
                {
                    // Only FT232R devices get EEPROM handling. Any other type skips to the Close
                    // below, and nothing is read, shown or written.
                    if (ftdiDeviceList[0].Type == FTDI.FT_DEVICE.FT_DEVICE_232R)
                    {
                        // ReadFT232REEPROM fills this structure. On a write run, every field
                        // except Description goes back to the device with the values that were
                        // read.
                        FTDI.FT232R_EEPROM_STRUCTURE ft232rData = new FTDI.FT232R_EEPROM_STRUCTURE();

                        // An exception from the read is reported even on a write run, and the
                        // handle is closed before returning.
                        try
                        {
                            // Read FT232R EEPROM device data
                            ftStatus = myFtdiDevice.ReadFT232REEPROM(ft232rData);
                        }
                        catch (FTDI.FT_EXCEPTION) { UpdateInfoWindowText("Exception thrown when calling ReadFT232REEPROM\r\n"); myFtdiDevice.Close(); return; }///end try catch

                        // A failed read status is reported whatever GetInfo is, and the device is
                        // closed before the method ends.
                        if (ftStatus != FTDI.FT_STATUS.FT_OK)
                        {
                            UpdateInfoWindowText("Failed to read device EEPROM (error " + ftStatus.ToString() + ")\r\n");
                            //clean-up
                            myFtdiDevice.Close();
                            return;
                        }



                        // In report mode the EEPROM data is shown and the method returns here, so
                        // nothing after this point runs unless GetInfo is false.
                        if (GetInfo)
                        {
                            // The serial number comes from the device list entry, while the
                            // description comes from the EEPROM structure that was just read.
                            UpdateInfoWindowText("Serial number: " + ftdiDeviceList[0].SerialNumber + "\r\n");
                            UpdateInfoWindowText("Description: " + ft232rData.Description + "\r\n");
                            myFtdiDevice.Close();
                            return;
                        }
                        // Because report mode returned above, GetInfo is false whenever execution
                        // reaches this point.
                        if (GetInfo == false)
                        {
                            //Write Data
                            ft232rData.Description = ApplicationSwName;
                        }
                        // Only Description has changed, so the write sends back the rest of the
                        // structure as read, with ApplicationSwName as the new description.
                        try
                        {
                            if (GetInfo == false)
                            {
                                // The localized progress text is shown before the write, and the
                                // outcome is appended on the same line after it.
                                UpdateInfoWindowText(res_man.GetString("TXT_WRITING_TO_DEVICE_EEPROM", cul));

                                ftStatus = myFtdiDevice.WriteFT232REEPROM(ft232rData);
                                // A failed write prints TXT_FAILED here, and the status check
                                // further down also prints the error code and closes the device.
                                if (ftStatus == FTDI.FT_STATUS.FT_OK)
                                { UpdateInfoWindowText(res_man.GetString("TXT_OK", cul) + "\r\n\n"); }
                                else
                                {
                                    UpdateInfoWindowText(res_man.GetString("TXT_FAILED", cul) + "\r\n\n");
                                }
                            }
                        }
                        catch (FTDI.FT_EXCEPTION) { UpdateInfoWindowText("Exception thrown when calling WriteFT232REEPROM\r\n"); }///end try catch

                        // If the write threw, ftStatus still holds the OK status from the read, so
                        // this check passes and the Close after the block runs.
                        if (ftStatus != FTDI.FT_STATUS.FT_OK)
                        {
                            UpdateInfoWindowText("Failed to write device EEPROM (error " + ftStatus.ToString() + ")\r\n");
                            //clean-up
                            myFtdiDevice.Close();
                            return;
                        }

                    }
                    // Close our device
                    myFtdiDevice.Close();



                }///end else
            }//end if ftdiDeviceCount = 0
        } //end GetFTDI_EEPROM_DeviceInfo


        /// <summary>
        /// Writes the application name and version data to the EEPROM of a connected device, then restarts it.
        /// </summary>
        private bool SetFTDI(string AppName, int AppVersion, bool isWrite)
        {
            // result stays false on every early return. It becomes true only after the try block
            // completes, once the port has been cycled.
            bool result = false;
            UInt32 ftdiDeviceCount = 0;
            FTDI.FT_STATUS ftStatus = FTDI.FT_STATUS.FT_OK;

            // Create new instance of the FTDI class
            FTDI myFtdiDevice = new FTDI();
            // The finally block closes the handle on every exit from this try, including the early
            // returns inside it.
            try
            {
                // A failed count returns false before any device is opened.
                ftStatus = myFtdiDevice.GetNumberOfDevices(ref ftdiDeviceCount);

                if (ftStatus != FTDI.FT_STATUS.FT_OK)
                {
                    return result;
                }

                // If no devices available, return
                if (ftdiDeviceCount == 0)
                {
                    // With no devices attached there is nothing to open, so the method returns
                    // false.
                    return result;
                }

                // Allocate storage for device info list
                FTDI.FT_DEVICE_INFO_NODE[] ftdiDeviceList = new FTDI.FT_DEVICE_INFO_NODE[ftdiDeviceCount];

                // Populate our device list
                ftStatus = myFtdiDevice.GetDeviceList(ftdiDeviceList);

                // Open first device in our list by serial number
                ftStatus = myFtdiDevice.OpenBySerialNumber(ftdiDeviceList[0].SerialNumber);

                // Only the status of OpenBySerialNumber is tested here, because it replaced the
                // list call's status.
                if (ftStatus != FTDI.FT_STATUS.FT_OK)
                {
                    result = false;
                    return result;
                }
                // For a device type other than FT232R, the whole EEPROM block is skipped. The
                // method still shows the success text, cycles the port and returns true.
                if (ftdiDeviceList[0].Type == FTDI.FT_DEVICE.FT_DEVICE_232R)
                {
                    // The structure read into here is written back with only Description changed.
                    FTDI.FT232R_EEPROM_STRUCTURE ft232rData = new FTDI.FT232R_EEPROM_STRUCTURE();

                    // An exception during the read returns false. The finally block closes the
                    // handle.
                    try
                    {
                        // Read FT232R EEPROM device data
                        ftStatus = myFtdiDevice.ReadFT232REEPROM(ft232rData);
                    }
                    catch (FTDI.FT_EXCEPTION) { return false; }///end try catch

                    // A read that reports failure ends the update before anything is written.
                    if (ftStatus != FTDI.FT_STATUS.FT_OK)
                    {
                        //clean-up
                        myFtdiDevice.Close();
                        result = false;
                        return result;
                    }

                    //Write Data
                    ft232rData.Description = appClass.Application;
                    // A failed description write returns false before the user area is touched.
                    try
                    {
                        // The progress line is followed by two newlines, so later text starts
                        // lower down in the info window.
                        UpdateInfoWindowText(res_man.GetString("TXT_WRITING_TO_DEVICE_EEPROM", cul) + "\n\n");

                        // This write stores appClass.Application as the description. The AppName
                        // argument plays no part in it.
                        ftStatus = myFtdiDevice.WriteFT232REEPROM(ft232rData);
                    }
                    catch (FTDI.FT_EXCEPTION)
                    {
                        return false;
                    }///end try catch in the description write
                    // If the description write fails, the method returns false and the finally
                    // block closes the handle.
                    if (ftStatus != FTDI.FT_STATUS.FT_OK) { return false; }

                    // Any exception in the user-area work below, such as an index or length
                    // problem, returns false without writing anything further.
                    try
                    {
                        // bufferSize is set from the size that EEUserAreaSize reports. That size
                        // decides the length of both userArea and readBuffer.
                        uint bufferSize = 0;
                        myFtdiDevice.EEUserAreaSize(ref bufferSize);
                        byte[] userArea = new byte[bufferSize];

                        // The read's status controls the write below. The write runs only after a
                        // successful read, and then only when isWrite is true.
                        ftStatus = myFtdiDevice.EEReadUserArea(userArea, ref bufferSize);

                        // The user area is indexed directly from here on. A zero-length area makes
                        // this line throw, and the catch below returns false.
                        byte[] softwareVersionID = { userArea[0], userArea[1] };
                        // This flag turns true only for the application names listed below. It
                        // decides whether the fetched bytes are copied into the user area.
                        bool isRemoteApplicationUpdated = false;
                        // The default is 20 zero bytes. It is used only if a listed name replaces
                        // it with the web service result.
                        byte[] updatedFTD2XXSector = new byte[20];

                        // These are exact, case-sensitive comparisons against six names. Any other
                        // application name leaves the flag false, and the web service is not
                        // called.
                        if (appClass.Application == "DAVINA2" || appClass.Application == "DAVINA2_CN" || appClass.Application == "DA DONGLE" || appClass.Application == "BRATAVIK_VCI" || appClass.Application == "AL_DONGLE" || appClass.Application == "DA_EECM_VCI")
                        {
                            // The returned array is copied with a fixed length of 20 from offset
                            // 0. If it is shorter than 20 bytes, or userArea is shorter than 24,
                            // Array.Copy throws and the catch returns false.
                            updatedFTD2XXSector = _WebService.J2534(appClass.DeviceID, appClass.Application); //Go get the encrypted content.

                            isRemoteApplicationUpdated = true;
                        }

                        // When isWrite is false, nothing is written. The user area is still read
                        // back if the first read succeeded.
                        if (isWrite && ftStatus == FTDI.FT_STATUS.FT_OK)
                        {
                            // The version is stored big-endian in bytes 0 and 1. For example, 258
                            // (0x0102) gives userArea[0]=0x01 and userArea[1]=0x02. Values above
                            // 0xFFFF keep only their low 16 bits, so 0x12345 gives 0x23 and 0x45.
                            int tempVersion = AppVersion;

                            //Split out the 2 bytes into our array.
                            if (tempVersion > 0xFF)
                            {
                                userArea[0] = System.Convert.ToByte((tempVersion >> 8) & 0xFF);
                                userArea[1] = System.Convert.ToByte(tempVersion & 0xFF);
                            }
                            else
                            {
                                // A negative version makes Convert.ToByte throw OverflowException.
                                // The catch below returns false, and the user area is not written.
                                userArea[0] = 0;
                                // A version from 0 to 255 fits in one byte. For example, 200 gives
                                // userArea[0]=0 and userArea[1]=200.
                                userArea[1] = System.Convert.ToByte(tempVersion);
                            }

                            //Flag this as a validation build or not.
                            if (appClass.isValidationBuild)
                            {
                                // When the flag is off, byte 2 keeps the value read from the
                                // device, and byte 3 is never changed by this method.
                                userArea[2] = 0x56;
                            }

                            // The copied block fills bytes 4 to 23 of the user area. Bytes after
                            // 23 keep their read values.
                            if (isRemoteApplicationUpdated)
                            {
                                //copy the array into the 4rd position of userarea.
                                System.Array.Copy(updatedFTD2XXSector, 0, userArea, 4, 20);
                            }
                            // The whole array is written back, so the bytes that were not modified
                            // return to the device unchanged.
                            ftStatus = myFtdiDevice.EEWriteUserArea(userArea);
                        }

                        // This read-back sets ftStatus for the check below only after a good
                        // read and write, so a failed write still fails the check.
                        byte[] readBuffer = new byte[bufferSize];
                        if (ftStatus == FTDI.FT_STATUS.FT_OK) { ftStatus = myFtdiDevice.EEReadUserArea(readBuffer, ref bufferSize); }
                    }
                    catch (System.Exception ex)
                    {
                        // The exception text is kept only in this local, and the caller just
                        // receives false.
                        string error = ex.Message;
                        return false;
                    }


                    // ftStatus here is the read-back status after a good write. Otherwise it is
                    // the status of the write or of the first read that failed.
                    if (ftStatus != FTDI.FT_STATUS.FT_OK)
                    {
                        //clean-up
                        myFtdiDevice.Close();
                        result = false;
                        return result;
                    }


                }//end  if (ftdiDeviceList[0].Type == FTDI.FT_DEVICE.FT_DEVICE_232R)


                // The progress reset is queued at Background priority, so it may run after the
                // text updates below have been made.
                this.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background,
                new System.Threading.SendOrPostCallback(delegate(object e)
                {
                    //Update UI code goes here
                    progressBar1.Value = 0;
                }), null);
                
                 // The info window is cleared first, so only the success and restart text remains
                 // before the port is cycled.
                 ClearInfoWindowText();
                    DoEvents();
                UpdateInfoWindowText(res_man.GetString("TXT_DEVICE_UPDATE_SUCCESS", cul) + "\r\n\n" + res_man.GetString("TXT_DEVICE_RESTART", cul));
               // The calling thread sleeps for 2000 ms, so the message stays on screen before
               // CyclePort is called.
               Thread.Sleep(2000);
                // The CyclePort status is not checked. This path returns true whatever it reports.
                ftStatus = myFtdiDevice.CyclePort();
                //clean-up
                myFtdiDevice.Close();

            }
            catch (Exception ex)
            {
                // As in the inner catch, the message is kept only locally, and false tells the
                // caller the update did not finish.
                string error = ex.Message;
                return false;
            }

            finally
            {
                // This Close also runs after the explicit Close calls on the success and failure
                // paths, so it can follow a handle that is already closed.
                myFtdiDevice.Close();
            }
            // Any path that falls through the try returns true; a caught exception returns false.
            result = true;

            // True means the try block ran to its end: the port was cycled and the EEPROM steps
            // either succeeded or were skipped for a device that is not FT232R.
            return result;
        } //end SetFTDI

        /// <summary>
        /// Writes the application name and version data to the EEPROM of a connected device without reporting progress.
        /// </summary>
        private bool SetFTDISilent(string AppName, int AppVersion, bool isWrite)
        {
            // The flow is the same as SetFTDI, but this method shows no writing or success text,
            // and the name list for fetching the web service block is shorter.
            bool result = false;
            UInt32 ftdiDeviceCount = 0;
            FTDI.FT_STATUS ftStatus = FTDI.FT_STATUS.FT_OK;

            // Create new instance of the FTDI class
            FTDI myFtdiDevice = new FTDI();
            // As in SetFTDI, the finally block below closes the handle on every exit from this
            // try.
            try
            {
                ftStatus = myFtdiDevice.GetNumberOfDevices(ref ftdiDeviceCount);

                if (ftStatus != FTDI.FT_STATUS.FT_OK)
                {
                    return result;
                }

                // If no devices available, return
                if (ftdiDeviceCount == 0)
                {
                    return result;
                }

                // Allocate storage for device info list
                FTDI.FT_DEVICE_INFO_NODE[] ftdiDeviceList = new FTDI.FT_DEVICE_INFO_NODE[ftdiDeviceCount];

                // Populate our device list
                ftStatus = myFtdiDevice.GetDeviceList(ftdiDeviceList);

                // Open first device in our list by serial number
                ftStatus = myFtdiDevice.OpenBySerialNumber(ftdiDeviceList[0].SerialNumber);

                if (ftStatus != FTDI.FT_STATUS.FT_OK)
                {
                    result = false;
                    return result;
                }
                // A device that is not FT232R again skips straight to the port cycle and returns
                // true.
                if (ftdiDeviceList[0].Type == FTDI.FT_DEVICE.FT_DEVICE_232R)
                {
                    FTDI.FT232R_EEPROM_STRUCTURE ft232rData = new FTDI.FT232R_EEPROM_STRUCTURE();

                    try
                    {
                        // Read FT232R EEPROM device data
                        ftStatus = myFtdiDevice.ReadFT232REEPROM(ft232rData);
                    }
                    catch (FTDI.FT_EXCEPTION) { return false; }///end try catch

                    if (ftStatus != FTDI.FT_STATUS.FT_OK)
                    {
                        //clean-up
                        myFtdiDevice.Close();
                        result = false;
                        return result;
                    }

                    //Write Data
                    ft232rData.Description = appClass.Application;
                    try
                    {
                        // The description write shows no progress text here. Only its status and
                        // any exception decide whether the method goes on.
                        ftStatus = myFtdiDevice.WriteFT232REEPROM(ft232rData);
                    }
                    catch (FTDI.FT_EXCEPTION)
                    {
                        return false;
                    }///end try catch in the description write
                    // A failed description write returns false before the user area is read.
                    if (ftStatus != FTDI.FT_STATUS.FT_OK) { return false; }

                    try
                    {
                        uint bufferSize = 0;
                        myFtdiDevice.EEUserAreaSize(ref bufferSize);
                        byte[] userArea = new byte[bufferSize];

                        // The read's status gates the write below in the same way as in SetFTDI.
                        ftStatus = myFtdiDevice.EEReadUserArea(userArea, ref bufferSize);

                        // A zero-length user area makes this indexing throw, and the catch below
                        // returns false.
                        byte[] softwareVersionID = { userArea[0], userArea[1] };
                        bool isRemoteApplicationUpdated = false;
                        byte[] updatedFTD2XXSector = new byte[20];
                        // Only three names trigger the web service fetch here. The other three
                        // names that SetFTDI accepts write their user area without the fetched
                        // block.
                        if (appClass.Application == "DAVINA2" || appClass.Application == "DAVINA2_CN"  || appClass.Application == "DA DONGLE")
                        {
                            updatedFTD2XXSector = _WebService.J2534(appClass.DeviceID, appClass.Application); //Go get the encrypted content.
                            isRemoteApplicationUpdated = true;
                        }

                        // The version bytes, the validation byte and the fetched block are built
                        // the same way as in SetFTDI before the single write.
                        if (isWrite && ftStatus == FTDI.FT_STATUS.FT_OK)
                        {
                            int tempVersion = AppVersion;

                            //Split out the 2 bytes into our array.
                            if (tempVersion > 0xFF)
                            {
                                userArea[0] = System.Convert.ToByte((tempVersion >> 8) & 0xFF);
                                userArea[1] = System.Convert.ToByte(tempVersion & 0xFF);
                            }
                            else
                            {
                                userArea[0] = 0;
                                // A negative version throws OverflowException in Convert.ToByte,
                                // and the catch returns false before the write.
                                userArea[1] = System.Convert.ToByte(tempVersion);
                            }

                            //Flag this as a validation build or not.
                            if (appClass.isValidationBuild)
                            {
                                // Byte 2 changes only for validation builds. Otherwise it keeps
                                // the value read from the device.
                                userArea[2] = 0x56;
                            }

                            if (isRemoteApplicationUpdated)
                            {
                                //copy the array into the 4rd position of userarea.
                                System.Array.Copy(updatedFTD2XXSector, 0, userArea, 4, 20);
                            }
                            // The whole user-area array is written in one call, including the
                            // bytes that were not modified.
                            ftStatus = myFtdiDevice.EEWriteUserArea(userArea);
                        }

                        byte[] readBuffer = new byte[bufferSize];
                        // The read-back replaces ftStatus only when the previous step succeeded,
                        // so an earlier failure still reaches the check below.
                        if (ftStatus == FTDI.FT_STATUS.FT_OK) { ftStatus = myFtdiDevice.EEReadUserArea(readBuffer, ref bufferSize); }
                    }
                    catch (System.Exception ex)
                    {
                        string error = ex.Message;
                        return false;
                    }


                    // A failed read, write or read-back closes the device and returns false
                    // without cycling the port.
                    if (ftStatus != FTDI.FT_STATUS.FT_OK)
                    {
                        //clean-up
                        myFtdiDevice.Close();
                        result = false;
                        return result;
                    }


                }//end  if (ftdiDeviceList[0].Type == FTDI.FT_DEVICE.FT_DEVICE_232R)


                // The progress reset is queued asynchronously at Background priority. It is the
                // only visible sign of this method apart from clearing the info window.
                this.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background,
                new System.Threading.SendOrPostCallback(delegate(object e)
                {
                    //Update UI code goes here
                    progressBar1.Value = 0;
                }), null);

                ClearInfoWindowText();
                DoEvents();
                // The thread pauses 2000 ms before the port cycle even though no message is shown.
                Thread.Sleep(2000);
                // The CyclePort status is overwritten by nothing and checked by nothing, so the
                // method returns true either way.
                ftStatus = myFtdiDevice.CyclePort();
                //clean-up
                myFtdiDevice.Close();

            }
            catch (Exception ex)
            {
                string error = ex.Message;
                return false;
            }

            finally
            {
                myFtdiDevice.Close();
            }
            // Reached only when the try block finished without an exception or an early return.
            result = true;

            return result;
        }


        /// <summary>
        /// Opens the first connected device, reports the update as successful and cycles its USB port.
        /// </summary>
        private bool CycleUSBPort()
        {
            // Stays false unless the open succeeds and the steps through CyclePort complete
            // without an exception.
            bool result = false;

            UInt32 ftdiDeviceCount = 0;
            FTDI.FT_STATUS ftStatus = FTDI.FT_STATUS.FT_OK;

            // Create new instance of the FTDI class
            FTDI myFtdiDevice = new FTDI();

            try
            {
                // A failed count returns false before the device list is requested.
                ftStatus = myFtdiDevice.GetNumberOfDevices(ref ftdiDeviceCount);

                if (ftStatus != FTDI.FT_STATUS.FT_OK)
                {
                    return result;
                }
                // If no devices available, return
                if (ftdiDeviceCount == 0)
                {
                    return result;
                }
                // Allocate storage for device info list
                FTDI.FT_DEVICE_INFO_NODE[] ftdiDeviceList = new FTDI.FT_DEVICE_INFO_NODE[ftdiDeviceCount];

                // Populate our device list
                ftStatus = myFtdiDevice.GetDeviceList(ftdiDeviceList);

                // If entry 0 is null, no open happens, and the check below tests the status of
                // GetDeviceList instead.
                if (ftdiDeviceList[0] != null)
                {
                    // Open first device in our list by serial number
                    ftStatus = myFtdiDevice.OpenBySerialNumber(ftdiDeviceList[0].SerialNumber);
                }
                // A failed open returns false. The finally block still runs Close on the handle.
                if (ftStatus != FTDI.FT_STATUS.FT_OK)
                {
                    return result;
                }

                // The progress bar reset is queued at Background priority, so it can run after the
                // text below.
                this.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background,
                new System.Threading.SendOrPostCallback(delegate(object e)
                {
                    //Update UI code goes here
                    progressBar1.Value = 0;
                }), null);

                ClearInfoWindowText();
                DoEvents();
                // The success and restart text is shown before the port is cycled, and whatever
                // CyclePort returns does not change it.
                UpdateInfoWindowText(res_man.GetString("TXT_DEVICE_UPDATE_SUCCESS", cul) + "\r\n\n" + res_man.GetString("TXT_DEVICE_RESTART", cul));
                // Cycling the port makes the device re-enumerate. The handle is closed below.
                ftStatus = myFtdiDevice.CyclePort();
                // Set to true straight after CyclePort, whose status is not examined.
                result = true;
            }
            catch (Exception ex)
            {
                string error = ex.Message;
                // Any exception, including one from the UI calls above, gives false. The finally
                // block still closes the handle.
                result = false;
            }
            finally
            {
                // Close runs on every path through the try, including the early returns.
                myFtdiDevice.Close();
            }

            return result;
        }



        /// <summary>
        /// Opens the first connected device and cycles its port.
        /// </summary>
        private bool CyclePort()
        {
            // False is returned on a failed count, when no devices are attached, on a failed open
            // and on any exception.
            bool result = false;

            try
            {
                // The counter, status and FTDI instance are declared inside the try, so they are
                // not visible to the catch below.
                uint ftdiDeviceCount = 0;
                FTDI.FT_STATUS ftStatus = FTDI.FT_STATUS.FT_OK;

                // Create new instance of the FTDI class
                FTDI myFtdiDevice = new FTDI();
                // The count status decides whether the method goes on. The empty branch below
                // simply falls through when the status is OK.
                ftStatus = myFtdiDevice.GetNumberOfDevices(ref ftdiDeviceCount);

                if (ftStatus == FTDI.FT_STATUS.FT_OK)
                { }
                else
                {
                    // A failed count returns false straight away.
                    return result;

                }

                // If no devices available, return
                if (ftdiDeviceCount == 0)
                {
                    return result;
                }
                // Allocate storage for device info list
                FTDI.FT_DEVICE_INFO_NODE[] ftdiDeviceList = new FTDI.FT_DEVICE_INFO_NODE[ftdiDeviceCount];



                // Populate our device list
                ftStatus = myFtdiDevice.GetDeviceList(ftdiDeviceList);
                // The status of GetDeviceList is replaced here, so only the open status is tested
                // below.
                ftStatus = myFtdiDevice.OpenBySerialNumber(ftdiDeviceList[0].SerialNumber);

                if (ftStatus != FTDI.FT_STATUS.FT_OK)
                {
                    return result;
                }
                // The statuses from CyclePort and Close overwrite each other, and neither affects
                // the result.
                ftStatus = myFtdiDevice.CyclePort();
                ftStatus = myFtdiDevice.Close();

            }////end try
            catch (Exception ex)
            {
                // The full exception, including the stack trace, goes to the trace listeners, and
                // the method returns false.
                System.Diagnostics.Trace.WriteLine(ex.ToString());
                return result;
            }


            // Only the early status returns above and a caught exception give false.
            result = true;

            return result;
        }


        /// <summary>
        /// Called when the Dump Button is clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button5_Click(object sender, RoutedEventArgs e)
        {
            // Each click creates a new worker, so repeated clicks can run several EEPROM reads at
            // the same time. The work runs on a thread-pool thread, not the UI thread.
            BackgroundWorker bworkerFTD2XXReadEEPROM = new BackgroundWorker();
            bworkerFTD2XXReadEEPROM.RunWorkerCompleted += new RunWorkerCompletedEventHandler(readBgWorker_RunWorkerCompleted);
            bworkerFTD2XXReadEEPROM.DoWork += new DoWorkEventHandler(readBgWorker_DoWork);
            bworkerFTD2XXReadEEPROM.RunWorkerAsync();

        }

        private void readBgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Passing true selects report mode, which only reads and shows the serial number and
            // description and writes nothing to the device.
            GetFTDI_EEPROM_DeviceInfo(true);
        }

        /// <summary>
        /// Completion has no follow-up work, because all output is written during the read itself.
        /// </summary>
        private void readBgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        #region Click Events

        protected void btnCheckForUpdates_Click(object sender, RoutedEventArgs e)
        {
            // The connection result is stored on appClass before the checks, so other code sees
            // the latest state even when the checks below fail.
            appClass.isConnected = new DAFTDI().GetDeviceConnected();
            if (appClass.isConnected)
            {

                // Each step runs only if the one before it returned true, so a failure in either
                // call skips the display and GetApplications.
                bool isGotFTDIDeviceInfo = GetFTDIDeviceInfo();
                if (isGotFTDIDeviceInfo)
                {
                    isGotFTDIDeviceInfo = new DAFTDI().GetFTDI();
                }

                if (isGotFTDIDeviceInfo)
                {
                    //Now check for the App Updates
                    ClearInfoWindowText();
                    // The four fields shown come from appClass as filled by the calls above. The
                    // info window is cleared first, so earlier text is removed.
                    UpdateInfoWindowText("DeviceID: " + appClass.DeviceID + "\n");
                    UpdateInfoWindowText("Application: " + appClass.Application + "\n");
                    UpdateInfoWindowText("SerialNumber: " + appClass.SerialNumber + "\n");
                    UpdateInfoWindowText("Version: " + appClass.Version + "\n");
                    // The application list is requested only after the device details have been
                    // shown.
                    GetApplications();
                }
            }
        }
        #endregion


        #region BackgroundWorker


        /// <summary>
        /// The whole body sits in one try block, and any exception ends the worker silently. In
        /// that case the form re-enable and the isSendingFeedback reset near the end are skipped.
        /// </summary>
        private void BworkerThread512SessionData_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {

                // Send is the highest dispatcher priority, so the wait message runs ahead of other
                // queued UI work. It is still queued asynchronously from this worker thread.
                this.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Send,
                new System.Threading.SendOrPostCallback(delegate(object ctx)
                {
                    txtBlockHome.Text = "\nPlease wait - Downloading session feedback data, do not disconnect your device...";
                }), null);


                // SessionID is filled by reference from the device. Values of 0 or less count as
                // no session.
                long SessionID = 0;
                int iLoop = 0;
                bool isSessionComplete = false;

                //Get the SessionID from the device
                isSessionComplete = GetSession(ref SessionID);
                iLoop = 0;
                // Erasing and flashing happen only when GetSession reports a completed session and
                // a positive ID. Otherwise the worker goes straight to hiding the status controls.
                if (isSessionComplete && SessionID > 0) // 512 session has been completed...  
                {
                    //erase the sessiom 
                    this.Dispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.Send,
                    new System.Threading.SendOrPostCallback(delegate(object ctx)
                    {
                        txtBlockHome.Text = "\nPlease wait - Erasing feedback data, do not disconnect your device...";
                    }), null);


                    bool result = false;

                    // EraseSession is tried at most three times. For example, if every call fails,
                    // iLoop goes 1, 2, 3, the guard breaks on the fourth pass, and the worker
                    // carries on with result false.
                    while (!result)
                    {
                        if (iLoop > 2)
                        {
                            break;
                        }

                        result = EraseSession(this, null);
                        iLoop++;
                    }
              
                    // These two fields are reset before the XML is fetched, so a failure below
                    // leaves S19File empty, not holding older data.
                    appClass.currentApplication = "XML text";
                    appClass.S19File = string.Empty;

                    try
                    {
                        Window1.s19Type s19Type = Window1.s19Type.Lookup;
                        string sXML = string.Empty;

                        DataView viewXMLContents = null;
                        DataTable tableXMLContents = null;
                        // A null dataset, or a null table, leaves sXML empty. An empty string is
                        // then passed on to FlashPlatformXML.
                        DataSet datasetXMLContents = _WebService.GetPlatformXMLData();

                        if (datasetXMLContents != null)
                        {
                            tableXMLContents = datasetXMLContents.Tables[0];
                        }

                        if (tableXMLContents != null)
                        { viewXMLContents = tableXMLContents.DefaultView; }

                        if (viewXMLContents != null)
                        {
                            // Each row overwrites sXML, so only the last row's Data reaches
                            // S19File.
                            foreach (DataRowView drviewXMLContents in viewXMLContents)
                            {
                                sXML = drviewXMLContents["Data"].ToString();
                                //the start of the data is hex encoded, convert the first 100 characters to ASCII then add the rest back on
                                string sFirst100Chars = sXML.Substring(0, 200);
                                // A row shorter than 200 characters makes Substring throw. The
                                // catch then skips FlashPlatformXML for this run.
                                string sRest = sXML.Substring(200, sXML.Length - 200);
                                // Only the first 200 characters pass through HexToString, and the
                                // remainder is appended unchanged.
                                sFirst100Chars = HexToString(sFirst100Chars);
                                sXML = sFirst100Chars + sRest;
                            }
                        }



                        s19Type = Window1.s19Type.Lookup;
                        // The name becomes "XML text data" because " data" is appended to the
                        // value set above.
                        appClass.currentApplication = appClass.currentApplication + " data";
                        appClass.S19File = sXML;
                        // The flash uses the Lookup type with the text just stored in
                        // appClass.S19File.
                        FlashPlatformXML(s19Type, true);

                    }
                    catch (Exception ex)
                    {
                        // A failed fetch or flash is swallowed here, and the worker goes on to
                        // hide the status controls.
                        string error = ex.Message;
                    }
                    this.Dispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.Send,
                    new System.Threading.SendOrPostCallback(delegate(object ctx)
                    {
                        progressBarHome.Visibility = Visibility.Hidden;
                    }), null);

                    this.Dispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.Send,
                    new System.Threading.SendOrPostCallback(delegate(object ctx)
                    {
                        txtBlockHome.Visibility = Visibility.Hidden;
                    }), null);

                }
                // This hide runs on both paths, whether or not a session was found, so the text
                // block ends up hidden after the worker.
                this.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Send,
                new System.Threading.SendOrPostCallback(delegate(object ctx)
                {
                    txtBlockHome.Visibility = Visibility.Hidden;
                }), null);

                // This runs whether or not a session was found, so the registration fields are
                // always restored at the end of the worker; the completion handler enables the rest.
                Bworker512SessionDataEnableForm(true);

                // The flag is cleared here and again in the completion handler. Only the worker
                // itself clears it if the completion handler never runs.
                appClass.isSendingFeedback = false;

                this.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Send,
                new System.Threading.SendOrPostCallback(delegate(object ctx)
                {
                    progressBarHome.Visibility = Visibility.Hidden;
                }), null);

            }
            catch (Exception ex)
            {
                // Any exception ends the worker silently. The completion handler still re-enables
                // the form and refreshes the list.
                string error = ex.Message;
            }
        }

        /// <summary>
        /// The form that GetApplications disabled for the upload is enabled again and the list is
        /// refreshed on completion, after the worker has already cleared isSendingFeedback itself.
        /// </summary>
        private void BworkerThread512SessionData_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            appClass.isSendingFeedback = false;
            EnableForm(true);
            GetApplications();
        }

        #endregion

        #region Banners Code

        /// <summary>
        /// The banner worker needs no follow-up on completion, because the delegate it queues does
        /// all of the display work.
        /// </summary>
        private void BworkerThreadBanners_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            #region intentionally left blank

            #endregion
        }

        /// <summary>
        /// All the work, including the web service call and both fade loops, runs inside one
        /// delegate queued to the UI thread at Background priority. Exceptions raised inside the
        /// delegate surface on the dispatcher, not in the catch blocks below.
        /// </summary>
        private void BworkerThreadBanners_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                this.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background,
                new System.Threading.SendOrPostCallback(delegate(object ctx)
                {
                    // Adverts are fetched only while the dictionary is empty. Later runs reuse it,
                    // and a fetch that returns nothing is tried again on the next run.
                    if (appClass.adverts.Count == 0)
                    {
                        DataView viewBannerData = null;
                        DataTable tableBannerData = null;
                        DataSet datasetBannerData = null;

                        try
                        {
                            string language = cul.Name;
                            // In debug mode, the parent culture's name is used instead of the full
                            // culture name.
                            if (isDebug)
                            {
                                language = cul.Parent.ToString();
                            }

                            // A name longer than two characters is cut to its first two, for
                            // example "zh-CN" becomes "zh". A two-letter name such as "en" passes
                            // through unchanged and skips the font switch.
                            if (language.Length > 2)
                            {
                                language = language.Substring(0, 2);
                                // The three font changes apply only to Chinese and are made before
                                // the banner data is requested.
                                if (language == "zh")
                                {
                                    advertText1.FontFamily = new System.Windows.Media.FontFamily("Arial Unicode MS");
                                    advertTitle1.FontFamily = new System.Windows.Media.FontFamily("Arial Unicode MS");
                                    mainAppWindow.FontFamily = new System.Windows.Media.FontFamily("Arial Unicode MS");
                                }
                            }

                            // The two-letter language code selects which banner rows the web
                            // service returns.
                            datasetBannerData = _WebService.GetAllBannerData(language);
                        }
                        catch (WebException)
                        {
                            // A WebException marks the web service as unavailable and leaves the
                            // delegate. Fading, rotation and the timer change are skipped on this
                            // run.
                            appClass.isWebserviceAvailable = false; // we had no connection so exit!
                            return;
                        }
                        catch (System.Web.Services.Protocols.SoapException)
                        {
                            // A SoapException also leaves the delegate, but
                            // appClass.isWebserviceAvailable is left as it was.
                            return;
                        }

                        if (datasetBannerData != null)
                        {
                            // Only the first table of the dataset is read.
                            tableBannerData = datasetBannerData.Tables[0];
                        }

                        if (tableBannerData != null)
                        { viewBannerData = tableBannerData.DefaultView; }

                        // Adverts are keyed from 0 in row order, skipping rows without an image.
                        // ContainsKey keeps a repeated index from throwing on Add.
                        int i = 0;
                        if (viewBannerData != null)
                        {
                            foreach (DataRowView drviewBannerData in viewBannerData)
                            {
                                // Rows with no image are skipped before i is incremented, so the
                                // keys stay contiguous. For example, rows A, one with no image,
                                // and C get keys 0 and 1.
                                if (drviewBannerData["Image"] == DBNull.Value) { continue; }
                                AppClass.Adverts ad = new AppClass.Adverts();
                                ad.image = (byte[])drviewBannerData["Image"];
                                ad.text = drviewBannerData["Text"].ToString();
                                ad.title = drviewBannerData["Title"].ToString();
                                if (!appClass.adverts.ContainsKey(i))
                                {
                                    appClass.adverts.Add(i, ad);
                                }
                                i++;
                            }

                        }
                    }
                    // With a step of 0.0001, each fade loop runs about 10,000 times before its
                    // condition fails.
                    double opacityStep = 0.0001;
                    // The fade-out happens only at the 15000 interval. The first run at 1000
                    // switches the banner with no fade.
                    if (timerAdBanner.Interval == 15000)
                    {
                        while (advertImage1.Opacity >= 0)
                        {
                            advertImage1.Opacity = advertImage1.Opacity - opacityStep;
                            advertText1.Opacity = advertImage1.Opacity;
                            advertTitle1.Opacity = advertText1.Opacity;
                        }//end while opacity
                    }//end if
                    // Every entry is scanned, and the one whose key equals iImage supplies the
                    // text, the title and a new image stream.
                    foreach (KeyValuePair<int, AppClass.Adverts> kvp in appClass.adverts)
                    {
                        if (kvp.Key == appClass.iImage)
                        {
                            if (stream != null)
                            {
                                // The previous stream is flushed before it is replaced. It is not
                                // disposed here.
                                stream.Flush();
                            }
                            // If iImage matches no key (for example, with no adverts), stream
                            // keeps its previous value. While it is still null no image is set.
                            stream = new MemoryStream(kvp.Value.image);
                            advertText1.Text = kvp.Value.text;
                            advertTitle1.Text = kvp.Value.title;
                        }
                    }

                    // stream is a field and keeps the last advert's bytes, so the most recent
                    // image is loaded even when no key matched this run.
                    if (stream != null)
                    {
                        // BeginInit and EndInit wrap the StreamSource assignment, and the bitmap
                        // is built from the stream when EndInit is called.
                        BitmapImage bmp = new BitmapImage();
                        bmp.BeginInit();
                        bmp.StreamSource = stream;
                        bmp.EndInit();

                        advertImage1.Source = bmp;
                    }
                    // iImage steps forward and wraps. With three adverts it goes 0, 1, 2, 0. With
                    // none, Count - 1 is -1, so it resets to 0.
                    if (appClass.iImage < appClass.adverts.Count - 1)
                    { appClass.iImage++; }
                    else { appClass.iImage = 0; }
                    // if we are doing a fade, drive the fade up to opaque from here
                    if (timerAdBanner.Interval == 15000)
                    {
                        // The fade-in mirrors the fade-out, stepping all three opacities together
                        // until the image goes above 1.
                        while (advertImage1.Opacity <= 1)
                        {
                            advertImage1.Opacity = advertImage1.Opacity + opacityStep;
                            advertText1.Opacity = advertImage1.Opacity;
                            advertTitle1.Opacity = advertText1.Opacity;
                        }
                    }
                    // After the first quick run, the timer is restarted at 15000, so every later
                    // run fades and waits 15000 between changes.
                    if (timerAdBanner.Interval == 1000)
                    {
                        timerAdBanner.Stop();
                        timerAdBanner.Interval = 15000;
                        timerAdBanner.Enabled = true;
                        timerAdBanner.Start();
                    }

                }), null);

            }
            catch (System.Web.Services.Protocols.SoapHeaderException)
            {
            }
            catch (System.Web.Services.Protocols.SoapException)
            {
            }
            catch (System.Exception)
            {
            }

        }
        #endregion

        #region Claims Tab

        /// <summary>
        /// Creates the DTC Tab
        /// </summary>
        private void CreateDTCTab()
        {
            // Only the first slot's label and VIN box are made visible. No other controls are
            // changed.
            lblDTCSlot1.Visibility = Visibility.Visible;
            txtSlot1VIN.Visibility = Visibility.Visible;
        }
        #endregion

        #region Other methods

        /// <summary>
        /// The match is case-insensitive on eight English language names, and each one is replaced
        /// by its localized resource string. An unknown name is returned unchanged. A null name
        /// throws on ToLower, the catch swallows it, and null is returned.
        /// </summary>
        private string GetTranslation(string language)
        {
            try
            {
                // Each branch calls ToLower on the input again. Only the first matching name is
                // translated.
                if ("english" == language.ToLower())
                {
                    language = res_man.GetString("TXT_ENGLISH", cul);
                }

                else if ("french" == language.ToLower())
                {
                    language = res_man.GetString("TXT_FRENCH", cul);
                }
                else if ("german" == language.ToLower())
                {
                    language = res_man.GetString("TXT_GERMAN", cul);
                }
                else if ("italian" == language.ToLower())
                {
                    language = res_man.GetString("TXT_ITALIAN", cul);
                }
                else if ("spanish" == language.ToLower())
                {
                    language = res_man.GetString("TXT_SPANISH", cul);
                }
                else if ("dutch" == language.ToLower())
                {
                    language = res_man.GetString("TXT_DUTCH", cul);
                }
                else if ("portuguese" == language.ToLower())
                {
                    language = res_man.GetString("TXT_PORTUGUESE", cul);
                }
                else if ("chinese" == language.ToLower())
                {
                    language = res_man.GetString("TXT_CHINESE", cul);
                }



            }
            catch (Exception)
            {

            }
            // Also reached after a caught exception, in which case the input is returned as it
            // came in.
            return language;

        }

        /// <summary>
        /// Reads the stored language, translates it, and shows it in sentence case. For example,
        /// "deutsch" is shown as "Deutsch".
        /// </summary>
        private void DisplayLanguageFromReg()
        {

            try
            {
                    // Get512LanguageFromReg supplies the language name that is translated and
                    // capitalized below.
                    string language = Get512LanguageFromReg();
                    language = GetTranslation(language);

                    // The first letter is upper-cased and the rest lower-cased. An empty or null
                    // name makes Substring throw, and the catch leaves every label unchanged.
                    lblLanguageFromReg.Content = res_man.GetString("TXT_CURRENT_LANGUAGE", cul) + language.Substring(0, 1).ToUpper() + language.Substring(1, language.Length - 1).ToLower();
                    // The same capitalized name appears both in lblLanguageFromReg and in the
                    // lblFirmware and lblFirmwareText pair, and the two labels in that pair are
                    // made visible.
                    lblFirmware.Content = res_man.GetString("TXT_CURRENT_LANGUAGE", cul);
                    lblFirmwareText.Content = language.Substring(0, 1).ToUpper() + language.Substring(1, language.Length - 1).ToLower();
                    lblFirmware.Visibility = Visibility.Visible;
                    lblFirmwareText.Visibility = Visibility.Visible;
            }
            catch (Exception)
            {

            }
        }

        #endregion



    }//end class Window1
}//end namespace
