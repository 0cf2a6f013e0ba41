using System;
using System.Linq;
using JallaLin;
using Stubs;
using Xunit;

namespace Tests
{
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
        public void L3_AvrProgProgramsFlash()
        {
            AvrImage image = new AvrImage(TestFiles.Hex(dir, 300));
            AvrBootloader bootloader = new AvrBootloader();
            Run(com => new AvrProg().Program(image, com, 'F'), bootloader);
            Assert.Equal(TestFiles.Data(300).Concat(new byte[212]), bootloader.Flash.Take(512));
            Assert.Equal(0xFF, bootloader.Flash[512]);
            Assert.Equal(0xFF, bootloader.Eeprom[0]);

            Serial alone = Line.Open(Line.A);
            Assert.False(new AvrProg().Program(image, alone, 'F'));
            alone.ClosePort();
        }

        [Fact]
        public void L4_JntProgProgramsEepromOverBootloader()
        {
            JntImage image = new JntImage(TestFiles.Hex(dir, 300),
                TestFiles.Params(dir, "app | 5", "pcb | 7", "ver | 2.3.4", "flg | 3"));
            AvrBootloader bootloader = new AvrBootloader();
            Run(com => new JntProg().Program(image, com, 'E'), bootloader);
            byte[] eeprom = bootloader.Eeprom;
            Assert.Equal(TestFiles.Data(300).Concat(new byte[212]), eeprom.Take(512));
            Assert.Equal(new byte[] { 0, 2, 0, 5, 0, 7, 0x02, 0x34, 0, 3, 0, 0 }, eeprom.Skip(120000).Take(12));
            Assert.Equal(new byte[] { image.GetPageCksum(0), image.GetPageCksum(1), 0xFF }, eeprom.Skip(120500).Take(3));
        }
    }
}
