/*
 * Writes a firmware image into device flash at 0x1E0000 through DACommsWrapper, and reads
 * identifying details from the device, from its FTDI USB EEPROM and from a local S19 file. Each
 * transfer method first builds one byte array: a fixed-length header, then a payload that is
 * Latin-1 text, hex-decoded text or raw bytes. It wraps that array in the shared mem stream and
 * sends it in 256-byte reads, each split into writes of at most 100 payload bytes behind a 3-byte
 * big-endian flash address. Connection state lives in appClass flags: PlatformXML lists and
 * configures the device only while those flags are false, then clears both and resets the device
 * before returning. The Get Firmware handler talks to the device synchronously on the UI thread,
 * while button4 runs GetFTDI_EEPROM_DeviceInfo on a BackgroundWorker.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using DA.Utility;

using System.Threading;
using System.ComponentModel;
using FTD2XX_NET;
using System.IO;
using System.Security.Cryptography;
using System.Globalization;
using System.Data.OleDb;
using System.Data;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using System.Windows.Threading;
using GarraNia.WebService;


namespace GarraNia
{
    public partial class Window1 : System.Windows.Window, IProgressContext
    {
        #region Methods

        #region Binary Version of S19 Download (fast version)

        /// <summary>
        /// Sends appClass.S19File to flash starting at 0x1E0000 and returns true only when at least
        /// one chunk was read and every write returned 0. The first 98 characters go out as ASCII
        /// passed through AddLinefeed, and the rest go out one byte per character. An empty S19File
        /// sends nothing and returns false. A null or shorter-than-98 string throws in Substring,
        /// which the catch turns into false.
        /// </summary>
        public bool SendS19Text(String FirmwareFile)
        {
            bool bSuccess;

            bSuccess = false;

            FileStream fs = null;
            BinaryReader br = null;


            try
            {
                SendOrPostCallback OnResetProgress = null;
                SendOrPostCallback OnSetProgressText = null;

                byte[] BufferData = new Byte[300];

                // Starting flash address; it is split into three big-endian bytes for each packet,
                // so only its low 24 bits reach the device.
                int flashAddress = 0X1E0000;

                // Holds the 3-byte address followed by up to 256 payload bytes, so at most 259 of
                // its 500 bytes are used.
                byte[] SendBuffer = new byte[500];

                int BytesRead = 0;

                if (appClass.S19File != string.Empty)
                {

                    byte[] header = Encoding.ASCII.GetBytes(appClass.S19File.Substring(0, 98));
                    header = AddLinefeed(header);

                    // Code page 28591 maps each character from U+0000 to U+00FF to the single byte
                    // of the same value, so the payload keeps one byte per character, including
                    // values above 0x7F.
                    byte[] data = Encoding.GetEncoding(28591).GetBytes(appClass.S19File.Substring(98, appClass.S19File.Length - 98));

                    // The header comes first, so the device receives the linefeed-adjusted header
                    // at 0x1E0000 with the payload directly after it.
                    byte[] arrayS19 = new byte[header.Length + data.Length];
                    Buffer.BlockCopy(header, 0, arrayS19, 0, header.Length);
                    Buffer.BlockCopy(data, 0, arrayS19, header.Length, data.Length);


                    BufferData = arrayS19;

                    // BufferData is both the array behind mem and the target of every read. Each
                    // read copies the next bytes down to the front of the array, which overwrites
                    // only bytes the stream has already passed.
                    mem = new MemoryStream(BufferData);

                    // Posted at Background priority and not awaited, so the progress reset can
                    // reach the UI after the first packets have already gone out.
                    Dispatcher.BeginInvoke(DispatcherPriority.Background, OnResetProgress = e =>
                    {
                        progressBar1.Value = 0;
                    }, null);


                    Dispatcher.BeginInvoke(DispatcherPriority.Background, OnSetProgressText = state =>
                    {
                        if (progressBarHome.Visibility == Visibility.Visible)
                        {
                        }
                    }, null);

                    int index = 0;

                    // Reads take 256 bytes, or the whole array when it is shorter, and the last
                    // read returns whatever remains. For example, a 600-byte image reads as 256,
                    // 256 and 88.
                    int packetSize = Math.Min(256, BufferData.Length);

                    while ((BytesRead = mem.Read(BufferData, index, packetSize)) > 0)
                    {
                        // Zeroing removes leftovers of a longer previous chunk, so a short final
                        // chunk is followed only by zeros in SendBuffer.
                        Array.Clear(SendBuffer, 0, SendBuffer.Length);
                        System.Buffer.BlockCopy(BufferData, 0, SendBuffer, 3, BytesRead);  // add blank space for address

                        // Set at the start of every chunk, so the final result reflects the last
                        // chunk attempted.
                        bSuccess = true;

                        int iLength = BytesRead;

                        // Each write carries at most 100 payload bytes; a chunk shorter than 100
                        // bytes goes out in a single write.
                        int iPacketSize = 100;

                        if (iLength < 100)
                        {
                            iPacketSize = iLength;
                        }

                        // remainingCount is the number of bytes still queued after the current
                        // packet. For a 256-byte read it starts at 156, drops to 56 after the
                        // first write and to 0 after the second.
                        int remainingCount = iLength - iPacketSize;


                        // Each pass writes the packet at the front of the payload area, then
                        // slides the unsent bytes down to offset 3, so the next packet always
                        // starts right after the address bytes.
                        while (iLength > 0)
                        {
                            // Address bytes go most significant first: 0x1E0064 becomes 0x1E,
                            // 0x00, 0x64.
                            SendBuffer[0] = (Byte)((flashAddress >> 16) & 0xFF);
                            SendBuffer[1] = (Byte)((flashAddress >> 8) & 0xFF);
                            SendBuffer[2] = (Byte)(flashAddress & 0xFF);


                            unsafe
                            {
                                // fixed pins SendBuffer so the garbage collector cannot move it
                                // while native code reads through the pointer. The length passed
                                // counts the 3 address bytes plus the payload.
                                fixed (byte* pSendBuffer = SendBuffer)
                                {
                                    // Any nonzero return counts as failure. This break leaves only
                                    // the packet loop, and the check after that loop stops the
                                    // chunk loop.
                                    if (DACommsWrapper._FlashLinearWrite(pSendBuffer, iPacketSize + 3, false) != 0)
                                    {
                                        bSuccess = false;
                                        break;
                                    }
                                }
                            }

                            // Moves the remainingCount bytes that follow the packet just written
                            // down to offset 3. After the last packet remainingCount is 0 and
                            // nothing moves.
                            Buffer.BlockCopy(SendBuffer, iPacketSize + 3, SendBuffer, 3, remainingCount);

                            iLength = iLength - iPacketSize;
                            // flashAddress advances by exactly the payload size that was just
                            // written, so it always holds the address of the next packet.
                            flashAddress += iPacketSize;

                            // Once fewer than 100 bytes remain, the next packet shrinks to exactly
                            // that many. When iLength reaches 0 this sets iPacketSize to 0 and the
                            // loop ends.
                            if (iLength < 100)
                                iPacketSize = iLength;

                            remainingCount = remainingCount - iPacketSize;
                        }

                        if (!bSuccess)
                        {
                            break;
                        }

                        Dispatcher.BeginInvoke(DispatcherPriority.Background, OnSetProgressText = state =>
                        {
                            if (progressBarHome.Visibility == Visibility.Visible)
                            {
                            }
                        }, null);
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception ends the transfer and is reported to the caller as a failure.
                string message = ex.Message;
                bSuccess = false;
            }
            finally
            {
                if (br != null)
                {
                    br.Close();
                    br = null;
                }

                if (fs != null)
                {
                    fs.Close();
                    fs = null;
                }

                // mem is a field of the window rather than a local, so it is closed and cleared on
                // every exit, including after a failed write or an exception.
                if (mem != null)
                {
                    mem.Flush();
                    mem.Close();
                    mem = null;
                }
            }


            return bSuccess;
        }
        #endregion

       

        #region Platform XML
        /// <summary>
        /// Sends appClass.S19File to flash at 0x1E0000 with the same packet scheme as SendS19Text.
        /// Here the 100-character ASCII header is sent as is, and the rest is read as hexadecimal
        /// text, two characters per byte. isHomeTab only chooses which bar is zeroed:
        /// progressBarHome when true, progressBar1 otherwise. A null S19File, or one shorter than
        /// 100 characters, throws inside the try and returns false.
        /// </summary>
        public bool SendS19PlatformXMLPartBinary(bool isHomeTab)
        {
            bool bSuccess;

            bSuccess = false;

            FileStream fs = null;
            BinaryReader br = null;

            try
            {
                SendOrPostCallback OnResetProgress = null;
                SendOrPostCallback OnSetProgressText = null;

                byte[] BufferData = new Byte[300];

                int flashAddress = 0X1E0000;              
                byte[] SendBuffer = new byte[500];
                int BytesRead = 0;

                // Unlike SendS19Text, the header here is 100 characters long and does not go
                // through AddLinefeed.
                byte[] header = Encoding.ASCII.GetBytes(appClass.S19File.Substring(0, 100));

                int totalBytesS19data = appClass.S19File.Length - 100;
                // Each pair of hex characters yields one byte, so a payload of 2n characters fills
                // n bytes.
                byte[] data = new byte[totalBytesS19data / 2];               
                string str = string.Empty;

                int bytecount = 0;
                // i advances by two per pass, once in the body and once in the loop header; for
                // example, payload "1E0A" gives bytes 0x1E and 0x0A. An odd character count makes
                // the last Substring run past the end of the string, and a non-hex character
                // throws FormatException; the catch turns either into false.
                for (int i = 0; i < totalBytesS19data; i++)
                {
                    data[bytecount] = byte.Parse(appClass.S19File.Substring(i + 100, 2), System.Globalization.NumberStyles.HexNumber);
                    i++;
                    bytecount++;
                }

                // The header stays as ASCII text and the payload is raw bytes; they are joined
                // into one image that is sent from 0x1E0000.
                byte[] arrayS19 = new byte[header.Length + data.Length];
                Buffer.BlockCopy(header, 0, arrayS19, 0, header.Length);
                Buffer.BlockCopy(data, 0, arrayS19, header.Length, data.Length);


                BufferData = arrayS19;

                mem = new MemoryStream(BufferData);

                if (isHomeTab)
                {
                    Dispatcher.BeginInvoke(DispatcherPriority.Background, OnResetProgress = e =>
                    {
                        progressBarHome.Value = 0;
                    }, null);

                    Dispatcher.BeginInvoke(DispatcherPriority.Background, OnSetProgressText = state =>
                    {
                    }, null);
                }
                else
                {
                    Dispatcher.BeginInvoke(DispatcherPriority.Background, OnResetProgress = e =>
                    {
                        progressBar1.Value = 0;
                    }, null);

                    Dispatcher.BeginInvoke(DispatcherPriority.Background, OnSetProgressText = state =>
                    {
                        if (progressBarHome.Visibility == Visibility.Visible)
                        {
                        }
                    }, null);
                }


                int index = 0;

                // Same chunking as SendS19Text: 256-byte reads into the front of BufferData, each
                // split into packets of at most 100 payload bytes behind a 3-byte address.
                int packetSize = Math.Min(256, BufferData.Length);



                while ((BytesRead = mem.Read(BufferData, index, packetSize)) > 0)
                {

                    Array.Clear(SendBuffer, 0, SendBuffer.Length);
                    System.Buffer.BlockCopy(BufferData, 0, SendBuffer, 3, BytesRead);  // add blank space for address

                    bSuccess = true;

                    int iLength = BytesRead;

                    int iPacketSize = 100;

                    if (iLength < 100)
                    {
                        iPacketSize = iLength;
                    }

                    int remainingCount = iLength - iPacketSize;


                    // For a final chunk of 88 bytes this loop runs once: iPacketSize is 88,
                    // remainingCount is 0, and flashAddress advances by 88.
                    while (iLength > 0)
                    {
                        SendBuffer[0] = (Byte)((flashAddress >> 16) & 0xFF);
                        SendBuffer[1] = (Byte)((flashAddress >> 8) & 0xFF);
                        SendBuffer[2] = (Byte)(flashAddress & 0xFF);

                        unsafe
                        {
                            fixed (byte* pSendBuffer = SendBuffer)
                            {
                                // A nonzero result marks failure and leaves the packet loop. The
                                // check below then ends the transfer with flashAddress still
                                // holding the address of the failed packet.
                                if (DACommsWrapper._FlashLinearWrite(pSendBuffer, iPacketSize + 3, false) != 0)
                                {
                                    bSuccess = false;
                                    break;
                                }
                            }
                        }

                        Buffer.BlockCopy(SendBuffer, iPacketSize + 3, SendBuffer, 3, remainingCount);

                        iLength = iLength - iPacketSize;
                        flashAddress += iPacketSize;

                        if (iLength < 100)
                            iPacketSize = iLength;

                        remainingCount = remainingCount - iPacketSize;

                    }

                    if (!bSuccess)
                    {
                        break;
                    }

                    if (isHomeTab)
                    {
                        Dispatcher.BeginInvoke(DispatcherPriority.Background, OnSetProgressText = state =>
                        {
                        }, null);
                    }
                    else
                    {
                        Dispatcher.BeginInvoke(DispatcherPriority.Background, OnSetProgressText = state =>
                        {
                            if (progressBarHome.Visibility == Visibility.Visible)
                            {
                            }
                        }, null);
                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions, including parse errors in the hex payload, are reported only through
                // the false return.
                string message = ex.Message;
                bSuccess = false;
            }
            finally
            {
                if (br != null)
                {
                    br.Close();
                    br = null;
                }

                if (fs != null)
                {
                    fs.Close();
                    fs = null;
                }

                if (mem != null)
                {
                    mem.Flush();
                    mem.Close();
                    mem = null;
                }
            }


            return bSuccess;
        }

        #endregion
        #region Binary Part Versions of S19 Download (fast version)
        /// <summary>
        /// Decodes and transfers exactly as SendS19PlatformXMLPartBinary does with isHomeTab false:
        /// a 100-character ASCII header, a hexadecimal payload, writes from 0x1E0000, and
        /// progressBar1 reset. Returns true only if at least one chunk was read and every write of
        /// every chunk returned 0.
        /// </summary>
        public bool SendS19PartBinary(String FirmwareFile)
        {
            bool bSuccess;

            bSuccess = false;

            FileStream fs = null;
            BinaryReader br = null;

            try
            {
                SendOrPostCallback OnSetProgressText = null;

                byte[] BufferData = new Byte[300];

                int flashAddress = 0X1E0000;

                byte[] SendBuffer = new byte[500];
                int BytesRead = 0;

                byte[] header = Encoding.ASCII.GetBytes(appClass.S19File.Substring(0, 100));

                int totalBytesS19data = appClass.S19File.Length - 100;
                byte[] data = new byte[totalBytesS19data / 2];
                string str = string.Empty;

                int bytecount = 0;
                // Worked case: an S19File of 104 characters gives a 4-character payload and 2 data
                // bytes. The 102-byte image is one read, sent as 100 bytes at 0x1E0000 and then 2
                // bytes at 0x1E0064.
                for (int i = 0; i < totalBytesS19data; i++)
                {
                    data[bytecount] = byte.Parse(appClass.S19File.Substring(i + 100, 2), System.Globalization.NumberStyles.HexNumber);
                    i++;
                    bytecount++;
                }

                byte[] arrayS19 = new byte[header.Length + data.Length];
                Buffer.BlockCopy(header, 0, arrayS19, 0, header.Length);
                Buffer.BlockCopy(data, 0, arrayS19, header.Length, data.Length);


                BufferData = arrayS19;

                mem = new MemoryStream(BufferData);

                // Only progressBar1 is zeroed by this method; progressBarHome is left as it is.
                Dispatcher.BeginInvoke(DispatcherPriority.Background, OnSetProgressText = e =>
                {
                    progressBar1.Value = 0;
                }, null);

                Dispatcher.BeginInvoke(DispatcherPriority.Background, OnSetProgressText = state =>
                {
                    if (progressBarHome.Visibility == Visibility.Visible)
                    {
                    }
                }, null);

                int index = 0;

                int packetSize = Math.Min(256, BufferData.Length);

                // The loop ends when Read returns 0 at the end of the stream, or earlier through
                // the break after a failed write.
                while ((BytesRead = mem.Read(BufferData, index, packetSize)) > 0)
                {

                    Array.Clear(SendBuffer, 0, SendBuffer.Length);
                    System.Buffer.BlockCopy(BufferData, 0, SendBuffer, 3, BytesRead);  // add blank space for address

                    bSuccess = true;

                    int iLength = BytesRead;

                    int iPacketSize = 100;

                    if (iLength < 100)
                    {
                        iPacketSize = iLength;
                    }

                    int remainingCount = iLength - iPacketSize;


                    while (iLength > 0)
                    {
                        SendBuffer[0] = (Byte)((flashAddress >> 16) & 0xFF);
                        SendBuffer[1] = (Byte)((flashAddress >> 8) & 0xFF);
                        SendBuffer[2] = (Byte)(flashAddress & 0xFF);

                        unsafe
                        {
                            fixed (byte* pSendBuffer = SendBuffer)
                            {
                                if (DACommsWrapper._FlashLinearWrite(pSendBuffer, iPacketSize + 3, false) != 0)
                                {
                                    bSuccess = false;
                                    break;
                                }
                            }
                        }

                        Buffer.BlockCopy(SendBuffer, iPacketSize + 3, SendBuffer, 3, remainingCount);

                        iLength = iLength - iPacketSize;
                        flashAddress += iPacketSize;

                        if (iLength < 100)
                            iPacketSize = iLength;

                        remainingCount = remainingCount - iPacketSize;

                    }

                    if (!bSuccess)
                    {
                        break;
                    }

                    Dispatcher.BeginInvoke(DispatcherPriority.Background, OnSetProgressText = state =>
                    {
                        if (progressBarHome.Visibility == Visibility.Visible)
                        {
                        }
                    }, null);
                }

            }
            catch (Exception ex)
            {
                string message = ex.Message;
                bSuccess = false;
            }
            finally
            {
                if (br != null)
                {
                    br.Close();
                    br = null;
                }

                if (fs != null)
                {
                    fs.Close();
                    fs = null;
                }

                if (mem != null)
                {
                    mem.Flush();
                    mem.Close();
                    mem = null;
                }
            }


            return bSuccess;
        }

        #endregion


        #region Platform XML - Part Binary

        /// <summary>
        /// Flashes a caller-supplied image whose first 100 bytes are a header, after making sure
        /// the device is listed and host-configured. The header goes through AddLinefeed, and the
        /// remaining bytes follow unchanged, starting at 0x1E0000, with progressBarHome reset. Both
        /// connection flags are cleared and the device is reset before returning, whatever the
        /// outcome. Returns false when the host is not configured, when arrayS19 is null or shorter
        /// than 100 bytes, or when any write returns nonzero.
        /// </summary>
        public bool PlatformXML(byte[] arrayS19)
        {

            bool bSuccess;

            bSuccess = false;

            FileStream fs = null;
            BinaryReader br = null;


            try
            {
                // Listing is skipped when isListDevicesOK is already set. Otherwise a return of 1
                // from _ListDevices counts as found, with up to 100 further attempts 250 ms apart
                // (about 25 seconds) before giving up.
                if(!appClass.isListDevicesOK){
                    if (DACommsWrapper._ListDevices() == 1)
                    {
                        appClass.isListDevicesOK = true;
                    }
                    else
                    {
                        int loop = 0;
                        while (loop < 100)
                        {
                            if (DACommsWrapper._ListDevices() == 1)
                            {
                                appClass.isListDevicesOK = true;
                                break;
                            }
                            loop++;
                            // Thread.Sleep blocks whichever thread called PlatformXML for the
                            // whole retry period.
                            System.Threading.Thread.Sleep(250);
                        }
                    }
                }

                if (appClass.isListDevicesOK)
                {
                    // Configuring is tried only after a successful listing, and only when it has
                    // not already been done. A return of 0 from _HostConfigure(0) counts as
                    // success, with up to 5 attempts 250 ms apart.
                    if (!appClass.isDAVINAHostConfigureOK)
                    {
                        int loop = 0;
                        if (!appClass.isDAVINAHostConfigureOK)
                        {
                            while (loop < 5)
                            {
                                if (DACommsWrapper._HostConfigure(0) == 0)
                                {
                                    appClass.isDAVINAHostConfigureOK = true;
                                    break;
                                }
                                loop++;
                                System.Threading.Thread.Sleep(250);
                            }
                        }
                    }
                    
                }


                // If configuring never succeeded, nothing is sent and bSuccess stays false, but
                // the flag reset and device reset below still run.
                if (appClass.isDAVINAHostConfigureOK)
                {

                    SendOrPostCallback OnResetProgress = null;
                    SendOrPostCallback OnSetProgressText = null;

                    byte[] BufferData = new Byte[300];

                    int flashAddress = 0X1E0000;

                    int BytesRead = 0;

                    byte[] SendBuffer = new byte[500];

                    // The header is copied out of arrayS19 for AddLinefeed. The code does not
                    // assume the returned array is still 100 bytes, so the buffers below are sized
                    // from header.Length.
                    byte[] header = new byte[100];
                    Buffer.BlockCopy(arrayS19, 0, header, 0, 100);
                    header = AddLinefeed(header);

                    // Image length is the adjusted header plus the arrayS19.Length - 100 payload
                    // bytes copied from offset 100.
                    byte[] binaryFileBytes = new byte[arrayS19.Length - 100 + header.Length];
                    Buffer.BlockCopy(header, 0, binaryFileBytes, 0, header.Length);
                    Buffer.BlockCopy(arrayS19, 100, binaryFileBytes, header.Length, arrayS19.Length - 100);


                    BufferData = binaryFileBytes;

                    mem = new MemoryStream(BufferData);


                    // This path always zeroes progressBarHome and never progressBar1.
                    Dispatcher.BeginInvoke(DispatcherPriority.Background, OnResetProgress = e =>
                    {
                        progressBarHome.Value = 0;
                    }, null);

                    Dispatcher.BeginInvoke(DispatcherPriority.Background, OnSetProgressText = state =>
                    {
                    }, null);



                    int index = 0;

                    int packetSize = Math.Min(256, BufferData.Length);

                    // Chunking and packet splitting follow SendS19Text: up to 256 bytes per read
                    // and at most 100 payload bytes per write, each behind a 3-byte big-endian
                    // address.
                    while ((BytesRead = mem.Read(BufferData, index, packetSize)) > 0)
                    {

                        Array.Clear(SendBuffer, 0, SendBuffer.Length);
                        System.Buffer.BlockCopy(BufferData, 0, SendBuffer, 3, BytesRead);  // add blank space for address

                        bSuccess = true;

                        int iLength = BytesRead;

                        int iPacketSize = 100;

                        if (iLength < 100)
                        {
                            iPacketSize = iLength;
                        }

                        int remainingCount = iLength - iPacketSize;


                        while (iLength > 0)
                        {
                            SendBuffer[0] = (Byte)((flashAddress >> 16) & 0xFF);
                            SendBuffer[1] = (Byte)((flashAddress >> 8) & 0xFF);
                            SendBuffer[2] = (Byte)(flashAddress & 0xFF);

                            unsafe
                            {
                                fixed (byte* pSendBuffer = SendBuffer)
                                {
                                    if (DACommsWrapper._FlashLinearWrite(pSendBuffer, iPacketSize + 3, false) != 0)
                                    {
                                        bSuccess = false;
                                        break;
                                    }
                                }
                            }

                            Buffer.BlockCopy(SendBuffer, iPacketSize + 3, SendBuffer, 3, remainingCount);

                            iLength = iLength - iPacketSize;
                            flashAddress += iPacketSize;

                            if (iLength < 100)
                                iPacketSize = iLength;

                            remainingCount = remainingCount - iPacketSize;

                        }

                        if (!bSuccess)
                        {
                            break;
                        }

                        Dispatcher.BeginInvoke(DispatcherPriority.Background, OnSetProgressText = state =>
                        {
                            if (progressBarHome.Visibility == Visibility.Visible)
                            {
                            }
                        }, null);
                    }
                }

            }
            catch (Exception ex)
            {
                string message = ex.Message;
                bSuccess = false;
            }
            finally
            {
                if (br != null)
                {
                    br.Close();
                    br = null;
                }

                if (fs != null)
                {
                    fs.Close();
                    fs = null;
                }

                if (mem != null)
                {
                    mem.Flush();
                    mem.Close();
                    mem = null;
                }
            }

            // Cleared after every call, even a successful one, so the next PlatformXML call goes
            // through listing and configuring again.
            appClass.isListDevicesOK = false;
            appClass.isDAVINAHostConfigureOK = false;

            try
            {
                // The reset runs on every exit, and any exception it throws is dropped, so it
                // cannot change the returned result.
                DACommsWrapper._ResetDevice();
            }
            catch (Exception e)
            {
                string EXMessage = e.Message;
            }

            return bSuccess;
        }

        #endregion

        /// <summary>
        /// Builds a string of DebugMsg followed by MsgLen bytes, each as a space and two uppercase
        /// hex digits; for example, bytes 0x0A and 0xFF with "TX:" give "TX: 0A FF". A null or
        /// empty DebugMsg starts the string empty. Msg must point to at least MsgLen readable
        /// bytes, because the loop reads through the raw pointer without bounds checks.
        /// </summary>
        unsafe public void PrintDataDebug(byte* Msg, uint MsgLen, string DebugMsg)
        {
            String sMsg = string.Empty;
            if (!String.IsNullOrEmpty(DebugMsg))
                sMsg = DebugMsg;
            for (uint i = 0; i < MsgLen; i++)
            {
                sMsg += string.Format(" {0:X2}", Msg[i]);
            }       
        }

        /// <summary>
        /// Runs an empty delegate synchronously on the application's Dispatcher at Background
        /// priority, so the call returns only after queued work of higher priority, such as
        /// rendering and input, has been processed. It does nothing when there is no current WPF
        /// Application.
        /// </summary>
        public static void DoEvents()
        {
            if (System.Windows.Application.Current != null)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { }));
            }
        }

        #endregion

        #region onClick
        #region SelectFirmware_Btn Click - local S19 file only
        /// <summary>
        /// Shows the S19 open dialog only when _WebService.GetAppS19Filename(5) returns an empty
        /// string; any other value ends the handler at once.
        /// </summary>
        private void SelectFirmware_Btn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_WebService.GetAppS19Filename(5) != String.Empty)
            {
                return;
            }
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

            dlg.FileName = ""; // Default file name
            dlg.DefaultExt = ".S19"; // Default file extension
            dlg.Filter = "S19 File (.S19)|*.S19"; // Filter files by extension

            // Show open file dialog box
            Nullable<bool> result = dlg.ShowDialog();

            // Lets the window process pending rendering and input after the modal dialog has
            // closed.
            DoEvents();

            // Process open file dialog box results
            if (result == true)
            {
                DoEvents();
            }
        }
        #endregion

        #region properties
        /// <summary>
        /// Path of the local S19 file. GetApplicationSwFromS19 reads nothing unless this is
        /// non-empty, and opens the file from this path.
        /// </summary>
        public String FirmwareName
        {
            get { return firmwareName; }
            set { firmwareName = value; }
        }
        #endregion
        #endregion

        #region Window_Closing
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
        #endregion

        #region Get Firmware
        /// <summary>
        /// Connects to the device, reports its firmware version and application software, resets
        /// it, and then shows USB EEPROM details, all synchronously on the UI thread. The device
        /// reset runs whether or not the connection succeeded, and always before the EEPROM query.
        /// </summary>
        private void GetFirmwareBtn_Click(object sender, RoutedEventArgs e)
        {
            GetFirmwareBtn.IsEnabled = false;
            button1.IsEnabled = false;
            textBox1.Clear();
            GetApplicationS19File();

            // _ListDevices must return 1 and _HostConfigure(0) must return 0 before firmware
            // details are requested. The two failures print different advice to the info window.
            if (DACommsWrapper._ListDevices() == 1)
            {
                if (DACommsWrapper._HostConfigure(0) == 0)
                {
                    UpdateInfoWindowText("Device Connected OK.\r\n");
                    int fw = DACommsWrapper._GetDavinaFirmwareNo();
                    // Example: a firmware number of 12 prints "Current Firmware Version: V12".
                    UpdateInfoWindowText(String.Format("Current Firmware Version: V{0}\r\n", fw));
                    GetDACANApplicationSW();
                }
                else
                {
                    UpdateInfoWindowText("Host Connection failed. Ensure device J1962 cable is connected and powered.\r\n\r\n");
                }
            }
            else
            {
                UpdateInfoWindowText("Failed to communicate. Ensure device is connected and powered.\r\n");
            }
            try
            {
                DACommsWrapper._ResetDevice();
            }
            catch (Exception ex)
            {
                string EXMessage = ex.Message;
            }
            UpdateInfoWindowText("Device USB/EEPROM Information\r\n\r\n");
            GetFTDI_EEPROM_DeviceInfo(true);
            GetFirmwareBtn.IsEnabled = true;
            button1.IsEnabled = true;
        }

        /// <summary>
        /// Asks the device for its application software name through _GetDavinaAppSw, which fills
        /// the AppSw field and puts a length in AppSwLength[0]. Both arrays are pinned for the
        /// duration of the native call. Returns true only when the call returns 0 and the bytes
        /// decode without an exception.
        /// </summary>
        private unsafe bool GetDACANApplicationSW()
        {
            bool bResult = false;
            try {
                string sAppSw = "N/A";

                fixed (byte* pAppSw = AppSw)
                {
                    fixed (byte* pAppSwLength = AppSwLength)
                    {
                        int i = DACommsWrapper._GetDavinaAppSw(pAppSw, pAppSwLength);
                        if (i == 0)
                        {
                            // The last of the reported bytes is dropped, so a length of 9 decodes
                            // 8 bytes. A length of 0 gives an array size of -1, which throws and
                            // is caught as a false result.
                            byte[] bAppSw = new byte[AppSwLength[0] - 1];
                            Array.Copy(AppSw, bAppSw, AppSwLength[0] - 1);
                            sAppSw = Encoding.ASCII.GetString(bAppSw);
                            bResult = true;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                string EXMessage = exc.Message;
                bResult = false;
            }

            return bResult;

        }
        #endregion

        #region Get Partnumber of Application Currently Loaded on DA

        /// <summary>
        /// Reads the application software name from the first data record of the S19 file named by
        /// FirmwareName, shows it, stores it in ApplicationSwName and returns it. With an empty
        /// FirmwareName nothing is read, and the current ApplicationSwName is returned unchanged.
        /// Exceptions are swallowed; once reading has begun, they leave ApplicationSwName as "N/A".
        /// </summary>
        private string GetApplicationSwFromS19()
        {
            try
            {
                if (!string.IsNullOrEmpty(FirmwareName))
                {
                    if (!string.IsNullOrEmpty(FirmwareInfo.S19AppSwAddress))
                    {

                    }

                    // Reset before reading, so a failed open or a file with no records leaves
                    // "N/A" rather than the previous file's name.
                    ApplicationSwName = "N/A";

                    DA.Utility.HexFile file = DA.Utility.HexFile.Create(FirmwareName);
                    if (file != null)
                    {
                        if (file.OpenHexFile(FirmwareName))
                        {
                            uint address = 0;
                            byte[] data = new byte[500];
                            byte type = 0;

                            string sAppSw = "N/A";
                            int count = 0;
                            // Only the first record is examined, because the loop breaks right
                            // after it; a file with no records leaves sAppSw as "N/A".
                            while (file.GetHexData(out address, out data, out type))
                            {
                                count++;
                                if (count == 1)
                                {
                                    sAppSw = Encoding.ASCII.GetString(data);
                                    // When the record starts with DA_APP_SW followed by a NUL,
                                    // that prefix is cut and every NUL is removed, so
                                    // "DA_APP_SW\0ABC123\0\0" becomes "ABC123". Any other first
                                    // record is shown as decoded, NULs included.
                                    string appT = "DA_APP_SW" + '\0';
                                    if (sAppSw.StartsWith(appT))
                                    {
                                        string result = string.Empty;
                                        result = sAppSw.Substring(appT.Length);
                                        result = result.Replace("\0", "");
                                        sAppSw = result;
                                    }


                                    break;
                                }

                            }
                            file.CloseHexFile();
                            file = null;
                            UpdateInfoWindowText("S19 Application S/W Name = " + sAppSw + "\r\n");
                            ApplicationSwName = sAppSw;
                        }
                        else
                        {
                            UpdateInfoWindowText("Failed to Open S19 File");
                        }

                    }
                }
            }
            catch
            {

            }



            return ApplicationSwName;
        }
        #endregion

        #region Button1 Click
        /// <summary>
        /// Re-reads the S19 file and shows its application software name. button1 is disabled only
        /// around the synchronous read on the UI thread.
        /// </summary>
        private void button1_Click_1(object sender, RoutedEventArgs e)
        {
            textBox1.Clear();
            GetApplicationS19File();
            button1.IsEnabled = false;
            GetApplicationSwFromS19();
            button1.IsEnabled = true;
        }
        #endregion


        private void button4_Click_1(object sender, RoutedEventArgs e)
        {
            // The EEPROM write runs on a worker thread, so anything it calls must not touch UI
            // controls directly.
            BackgroundWorker writeBgWorker = new BackgroundWorker();
            writeBgWorker.DoWork += new DoWorkEventHandler(writeBgWorker_DoWork);
            writeBgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(writeBgWorker_RunWorkerCompleted);
            writeBgWorker.RunWorkerAsync();
        }

        void writeBgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Runs on a thread-pool thread; an exception thrown here is delivered to
        /// RunWorkerCompleted as e.Error rather than being thrown to the UI.
        /// </summary>
        void writeBgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            
            GetFTDI_EEPROM_DeviceInfo(false);

        }

        #region Get FTDI EEPROM Info or UserArea info
        /// <summary>
        /// Opens the single connected FTDI device and records its serial number and description in
        /// appClass; for an FT232R it also reads the EEPROM description and the user area. Returns
        /// false when the device count cannot be read or is not exactly one, when the open fails,
        /// or when an EEPROM or user-area read fails. Other device types return true once opened,
        /// without any EEPROM read.
        /// </summary>
        private bool GetFTDIDeviceInfo()
        {
            bool bSuccess = true;

            FTDI logicPort = new FTDI();
            FTDI.FT_STATUS ftStatus = FTDI.FT_STATUS.FT_OK;

            try
            {
                uint numDevs = 0;
                // Get the number of FTDI devices connected to the machine
                ftStatus = logicPort.GetNumberOfDevices(ref numDevs);
                // Returns inside the try still run the finally block, so the port is closed on
                // these paths as well.
                if (ftStatus != FTDI.FT_STATUS.FT_OK)
                {
                    bSuccess = false;
                    return bSuccess;
                }

                if (numDevs == 0)
                {
                    bSuccess = false;
                    return bSuccess;
                }

                // Rejecting more than one device, as well as none, means the first list entry is
                // always the only device.
                if (numDevs != 1 )
                {
                    bSuccess = false;
                    return bSuccess;
                }

                FTDI.FT_DEVICE_INFO_NODE[] ftDeviceDetailsList = new FTDI.FT_DEVICE_INFO_NODE[numDevs];

                //Get the information for each device
                ftStatus = logicPort.GetDeviceList(ftDeviceDetailsList);
                if (ftStatus == FTDI.FT_STATUS.FT_OK && ftDeviceDetailsList[0] != null)
                {
                    // The description from the device list is stored first; for an FT232R it is
                    // replaced below by the description read from the EEPROM.
                    appClass.SerialNumber = ftDeviceDetailsList[0].SerialNumber.ToString();
                    appClass.Application = ftDeviceDetailsList[0].Description.ToString();
                }

                if (ftDeviceDetailsList[0] != null)
                {
                    // The device is opened by the serial number just listed; the EEPROM and
                    // user-area calls below use this open handle.
                    ftStatus = logicPort.OpenBySerialNumber(ftDeviceDetailsList[0].SerialNumber);
                    if (ftStatus != FTDI.FT_STATUS.FT_OK)
                    {
                        bSuccess = false;
                        return bSuccess;
                    }

                    if (ftDeviceDetailsList[0].Type == FTDI.FT_DEVICE.FT_DEVICE_232R)
                    {
                        FTDI.FT232R_EEPROM_STRUCTURE ft232REe = new FTDI.FT232R_EEPROM_STRUCTURE();
                        try
                        {
                            ftStatus = logicPort.ReadFT232REEPROM(ft232REe);
                            appClass.Application = ft232REe.Description.ToString();
                        }
                        catch (FTDI.FT_EXCEPTION exEx)
                        {
                           string EXMessage = exEx.Message;
                        }

                        if (ftStatus != FTDI.FT_STATUS.FT_OK)
                        {
                            UpdateInfoWindowText("Failed to read device EEPROM (error " + ftStatus.ToString() + ")\r\n");

                            logicPort.Close();

                            bSuccess = false;
                            return bSuccess;
                        }
                        
                        if (ftStatus == FTDI.FT_STATUS.FT_OK)
                        {
                            try
                            {
                                uint free = 0;
                                // EEUserAreaSize reports the size of the user area in bytes. The
                                // read buffer is sized from it, and the read runs only if the size
                                // call succeeded.
                                ftStatus = logicPort.EEUserAreaSize(ref free);
                                byte[] UserData = new byte[free];

                                if (ftStatus == FTDI.FT_STATUS.FT_OK) { ftStatus = logicPort.EEReadUserArea(UserData, ref free); }
                                if (ftStatus != FTDI.FT_STATUS.FT_OK)
                                {
                                    bSuccess = false;
                                    return bSuccess;
                                }

                                // The first two user-area bytes form the version, converted by
                                // BytesToInt. While isDeviceUpdating is set, the stored version is
                                // left unchanged.
                                byte[] bVersion = new byte[2];
                                bVersion[0] = UserData[0];
                                bVersion[1] = UserData[1];
                                if (!appClass.isDeviceUpdating)
                                {
                                    appClass.Version = BytesToInt(bVersion);
                                }

                                // The third user-area byte sets isValidationBuild: 0x56 sets it
                                // and any other value clears it. A user area shorter than 3 bytes
                                // throws here, and the catch below turns that into false.
                                if (UserData[2] == 0x56)
                                {
                                    appClass.isValidationBuild = true;
                                }
                                else
                                {
                                    appClass.isValidationBuild = false;
                                }


                                byte[] fileData = new byte[free];

                                ftStatus = logicPort.EEReadUserArea(fileData, ref free);
                            }
                            catch (Exception ex)
                            {
                                string EXMessage = ex.Message;
                                bSuccess = false;
                            }

                        }
                    }
                }
            }
            catch (FTDI.FT_EXCEPTION exceptionFT)
            {
                string EXMessage = exceptionFT.Message;
                bSuccess = false;
            }
            finally
            {
                logicPort.Close();
            }

            logicPort.Close();
            
            return bSuccess;
        }

        #endregion
    }
}
