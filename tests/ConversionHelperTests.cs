/*
 * Runs the library's static conversion and helper routines on fixed inputs and checks their
 * results and exception messages. It covers Binary's hex, byte and int conversions, the Hex, Nibs,
 * Quad and Pair value types, and Helper's text, array, address and folder routines. The facts
 * share no state. Only CopyFolder touches the disk, through fresh temp folders from TestFiles.
 */
using System;
using System.IO;
using System.Text;
using JallaLin;
using Xunit;

namespace Tests
{
    public class ConversionHelperTests
    {
        [Fact]
        public void HexAndBinaryConversions()
        {
            // HexStrToBytes accepts mixed case and turns each two characters into one byte, so
            // "0aFF10" gives three bytes.
            Assert.Equal(new byte[] { 0x0A, 0xFF, 0x10 }, Binary.HexStrToBytes("0aFF10"));
            Assert.Equal("0A", Binary.ByteToHexPair(10));
            // HexToInt takes an optional "0x" prefix, either case and short strings, and the empty
            // string gives 0.
            Assert.Equal(0x1A3, Binary.HexToInt("0x1A3"));
            Assert.Equal(0xFFFF, Binary.HexToInt("FFFF"));
            Assert.Equal(0x0C, Binary.HexToInt("c"));
            Assert.Equal(0, Binary.HexToInt(""));
            // IntToHex pads to an even count of digits: 300 is 0x12C and becomes "012C", and 15
            // becomes "0F".
            Assert.Equal("012C", Binary.IntToHex(300));
            Assert.Equal("0F", Binary.IntToHex(15));
            Assert.Equal("FFFF", Binary.IntToHex(65535));
            Assert.True(Binary.IsHexChar('f'));
            Assert.False(Binary.IsHexChar('g'));
            // A two-byte UTF-8 character has to come back whole, so BytesToString decodes as
            // UTF-8.
            Assert.Equal("hé", Binary.BytesToString(Encoding.UTF8.GetBytes("hé")));

            // 0x12345 needs 17 bits and 65536 is one past 0xFFFF, so both are refused.
            Assert.Equal("HexToInt(): 16-bit max", Assert.Throws<Exception>(() => Binary.HexToInt("0x12345")).Message);
            Assert.Equal("IntToHex(): 16-bit max", Assert.Throws<Exception>(() => Binary.IntToHex(65536)).Message);
            // An odd count of hex characters cannot be split into pairs, so the string parser and
            // the single-pair parser both throw.
            Assert.Equal("cannot parse hexstr: ABC", Assert.Throws<Exception>(() => Binary.HexStrToBytes("ABC")).Message);
            Assert.Equal("cannot parse hex pair A", Assert.Throws<Exception>(() => Binary.HexPairToByte("A")).Message);
        }

        [Fact]
        public void HexNibsQuadPair()
        {
            // ToHexStr returns the "0x" form it was built from. ToString shows the character, or
            // "." for a non-printable byte such as 0x1F, and then the pair in brackets.
            Hex hex = new Hex("0x1F");
            Assert.Equal(0x1F, hex.GetByte());
            Assert.Equal("0x1F", hex.ToHexStr());
            Assert.Equal(". [1F]", hex.ToString());
            Assert.Equal("A [41]", new Hex((byte)0x41).ToString());
            Assert.True(new Hex('A').Equals(new Hex("41")));
            Assert.True(hex.Equals(new Hex((byte)0x1F)));
            // A lowercase "1f" is not equal to a Hex built from byte 0x1F, while "41" equals the
            // char 'A', so Equals compares more than the byte value.
            Assert.False(hex.Equals(new Hex("1f")));
            Assert.Equal(new byte[] { 0x1F, 0x41 }, Hex.ToByteArray(new[] { hex, new Hex('A') }));

            // Nibs splits a byte into its high and low nibble, so 0xA7 gives 10 and 7. Quad and
            // Pair split from the most significant byte, so 0x1234 gives 0x12 = 18 and 0x34 = 52.
            // ToNumber joins the parts back.
            Assert.Equal("10, 7", new Nibs(0xA7).ToString());
            Assert.Equal(0xA7, new Nibs(10, 7).ToNumber());
            Assert.Equal("1, 2, 3, 4", new Quad(0x01020304).ToString());
            Assert.Equal(0x01020304, new Quad(1, 2, 3, 4).ToNumber());
            Assert.Equal("18, 52", new Pair(0x1234).ToString());
            Assert.Equal(0x1234, new Pair(0x12, 0x34).ToNumber());
        }

