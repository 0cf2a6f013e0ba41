using System;
using JallaLin;

namespace Example
{
    // Loads a JNT image from a .hex and a parameter file and programs it over HTTP into the device at the
    // given address.
    // usage: mono Example.exe IP[:PORT] HEX PARAMS
    class Example
    {
        static void Main(string[] args)
        {
            JntImage image = new JntImage(args[1], args[2]);
            Console.WriteLine(image);
            bool done = new JntProg().Program(image, args[0]);
            Console.WriteLine(done ? "programmed" : "programming failed");
        }
    }
}
