/*
 * Static file writers over System.IO.File. They write lines or text as whole files, replacing any
 * existing file, or append text to a file.
 */
using System.IO;

namespace JallaLin {
    public class Writer {
    
        // write lines

        public static void WriteLines(string[] lines, string dst_file) {
            File.WriteAllLines(dst_file, lines);
        }
        
        // write text
        
        public static void WriteText(string text, string dst_file) {
            File.WriteAllText(dst_file, text);
        }
        
        public static void AppendText(string text, string dst_file) {
            // Creates the file if it does not exist. No newline is added between appends.
            File.AppendAllText(dst_file, text);
        }   
        
    }

}
