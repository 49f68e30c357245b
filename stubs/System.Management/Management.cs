// Stand-in for WMI (System.Management), which Mono does not implement. It answers the two
// queries the program makes, Win32_VideoController (each display adapter's Description) and
// Win32_SerialPort (Name), from the description of the simulated machine (SimulatedMachine.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Management
{
    public class PropertyData
    {
        public string Name { get; private set; }
        public object Value { get; private set; }

        internal PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }
    }

    public class ManagementObject
    {
        private readonly List<PropertyData> properties = new List<PropertyData>();

        internal ManagementObject(string name, object value)
        {
            properties.Add(new PropertyData(name, value));
        }

        public IEnumerable<PropertyData> Properties
        {
            get { return properties; }
        }

        public object this[string propertyName]
        {
            get { return properties.First(p => p.Name == propertyName).Value; }
        }
    }

    public class ManagementObjectSearcher
    {
        private readonly string query;

        public ManagementObjectSearcher(string queryString)
        {
            query = queryString;
        }

        public ManagementObjectSearcher(string scope, string queryString)
        {
            query = queryString;
        }

        /// <summary>
        /// Only "SELECT * FROM class" is understood; a class the machine does not describe gives
        /// no objects.
        /// </summary>
        public List<ManagementObject> Get()
        {
            string wmiClass = query.Split(' ').Last();
            SimulatedMachine machine = SimulatedMachine.Load();
            switch (wmiClass.ToUpperInvariant())
            {
                case "WIN32_VIDEOCONTROLLER":
                    return machine.Adapters.Select(a => new ManagementObject("Description", a)).ToList();
                case "WIN32_SERIALPORT":
                    return machine.SerialPorts.Select(s => new ManagementObject("Name", s)).ToList();
                default:
                    return new List<ManagementObject>();
            }
        }
    }
}
