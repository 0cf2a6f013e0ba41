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

        // a .hex of count data bytes in records of 16, and the end record
        public static string Hex(string dir, int count)
        {
            byte[] data = Data(count);
            var lines = Enumerable.Range(0, (count + 15) / 16)
                .Select(r => Record(r * 16, 0, data.Skip(r * 16).Take(16).ToArray()))
                .Concat(new[] { ":00000001FF" });
            string path = Path.Combine(dir, "image.hex");
            File.WriteAllLines(path, lines);
            return path;
        }

        public static string Params(string dir, params string[] lines)
        {
            string path = Path.Combine(dir, "image.txt");
            File.WriteAllLines(path, lines);
            return path;
        }
    }
}
