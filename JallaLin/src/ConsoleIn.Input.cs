/*
 * Static console input helpers. They read a trimmed line as an int or as space-separated words,
 * pick a parameter by index from such words, and pause until a key press or an exact typed word.
 */
using System;
using System.Windows.Forms;

namespace JallaLin {

    public partial class ConsoleIn {
    
        public static int GetIntegerInput() {
            string str = Console.ReadLine();
            str = str.Trim();
            // int.Parse throws on empty or non-numeric input, and nothing here catches it.
            return int.Parse(str);
        }
        
        public static string[] GetStringArrayInput() {
            string str = Console.ReadLine();
            str = str.Trim();
            // Splitting on single spaces keeps empty entries, so "a  b" with two spaces gives
            // three elements with an empty middle one.
            string[] array = str.Split(' ');
            return array;
        }

        /// <summary>
        /// An empty or null entry gets a warning but is still returned. An index past the end
        /// prints a message and returns null.
        /// </summary>
        public static string GetInputParameter(string[] array, int index) {
            if (index < array.Length && (array[index] == "" || array[index] == null))
                Console.WriteLine("parameter is empty");
            if (index < array.Length)
                return array[index];
            else {
                Console.WriteLine("parameter not found");
                return null;
            }
        }

        public static void EnterToContinue() {
            Console.WriteLine();
            Console.WriteLine("press any key to continue...");
            Console.ReadKey(true);    
        }
        
        public static bool EnterToContinue(string str) {
            Console.WriteLine();
            Console.Write("enter [" + str + "] to Continue: ");
            // Compares the trimmed reply with str by exact Equals, so case and inner spaces must
            // match.
            if (ConsoleIn.GetStringInput().Trim().Equals(str)) {
                return true;
            } else {
                return false;
            }
        }
        
    }
    
}
