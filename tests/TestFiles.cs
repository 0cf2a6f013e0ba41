using System;
using System.IO;
using System.Linq;

namespace Tests
{
    // Intel HEX and parameter files for the image tests, in a fresh folder
    static class TestFiles
    {
        public static string Folder()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            return dir;
        }

        // byte i of the image is (i * 7 + 3) mod 256
        public static byte[] Data(int count)
        {
            return Enumerable.Range(0, count).Select(i => (byte)(i * 7 + 3)).ToArray();
        }

        public static string Record(int addr, byte type, byte[] data)
        {
            byte[] all = new byte[] { (byte)data.Length, (byte)(addr >> 8), (byte)addr, type }.Concat(data).ToArray();
            byte sum = (byte)(-all.Sum(b => (int)b));
            return ":" + string.Concat(all.Select(b => b.ToString("X2"))) + sum.ToString("X2");
        }

        // the data records of count bytes, in records of 16 from address 0, with the extended address
        // record 0x1000 before 0x10000
        public static string[] Records(int count)
        {
            byte[] data = Data(count);
            return Enumerable.Range(0, (count + 15) / 16)
                .SelectMany(r => (r == 0x1000 ? new[] { ":020000021000EC" } : new string[0])
                    .Concat(new[] { Record(r * 16, 0, data.Skip(r * 16).Take(16).ToArray()) })).ToArray();
        }

        public static string Write(string dir, string name, params string[] lines)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllLines(path, lines);
            return path;
        }

        // a .hex of count data bytes and the end record
        public static string Hex(string dir, int count)
        {
            return Write(dir, "image.hex", Records(count).Concat(new[] { ":00000001FF" }).ToArray());
        }

        public static string Params(string dir, params string[] lines)
        {
            return Write(dir, "image.txt", lines);
        }
    }
}
