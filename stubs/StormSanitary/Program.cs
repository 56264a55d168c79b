// Stand-in for the SSA application (StormSanitary.exe), which can't be had here: it registers its
// folder as an installer would, and otherwise prints the arguments it was started with.
using System;
using System.IO;
using Microsoft.Win32;

namespace StormSanitary
{
    /// <summary>
    /// The SSA application's stand-in.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// With /register, stores this program's folder as the Location of the native SSA key;
        /// otherwise prints each argument on its own line.
        /// </summary>
        /// <param name="args">The command line arguments.</param>
        public static void Main(string[] args)
        {
            if (args.Length == 1 && args[0] == "/register")
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey("Software\\Autodesk\\SSA\\R13.2"))
                {
                    key.SetValue("Location", AppDomain.CurrentDomain.BaseDirectory);
                }
                return;
            }
            foreach (string argument in args)
            {
                Console.WriteLine(argument);
            }
        }
    }
}
