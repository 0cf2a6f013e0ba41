/*
 * Checks how Intel HEX files written by TestFiles become records and pages in IntelHex, AvrImage
 * and JntImage. It covers counts and byte content, zero padding of the last page, page checksums
 * and the extended segment address record. It also covers refusal of malformed records, parsing of
 * "key | value" parameter files, and JntImage's size limit.
 */
using System;
using System.Linq;
using JallaLin;
using Xunit;

namespace Tests
{
    public class ImageTests
    {
        /// <summary>
        /// Each test instance gets a new temp folder, so file names such as image.hex can be reused
        /// inside it.
        /// </summary>
        string dir = TestFiles.Folder();

        [Fact]
        public void HexFileGivesRecordsAndPages()
        {
            byte[] data = TestFiles.Data(300);
            IntelHex hex = new IntelHex(TestFiles.Hex(dir, 300));
            // 300 bytes in 16-byte records make 19 data records (18 full plus one of 12 bytes). In
            // 256-byte pages that is two pages, the second holding 44 bytes.
            Assert.Equal(19, hex.RecordCount);
            Assert.Equal(2, hex.PageCount);
            Assert.Equal(300, hex.ByteCount);
            Assert.Equal(data.Skip(16).Take(16), Hex.ToByteArray(hex.GetRecord(1)));

            AvrImage image = new AvrImage(TestFiles.Hex(dir, 300));
            Assert.Equal(data.Take(256), Hex.ToByteArray(image.GetPage(0)));
            Assert.Equal(44, image.GetPage(1).Length);
            // The padded page fills the remaining 212 of 256 bytes with zeros.
            Assert.Equal(data.Skip(256).Concat(new byte[212]), Hex.ToByteArray(image.GetPaddedPage(1)));
            // The checksum is the byte sum of the page data, truncated to 8 bits.
            Assert.Equal((byte)data.Skip(256).Sum(b => b), image.GetPageCksum(1));
            Assert.Contains("2 pages", image.ToString());
        }

        [Fact]
        public void ExtendedAddressMovesToSecondSegment()
        {
            // By Intel HEX rules, the segment 0x1000 record before address 0x10000 sets base
            // 0x1000 * 16 = 0x10000. The last two bytes therefore land in page 256.
            IntelHex hex = new IntelHex(TestFiles.Hex(dir, 0x10002));
            Assert.Equal(0x10002, hex.ByteCount);
            Assert.Equal(257, hex.PageCount);
            Assert.Equal(TestFiles.Data(0x10002).Skip(0x10000), Hex.ToByteArray(hex.GetPage(256)));
        }

        [Fact]
        public void WrongRecordsAreRefused()
        {
            string[] good = TestFiles.Records(32);
            // The first record covers 0 to 15, so a following record at 0x20 instead of 0x10
            // leaves a gap and is refused.
            Exception e = Assert.Throws<Exception>(() => new IntelHex(TestFiles.Write(dir, "gap.hex", good[0], TestFiles.Record(0x20, 0, new byte[16]))));
            Assert.Equal("record address incorrect", e.Message);
            e = Assert.Throws<Exception>(() => new IntelHex(TestFiles.Write(dir, "colon.hex", good[0], good[1].Substring(1))));
            Assert.StartsWith("no start colon: ", e.Message);
            // Type 3 (start segment address) is refused. An extended segment record for any
            // segment other than 0x1000 fails too.
            e = Assert.Throws<Exception>(() => new IntelHex(TestFiles.Write(dir, "type.hex", good[0], ":0400000300003800C1")));
            Assert.Equal("unsupported record type: :0400000300003800C1", e.Message);
            e = Assert.Throws<Exception>(() => new IntelHex(TestFiles.Write(dir, "segment.hex", ":020000022000DC")));
            Assert.StartsWith("expected record 0x1000: ", e.Message);
            // The message includes the path exactly as it was passed.
            e = Assert.Throws<Exception>(() => new AvrImage(dir + "/missing.hex"));
            Assert.Equal("cannot open: " + dir + "/missing.hex", e.Message);
        }

        [Fact]
        public void JntImageFromParameters()
        {
            JntImage image = new JntImage(TestFiles.Hex(dir, 300),
                TestFiles.Params(dir, "# image", "app | 5", "pcb | 7", "ver | 2.3.4", "flg | 0x0003", "addr | 4096"));
            Assert.Equal(5, image.AppID);
            Assert.Equal(7, image.PcbID);
            // "2.3.4" packs major into the high byte and minor and patch into the two nibbles of
            // the low byte, giving 0x0234 = 564. That is why "2.10.0" fails.
            Assert.Equal(0x0234, image.Version);
            Assert.Equal(3, image.Flags);
            Assert.Equal(4096, image.BootAddr);
            Assert.Contains("ver: 2.3.4 [564]", image.ToString());
            Assert.Contains("boot:  4096", image.ToString());

            image = new JntImage(TestFiles.Hex(dir, 300), TestFiles.Params(dir, "app | 5", "pcb | 7", "ver | 1.0.0"));
            // Leaving out flg and addr defaults both to 0.
            Assert.Equal(0, image.Flags);
            Assert.Equal(0, image.BootAddr);

            Exception e = Assert.Throws<Exception>(() => new JntImage(TestFiles.Hex(dir, 300), TestFiles.Params(dir, "app | 5", "pcb | 7", "ver | 2.10.0")));
            Assert.Equal("incorrect version: 2.10.0", e.Message);
        }

        [Fact]
        public void JntImageLimits()
        {
            // 467 full pages are accepted. One more byte, which needs a 468th page, is refused by
            // both constructors.
            string fits = TestFiles.Hex(dir, 467 * 256);
            JntImage image = new JntImage(fits, 1, 2, 0x0100, 0, 0);
            Assert.Equal(467, image.PageCount);
            // The numeric constructor takes the version as a packed value, so 0x0100 shows as
            // 1.0.0 [256].
            Assert.Contains("ver: 1.0.0 [256]", image.ToString());

            string big = TestFiles.Hex(dir, 467 * 256 + 1);
            Exception e = Assert.Throws<Exception>(() => new JntImage(big, 1, 2, 0x0100, 0, 0));
            Assert.Equal("image exceeds 119808 bytes!", e.Message);
            e = Assert.Throws<Exception>(() => new JntImage(big, TestFiles.Params(dir, "app | 5", "pcb | 7", "ver | 1.0.0")));
            Assert.Equal("image exceeds 119808 bytes!", e.Message);
        }
    }
}
