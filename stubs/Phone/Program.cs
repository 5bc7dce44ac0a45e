// The phone stand-in as a program: starts the Android head's launcher activity (or that of the
// assembly named on the command line), prints the screen, then runs one command a line from
// standard input and prints the screen after each, until the input ends.
using System;
using System.IO;
using System.Reflection;

namespace PhoneStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            Assembly launcher;
            try
            {
                launcher = args.Length > 0 ? Assembly.LoadFrom(Path.GetFullPath(args[0])) : Assembly.Load("GARRIVANSensorDroid");
            }
            catch (Exception e) when (e is FileNotFoundException || e is FileLoadException || e is BadImageFormatException)
            {
                Console.Error.WriteLine($"Phone: no Android head to start: {e.Message.Trim()}\nName its assembly: Phone path/to/head.dll");
                return 2;
            }
            using (var phone = Phone.Start(launcher))
            {
                Console.WriteLine(phone.Screen());
                for (var line = Console.ReadLine(); line != null; line = Console.ReadLine())
                {
                    if (line.Trim().Length == 0) continue;
                    Console.WriteLine($"\n> {line.Trim()}");
                    Console.WriteLine(phone.Do(line));
                }
            }
            return 0;
        }
    }
}
