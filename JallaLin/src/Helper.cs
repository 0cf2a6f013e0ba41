/*
 * Static utilities: array slicing, string shortening and splitting, stripping # comments from
 * script lines, recursive folder copy, and format checks for dotted IPv4 and dash-separated MAC
 * strings.
 */
using System.Collections.Generic;
using System.IO;
using System.Collections;

namespace JallaLin
{
    public class Helper
    {    
        public static string version = "19.10.14";
        
        /// <summary>
        /// Copies the half-open range from start to end - 1, so Subset(a, 2, 5) returns a[2], a[3]
        /// and a[4]. If end is before start, the length is negative and the array allocation
        /// throws.
        /// </summary>
        public static T[] Subset<T>(T[] original, int start, int end) {
            int length = end - start;
            T[] subset = new T[length];
            for (int i = 0; i < length; i++)
                subset[i] = original[start + i];
            return subset;
        }
    
        /// <summary>
        /// Strings over 25 characters are cut to 25 and get "..." appended, so the result can be 28
        /// characters long.
        /// </summary>
        public static string Shorten(string input) {
            const int MAX_LENGTH = 25;
            if (input.Length > MAX_LENGTH) {
                return input.Substring(0, MAX_LENGTH) + "...";
            }
            return input;
        }
        
        /// <summary>
        /// Drops blank lines and lines starting with #, and cuts any trailing # comment: "getid #
        /// first" becomes "getid". The result keeps the input order.
        /// </summary>
        public static string[] FilterComments(string[] lines) {
            ArrayList<string> cmds = new ArrayList<string>();
            for (int i = 0; i < lines.Length; i++) {
                string line = lines[i].Trim();
                if (line.Length == 0)
                    continue;
                if (line[0] == '#')
                    continue;
                if (line.IndexOf('#') != -1)
                    line = line.Split('#')[0].Trim();
                cmds.Add(line.Trim());
            }
            return cmds.ToArray();
        }
        
        /// <summary>
        /// Cuts text into pieces of the given length, with a shorter final piece: "abcdefg" with
        /// length 3 gives "abc", "def" and "g". length must be positive for the loop to end.
        /// </summary>
        public static string[] SplitText(string text, int length) {
            ArrayList<string> splits = new ArrayList<string>();
            while (text.Length >= length) {
                string next = text.Substring(0, length);
                text = text.Substring(length);
                splits.Add(next);
            }
            if (text.Length > 0)
                splits.Add(text);
            return splits.ToArray();
        }
        
        //Copy folder       
        public static void CopyFolder(string sourceDirName, string destDirName, bool copySubDirs) {
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);

            if (!dir.Exists) {
                throw new System.Exception("Source directory does not exist or could not be found: " + sourceDirName);
            }

            DirectoryInfo[] dirs = dir.GetDirectories();
            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists(destDirName)) {
                Directory.CreateDirectory(destDirName);
            }
                
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files) {
                string temppath = Path.Combine(destDirName, file.Name);
                // Existing files at the destination are overwritten.
                file.CopyTo(temppath, true);
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs) {
                // Each subfolder is copied by a recursive call into a same-named folder under the
                // destination, created there if missing.
                foreach (DirectoryInfo subdir in dirs) {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    CopyFolder(subdir.FullName, temppath, copySubDirs);
                }
            }
        }
        
        public static bool CheckIPv4(string strIP) {    
            string [] strIPSplit = strIP.Split('.');
            if (strIPSplit.Length != 4) 
                return false;
            byte tmp = 0;
            foreach (string strIPpart in strIPSplit) {
                if(!byte.TryParse(strIPpart, out tmp))
                    return false;
            }
            return true;
        }
        
        /// <summary>
        /// Requires six dash-separated parts of exactly two characters each, both accepted by
        /// Binary.IsHexChar.
        /// </summary>
        public static bool CheckMAC(string strMAC) {
            string[] strMACSplit = strMAC.Split('-');
            if (strMACSplit.Length != 6)
                return false;
            foreach (string strMACpart in strMACSplit) {
                if (strMACpart.Length != 2)
                    return false;
                if (!Binary.IsHexChar(strMACpart[0]))
                    return false;
                if (!Binary.IsHexChar(strMACpart[1]))
                    return false;
            }
            return true;
        }

    }
    
}
