/*
 * Declares the entry points into the native DAComms.dll used to drive an interface device: CAN and
 * ISO setup, sending and reading frames, identity queries and flash programming commands. Each
 * method is a static extern with no managed body, so a call goes straight into the DLL. The DLL
 * must be found on the process's search path when a method is first called, or a
 * DllNotFoundException is thrown. Methods that take raw pointers need an unsafe context, and the
 * caller must keep that memory fixed for the length of the call.
 */
using System;
using System.Runtime.InteropServices;

namespace GarraNia
{
    class DACommsWrapper
    {
        // Wrapper functions -- once here then call DAComms methods directly
        [DllImport("DAComms.dll")]
        public static extern UInt32 _ListDevices();

        [DllImport("DAComms.dll")]
        public static extern Int32 _ConfigureCan(Int32 RxCanId, System.Boolean tx125k);

        [DllImport("DAComms.dll")]
        public static unsafe extern Int32 _SetCanFilter(Int32 RxCanId, System.Boolean tx125k, Int32* pFilterId);

        [DllImport("DAComms.dll")]
        public static extern Int32 _ClearCanFilter(Int32 filterId, System.Boolean tx125k);

        [DllImport("DAComms.dll")]
        public static extern Int32 _CANSend(Int32 TxCanId, UInt16 iTxLen, [MarshalAs(UnmanagedType.LPArray)] byte[] TxBufferToSend, System.Boolean tx125k);

        [DllImport("DAComms.dll")]
        public static extern Int32 _InitDevice();

        [DllImport("DAComms.dll")]
        public static extern unsafe UInt32 _ReadData([MarshalAs(UnmanagedType.LPArray)] byte[] pRxBuffer, byte* pBufferSize, byte Flag);

        [DllImport("DAComms.dll")]
        public static extern void _TxAwake();

        [DllImport("DAComms.dll")]
        public static extern Int32 _ResetDevice();

        [DllImport("DAComms.dll")]
        public static extern Int32 _GetDavinaHardwareNo();

        [DllImport("DAComms.dll")]
        public static extern Int32 _GetDavinaFirmwareNo();

        [DllImport("DAComms.dll")]
        public static extern Int32 _GetDavinaSerialNo();

        [DllImport("DAComms.dll")]
        public static extern Int32 _HostConfigure(UInt32 iSpecialBaud);

        [DllImport("DAComms.dll")]
        public static extern Int32 _ConfigureISO(UInt32 iBaudRate);

        [DllImport("DAComms.dll")]
        public static extern Int32 _FlashFullErase();

        [DllImport("DAComms.dll")]
        public static extern Int32 _S19FlashReview();

        [DllImport("DAComms.dll")]
        public static extern Int32 _S19ReFlash();

        [DllImport("DAComms.dll")]
        public static extern unsafe Int32 _FlashLinearWrite(byte* pBuffer, Int32 iNoBytes, bool bS19Data);

        [DllImport("DAComms.dll")]
        public static unsafe extern Int32 _FlashLinearRead(byte* pBuffer, Int32 iNoBytes);

        [DllImport("DAComms.dll")]
        public static unsafe extern Int32 _FlashDisableEnable(byte* pBuffer, Int32 iNoBytes);

        [DllImport("DAComms.dll")]
        public static unsafe extern Int32 _FlashDeleteApp(byte* pBuffer, Int32 iNoBytes, Int32 AppToDelete);

        [DllImport("DAComms.dll")]
        public static unsafe extern Int32 _FlashSetRTC(byte* pBuffer, Int32 iNoBytes);

        [DllImport("DAComms.dll")]
        public static unsafe extern Int32 _FlashTest(byte* pBuffer, Int32 iNoBytes);

        [DllImport("DAComms.dll")]
        public static unsafe extern Int32 _WriteSerialNumber(UInt32 iSerialNumber);

        [DllImport("DAComms.dll")]
        public static unsafe extern Int32 _WriteEcuSoftwarePartNumber(byte* pEcuSwPartnumber, Int32 iNoBytesToWrite, byte EcuType);

        [DllImport("DAComms.dll")]
        public static unsafe extern Int32 _WriteEcuCanCfg(UInt32 CanTxId, UInt32 CanRxId, UInt32 BaudRate, UInt32 SecurityConstants, UInt32 CalibParamAddress, UInt32 CalibFileAddress, UInt32 SecurityLevel,
               UInt32 RequestDownloadDataFormatIdentifier, UInt32 RequestDownloadAddressAndLengthFormatIdentifier, UInt32 CommsFlags, UInt32 iNoBytesToWrite);

        [DllImport("DAComms.dll")]
        public static unsafe extern Int32 _GetDavinaAppSw(byte* pRxBuffer, byte* pBufferSize);
    }
}