        [Fact]
        public void Helpers()
        {
            // The start index is inclusive and the end exclusive, so indices 2 to 4 give 3, 4, 5.
            Assert.Equal(new[] { 3, 4, 5 }, Helper.Subset(new[] { 1, 2, 3, 4, 5, 6 }, 2, 5));
            // The 30-character input is cut to its first 25 characters, a to y, with "..." added.
            // The 5-character string passes through unchanged.
            Assert.Equal("abcdefghijklmnopqrstuvwxy...", Helper.Shorten("abcdefghijklmnopqrstuvwxyz0123"));
            Assert.Equal("short", Helper.Shorten("short"));
            // FilterComments drops blank lines and lines that start with "#" after spaces. It cuts
            // a trailing "# ..." remark and trims the rest, so "b # end" becomes "b".
            Assert.Equal(new[] { "a | 1", "b" }, Helper.FilterComments(new[] { "# note", "", "  a | 1  ", "   # x", "b # end" }));
            // Chunks have the given length, and only the last may be shorter. An even split leaves
            // no empty chunk.
            Assert.Equal(new[] { "ab", "cd", "e" }, Helper.SplitText("abcde", 2));
            Assert.Equal(new[] { "ab", "cd" }, Helper.SplitText("abcd", 2));

            // CheckIPv4 needs four dotted numeric parts of at most 255 each. CheckMAC needs six
            // dash-separated two-digit hex pairs, in either case.
            Assert.True(Helper.CheckIPv4("192.168.0.255"));
            Assert.False(Helper.CheckIPv4("192.168.0"));
            Assert.False(Helper.CheckIPv4("192.168.0.256"));
            Assert.False(Helper.CheckIPv4("a.b.c.d"));
            Assert.True(Helper.CheckMAC("00-1a-2B-3C-4D-5E"));
            Assert.False(Helper.CheckMAC("00-1A-2B-3C-4D"));
            Assert.False(Helper.CheckMAC("00-1A-2B-3C-4D-5"));
            Assert.False(Helper.CheckMAC("00-1A-2B-3C-4D-5G"));
        }

        [Fact]
        public void CopyFolder()
        {
            // Separate fresh folders keep each copy apart from its source.
            string src = TestFiles.Folder(), dst = TestFiles.Folder();
            TestFiles.Write(src, "top.txt", "top");
            Directory.CreateDirectory(Path.Combine(src, "sub"));
            TestFiles.Write(Path.Combine(src, "sub"), "inner.txt", "inner");

            // With the recursive flag false, only the top-level files are copied and the subfolder
            // is skipped.
            Helper.CopyFolder(src, Path.Combine(dst, "flat"), false);
            Assert.True(File.Exists(Path.Combine(dst, "flat", "top.txt")));
            Assert.False(Directory.Exists(Path.Combine(dst, "flat", "sub")));

            Helper.CopyFolder(src, Path.Combine(dst, "deep"), true);
            // The trailing newline comes from File.WriteAllLines in TestFiles.Write.
            Assert.Equal("inner\n", File.ReadAllText(Path.Combine(dst, "deep", "sub", "inner.txt")));

            // A missing source folder throws a plain Exception whose message starts with the text
            // below.
            Exception e = Assert.Throws<Exception>(() => Helper.CopyFolder(Path.Combine(src, "none"), dst, true));
            Assert.StartsWith("Source directory does not exist", e.Message);
        }
    }
}
