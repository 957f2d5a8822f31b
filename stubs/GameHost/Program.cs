// The start: loads the mod and the library replacement into the stand-in game and plays typed commands from standard input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GTA.StandIn;

namespace GameHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int? seed = null;
            var missing = new List<string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--seed") seed = int.Parse(args[i + 1]);
                else if (args[i] == "--missing-dlc") missing.Add(args[i + 1]);
                else
                {
                    Console.Error.WriteLine("usage: GameHost.exe [--seed N] [--missing-dlc NAME]...");
                    return 2;
                }
            }
            var driver = new Driver(seed, missing, Console.WriteLine);
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            driver.Load(Assembly.LoadFrom(Path.Combine(folder, "BillsyLiamGTA.Common.SHVDN.dll")), Assembly.LoadFrom(Path.Combine(folder, "DorbeRex.dll")));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!driver.Run(line)) return 0;
            }
            driver.Quit();
            return 0;
        }
    }
}
