namespace DA.Utility
{
    using System;
    using System.Globalization;
    using System.IO;

    /// <summary>
    /// Reads a Motorola S-record (S19) file one data record at a time. Only S1, S2 and S3 data
    /// records are returned; the S0 header, S5/S6 count and S7/S8/S9 end records are skipped.
    /// </summary>
    public class HexFile
    {
        private StreamReader reader;

        //================================================================
        // The file name is not used here; OpenHexFile opens the file.
        public static HexFile Create(string fileName)
        {
            return new HexFile();
        }

        //================================================================
        public bool OpenHexFile(string fileName)
        {
            CloseHexFile();
            try
            {
                reader = File.OpenText(fileName);
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException
                || e is ArgumentException || e is NotSupportedException)
            {
                return false;
            }
        }

        //================================================================
        // Returns the next data record: its load address and its data bytes (without the byte
        // count, address and checksum). False at the end of the file or when no file is open.
        // A malformed data record or a wrong checksum throws a FormatException.
        // recordType is 1, 2 or 3 (S1, S2, S3), so the address was recordType + 1 bytes long.
        public bool GetHexData(out uint address, out byte[] data, out byte recordType)
        {
            address = 0;
            data = null;
            recordType = 0;
            string line;
            while (reader != null && (line = reader.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length < 2 || line[0] != 'S' || line[1] < '1' || line[1] > '3')
                    continue;

                byte type = (byte)(line[1] - '0');
                int addressLength = type + 1;
                byte[] bytes = ParseHex(line);
                // bytes holds the byte count, the address, the data and the checksum.
                if (bytes.Length < addressLength + 2 || bytes[0] != bytes.Length - 1)
                    throw new FormatException("Bad S-record length: " + line);
                int sum = 0;
                foreach (byte x in bytes)
                    sum += x;
                if ((sum & 0xFF) != 0xFF)
                    throw new FormatException("Bad S-record checksum: " + line);

                for (int i = 1; i <= addressLength; i++)
                    address = (address << 8) | bytes[i];
                data = new byte[bytes.Length - addressLength - 2];
                Array.Copy(bytes, 1 + addressLength, data, 0, data.Length);
                recordType = type;
                return true;
            }
            return false;
        }

        //================================================================
        public void CloseHexFile()
        {
            if (reader != null)
            {
                reader.Dispose();
                reader = null;
            }
        }

        //================================================================
        // The hex pairs after the two-character record type.
        private static byte[] ParseHex(string line)
        {
            if (line.Length % 2 != 0)
                throw new FormatException("Bad S-record length: " + line);
            byte[] bytes = new byte[(line.Length - 2) / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = byte.Parse(line.Substring(2 + 2 * i, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
            return bytes;
        }
    }
}
