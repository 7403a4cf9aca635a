/*
 * Reads a file, decodes the compressed block that starts at a hexadecimal offset with MIO0, and
 * writes the decoded bytes to the output path.
 */
using System;
using System.Globalization;
using System.IO;

namespace Body_Harvest_Model_Viewer
{
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("usage: dotnet run --project example -- FILE OFFSET OUT  (OFFSET in hexadecimal, 0x allowed)");
                return 1;
            }

            // AllowHexSpecifier rejects a 0x prefix, so it is stripped first; "0x1F" and "1F" both
            // give offset 31.
            string offsetText = args[1].StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? args[1].Substring(2) : args[1];
            int offset = int.Parse(offsetText, NumberStyles.AllowHexSpecifier);
            // The offset locates the block's header within the whole file.
            byte[] decompressed = new MIO0().decode(File.ReadAllBytes(args[0]), offset);
            File.WriteAllBytes(args[2], decompressed);
            Console.WriteLine("wrote " + decompressed.Length + " bytes to " + args[2]);
            return 0;
        }
    }
}
