/*
 * Checks that DAFTDI reads the static FTDI and ChipID device lists and writes what it finds into
 * the shared AppClass singleton. The lists and the singleton outlive each test instance. The
 * constructor therefore empties them and blanks the fields before every test, and Dispose empties
 * the lists again afterwards. Each test then attaches only the devices or chip ids it needs.
 */
using FTChipID;
using FTD2XX_NET;
using Xunit;

namespace GarraNia.Tests
{
    /// <summary>
    /// DAFTDI's rules over the FTDI stand-ins' in-memory devices.
    /// </summary>
    public class DAFTDITests : System.IDisposable
    {
        /// <summary>
        /// AppClass.Instance is one object shared by all tests, so values written by one test stay
        /// visible to the next unless they are reset.
        /// </summary>
        private readonly AppClass appClass = AppClass.Instance;

        public DAFTDITests()
        {
            // xUnit builds a new instance per test, so this constructor runs before each one and
            // keeps devices from an earlier test out of the count.
            FTDI.AttachedDevices.Clear();
            ChipID.AttachedChipIds.Clear();
            appClass.Application = string.Empty;
            appClass.SerialNumber = string.Empty;
            appClass.DeviceID = string.Empty;
        }

        public void Dispose()
        {
            FTDI.AttachedDevices.Clear();
            ChipID.AttachedChipIds.Clear();
        }

        private static FTDI.Device Attach(FTDI.FT_DEVICE type, string serial)
        {
            // Description and EepromDescription get different texts so a test can tell which of
            // the two ended up in appClass.Application.
            FTDI.Device device = new FTDI.Device { Type = type, SerialNumber = serial, Description = "LIST", EepromDescription = "EEPROM" };
            FTDI.AttachedDevices.Add(device);
            return device;
        }

        [Fact]
        public void GetFTDIDeviceInfo_NeedsExactlyOneDevice()
        {
            DAFTDI daftdi = new DAFTDI();
            Assert.False(daftdi.GetFTDIDeviceInfo());

            Attach(FTDI.FT_DEVICE.FT_DEVICE_232R, "A1");
            Attach(FTDI.FT_DEVICE.FT_DEVICE_232R, "A2");
            // Two attached devices fail just as zero devices do, and SerialNumber keeps its blank
            // value instead of taking either serial.
            Assert.False(daftdi.GetFTDIDeviceInfo());
            Assert.Equal(string.Empty, appClass.SerialNumber);
        }

        [Fact]
        public void GetFTDIDeviceInfo_TakesThe232REepromDescriptionOverTheList()
        {
            Attach(FTDI.FT_DEVICE.FT_DEVICE_232R, "A1");
            Assert.True(new DAFTDI().GetFTDIDeviceInfo());
            Assert.Equal("A1", appClass.SerialNumber);
            Assert.Equal("EEPROM", appClass.Application);

            // A non-232R type makes the list description win, so Application changes from "EEPROM"
            // to "LIST".
            FTDI.AttachedDevices[0].Type = FTDI.FT_DEVICE.FT_DEVICE_BM;
            Assert.True(new DAFTDI().GetFTDIDeviceInfo());
            Assert.Equal("LIST", appClass.Application);
        }

        [Fact]
        public void GetDeviceConnected_IsTrueOnlyWithADevice()
        {
            Assert.False(new DAFTDI().GetDeviceConnected());
            Attach(FTDI.FT_DEVICE.FT_DEVICE_232R, "A1");
            Assert.True(new DAFTDI().GetDeviceConnected());
        }

        [Fact]
        public void GetFTDI_KeepsTheLastChipIdAsUpperCaseHex()
        {
            DAFTDI daftdi = new DAFTDI();
            Assert.False(daftdi.GetFTDI());

            ChipID.AttachedChipIds.Add(0x1A);
            ChipID.AttachedChipIds.Add(0xBEEF);
            Assert.True(daftdi.GetFTDI());
            Assert.Equal("BEEF", appClass.DeviceID);

            ChipID.AttachedChipIds.Clear();
            // A chip id of 0 still returns true, yet DeviceID keeps the earlier "BEEF" rather than
            // becoming "0".
            ChipID.AttachedChipIds.Add(0);
            Assert.True(daftdi.GetFTDI());
            Assert.Equal("BEEF", appClass.DeviceID);
        }
    }
}
