/*
 * Checks the console input helpers on a scripted Console.In, which Dispose restores, and the file
 * Reader and Writer helpers in a test folder.
 */
using System;
using System.IO;
using JallaLin;
using Xunit;

namespace Tests
{
    public class ConsoleFileTests : IDisposable
    {
        TextReader stdin = Console.In;

        public void Dispose()
        {
            Console.SetIn(stdin);
        }

        [Fact]
        public void ConsoleInput()
        {
            Console.SetIn(new StringReader("\n\n hello \n 42 \na b  c\ngo\nstop\n"));
            // The two blank lines are skipped and the spaces are kept; " 42 " parses despite its
            // spaces.
            Assert.Equal(" hello ", ConsoleIn.GetStringInput());
            Assert.Equal(42, ConsoleIn.GetIntegerInput());
            string[] words = ConsoleIn.GetStringArrayInput();
            // Splitting on single spaces turns the double space into an empty word. Index 4 is
            // past the four words and gives null.
            Assert.Equal(new[] { "a", "b", "", "c" }, words);
            Assert.Equal("b", ConsoleIn.GetInputParameter(words, 1));
            Assert.Equal("", ConsoleIn.GetInputParameter(words, 2));
            Assert.Null(ConsoleIn.GetInputParameter(words, 4));
            // "go" matches and "stop" does not; after that the input is exhausted, so the next
            // read gives null.
            Assert.True(ConsoleIn.EnterToContinue("go"));
            Assert.False(ConsoleIn.EnterToContinue("go"));
            Assert.Null(ConsoleIn.GetStringInput());

            Console.SetIn(new StringReader("4x\n"));
            Assert.Throws<FormatException>(() => ConsoleIn.GetIntegerInput());
        }

        [Fact]
        public void ReaderAndWriter()
        {
            string file = Path.Combine(TestFiles.Folder(), "notes.txt");
            Assert.False(Reader.FileExists(file));
            Writer.WriteLines(new[] { "one", "two" }, file);
            Assert.True(Reader.FileExists(file));
            Assert.Equal(new[] { "one", "two" }, Reader.ReadLines(file));
            Writer.AppendText("three", file);
            // The appended text follows "two" on its own line. WriteText then replaces the whole
            // file, which reads back as the ASCII bytes of "AB".
            Assert.Equal("one\ntwo\nthree", Reader.ReadText(file));
            Writer.WriteText("AB", file);
            Assert.Equal(new byte[] { 0x41, 0x42 }, Reader.ReadBytes(file));

            Exception e = Assert.Throws<Exception>(() => Reader.ReadLines(file + ".missing"));
            Assert.Equal("cannot open file: " + file + ".missing", e.Message);
        }
    }
}
