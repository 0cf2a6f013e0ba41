/*
 * Reads a file either as lines or as one string. Any read error is rethrown as an Exception naming
 * the file.
 */
using System;
using System.IO;

namespace JallaLin {
    public partial class Reader {
    
        public static string[] ReadLines(string file_name) {
            try {
                string[] contents = File.ReadAllLines(file_name);
                return contents;
            } catch {
                throw new Exception("cannot open file: " + file_name);
            }
        }
        
        public static string ReadText(string file_name) {
            string[] lines = ReadLines(file_name);
            // Lines are rejoined with \n whatever the file's original line endings were. No
            // newline is added after the last line.
            string text = "";
            for (int index = 0; index < lines.Length; index++) {
                if (index > 0)
                    text += '\n';
                text += lines[index];
            }
            return text;
        }
        
    }

}
