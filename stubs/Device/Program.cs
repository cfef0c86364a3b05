// The stand-in phone's start: runs the app and takes one command a line from standard input.
using System;

namespace StandInDevice
{
    static class Program
    {
        static void Main()
        {
            Console.WriteLine(Phone.Start());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                Console.WriteLine(Phone.Run(line));
            }
        }
    }
}
