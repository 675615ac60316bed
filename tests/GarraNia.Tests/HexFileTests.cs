/*
 * Checks that HexFile reads S-record files. After Create and OpenHexFile, each GetHexData call
 * returns the next S1, S2 or S3 data record in file order, and returns false once none are left.
 * S0, S5 and S9 records are never returned. A checksum mismatch throws FormatException, and a path
 * that does not exist makes OpenHexFile return false. Each test writes a temporary file and
 * deletes it in finally, even when an assertion fails.
 */
namespace GarraNia.Tests
{
    using System.IO;
    using System.Text;
    using DA.Utility;
    using Xunit;

    public class HexFileTests
    {
        [Fact]
        public void GetHexData_ReturnsDataRecordsInOrder_SkippingHeaderCountAndEnd()
        {
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path,
                    "S008000068656C6C6FE3\r\n" +             // S0 header "hello"
                    "S1061000010203E3\r\n" +                 // 0x1000: 01 02 03
                    "S20E78000044415F4150505F535700AB\r\n" + // 0x780000: "DA_APP_SW\0"
                    "S30712345678FF00E5\r\n" +               // 0x12345678: FF 00
                    "S5030003F9\r\n" +                       // record count
                    "S9030000FC\r\n");                       // end
                HexFile file = HexFile.Create(path);
                Assert.True(file.OpenHexFile(path));

                uint address;
                byte[] data;
                byte type;
                Assert.True(file.GetHexData(out address, out data, out type));
                Assert.Equal(0x1000u, address);
                Assert.Equal(new byte[] { 1, 2, 3 }, data);
                // The type is the record's digit, which also sets the address width: S1 has 2
                // address bytes, S2 has 3 and S3 has 4.
                Assert.Equal(1, type);

                Assert.True(file.GetHexData(out address, out data, out type));
                Assert.Equal(0x780000u, address);
                Assert.Equal("DA_APP_SW\0", Encoding.ASCII.GetString(data));
                Assert.Equal(2, type);

                Assert.True(file.GetHexData(out address, out data, out type));
                Assert.Equal(0x12345678u, address);
                Assert.Equal(new byte[] { 0xFF, 0x00 }, data);
                Assert.Equal(3, type);

                // Only the S5 count and the S9 end record follow the S3, so the reader reports no
                // more data.
                Assert.False(file.GetHexData(out address, out data, out type));
                file.CloseHexFile();
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void GetHexData_BadChecksum_Throws()
        {
            string path = Path.GetTempFileName();
            try
            {
                // The checksum is the ones' complement of the low byte of count plus address plus
                // data: 06+10+00+01+02+03 = 0x1C gives E3, so E4 is off by one.
                File.WriteAllText(path, "S1061000010203E4\r\n");
                HexFile file = HexFile.Create(path);
                Assert.True(file.OpenHexFile(path));
                uint address;
                byte[] data;
                byte type;
                Assert.Throws<System.FormatException>(() => file.GetHexData(out address, out data, out type));
                file.CloseHexFile();
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void OpenHexFile_MissingFile_ReturnsFalse()
        {
            // A random name in the temp folder gives a path that does not exist, without creating
            // a file first.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".s19");
            Assert.False(HexFile.Create(path).OpenHexFile(path));
        }
    }
}
