// Reads the description of the simulated machine (stubs/machine.txt, laid next to the program):
// the file named by the SIMULATED_MACHINE environment variable, else machine.txt in the working
// folder. Lines: "adapter <\\.\DISPLAYn> <description>", "serialport <name>"; the display
// stand-in reads the other lines of the same file.
using System;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    internal class SimulatedMachine
    {
        public List<string> Adapters = new List<string>();
        public List<string> SerialPorts = new List<string>();

        public static SimulatedMachine Load()
        {
            SimulatedMachine machine = new SimulatedMachine();
            string path = Environment.GetEnvironmentVariable("SIMULATED_MACHINE");
            if (String.IsNullOrEmpty(path)) path = "machine.txt";
            if (!File.Exists(path)) return machine;

            foreach (string line in File.ReadAllLines(path))
            {
                string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 3 && words[0] == "adapter")
                    machine.Adapters.Add(words[2]);
                else if (words.Length >= 2 && words[0] == "serialport")
                    machine.SerialPorts.Add(line.Trim().Substring("serialport".Length).Trim());
            }
            return machine;
        }
    }
}
