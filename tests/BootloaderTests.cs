using System;
using System.Linq;
using System.Threading;
using JallaLin;
using Stubs;
using Xunit;

namespace Tests
{
    // syncs, refuses every address and page, and answers a page read (0x74) from flash, first with a
    // wrong closing byte
    class FaultyBootloader : AvrBootloader
    {
        int reads = 0;

        /// <summary>
        /// Only the sync and the page read (0x74) are parsed. Anything else gets one 0x15 while its
        /// remaining bytes stay unread, so each of those bytes is taken as a further command and
        /// draws another 0x15.
        /// </summary>
        protected override void Serve()
        {
            int command = Next();
            if (command == 'u' && Next() == ' ')
                port.Write(new byte[] { 0x14, 0x1E, 0x97, 0x05, 0x10 }, 0, 5);
            else if (command == 0x74)
            {
                // The length comes high byte first, and the next two bytes are read and ignored.
                // The reply is 0x14, then that many bytes from the start of Flash, then a closing
                // byte.
                int length = Next() << 8 | Next();
                Next();
                Next();
                byte[] reply = new byte[length + 2];
                reply[0] = 0x14;
                Array.Copy(Flash, 0, reply, 1, length);
                // The first read closes with 0x15 and later reads with 0x10, so 0x12, 0x34 only
                // come back if DownloadPage reads again.
                reply[length + 1] = (byte)(reads++ == 0 ? 0x15 : 0x10);
                port.Write(reply, 0, reply.Length);
            }
            else port.Write(new byte[] { 0x15 }, 0, 1);
        }
    }

    class PageReader : AvrProg
    {
        public Hex[] Read(Serial com, ushort length)
        {
            // Exposes the protected DownloadPage for flash ('F').
            return DownloadPage(com, 'F', length);
        }
    }

    public class BootloaderTests
    {
        string dir = TestFiles.Folder();

        void Run(Func<Serial, bool> program, AvrBootloader bootloader)
        {
            bootloader.OpenSerial(Line.B);
            Serial com = Line.Open(Line.A);
            try
            {
                Assert.True(program(com));
            }
            finally
            {
                com.ClosePort();
                bootloader.Stop();
            }
        }

        [Fact]
        public void AvrProgProgramsFlash()
        {
            AvrImage image = new AvrImage(TestFiles.Hex(dir, 300));
            AvrBootloader bootloader = new AvrBootloader();
            Run(com => new AvrProg().Program(image, com, 'F'), bootloader);
            // The 300 data bytes followed by 212 zeros fill 512 bytes, while Flash[512] and Eeprom
            // stay 0xFF, so nothing else is written.
            Assert.Equal(TestFiles.Data(300).Concat(new byte[212]), bootloader.Flash.Take(512));
            Assert.Equal(0xFF, bootloader.Flash[512]);
            Assert.Equal(0xFF, bootloader.Eeprom[0]);

            Serial alone = Line.Open(Line.A);
            Assert.False(new AvrProg().Program(image, alone, 'F'));
            alone.ClosePort();
        }

        [Fact]
        public void AvrProgStopsWhenRefusedAndRetriesAPageRead()
        {
            AvrImage image = new AvrImage(TestFiles.Hex(dir, 300));
            FaultyBootloader bootloader = new FaultyBootloader();
            bootloader.Flash[0] = 0x12;
            bootloader.Flash[1] = 0x34;
            Run(com =>
            {
                Assert.False(new AvrProg().Program(image, com, 'F'));
                Thread.Sleep(200);
                com.Flush();
                Assert.Equal(new byte[] { 0x12, 0x34 }, new PageReader().Read(com, 2).Select(hex => hex.GetByte()));
                return true;
            }, bootloader);
        }

        [Fact]
        public void JntProgProgramsEepromOverBootloader()
        {
            JntImage image = new JntImage(TestFiles.Hex(dir, 300),
                TestFiles.Params(dir, "app | 5", "pcb | 7", "ver | 2.3.4", "flg | 3"));
            AvrBootloader bootloader = new AvrBootloader();
            Run(com => new JntProg().Program(image, com, 'E'), bootloader);
            byte[] eeprom = bootloader.Eeprom;
            Assert.Equal(TestFiles.Data(300).Concat(new byte[212]), eeprom.Take(512));
            // A 12-byte block at 120000 is expected from the four parameters. At 120500 come the
            // checksums of pages 0 and 1, then 0xFF, so exactly two page checksums are written.
            Assert.Equal(new byte[] { 0, 2, 0, 5, 0, 7, 0x02, 0x34, 0, 3, 0, 0 }, eeprom.Skip(120000).Take(12));
            Assert.Equal(new byte[] { image.GetPageCksum(0), image.GetPageCksum(1), 0xFF }, eeprom.Skip(120500).Take(3));
        }
    }
}
