namespace Interop.ExtractInterface
{
    using System.IO;

    /// <summary>
    /// File information for extracted CAD files.
    /// </summary>
    public class CadFileInfo : ICadFileInfo
    {
        private static uint[] table;

        /// <summary>
        /// The file's CRC-32 (the zip/PNG polynomial 0xEDB88320), boxed as uint.
        /// </summary>
        public object GetFileCrc(string Name)
        {
            if (table == null)
            {
                uint[] t = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    t[n] = c;
                }
                table = t;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in File.ReadAllBytes(Name))
            {
                crc = table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return crc ^ 0xFFFFFFFFu;
        }
    }
}
