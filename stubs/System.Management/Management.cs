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

    /// <summary>
    /// A query's objects; it holds nothing to release.
    /// </summary>
    public class ManagementObjectCollection : List<ManagementObject>, IDisposable
    {
        internal ManagementObjectCollection(IEnumerable<ManagementObject> objects) : base(objects) { }

        public void Dispose() { }
    }

    public class ManagementObjectSearcher : IDisposable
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
        public ManagementObjectCollection Get()
        {
            string wmiClass = query.Split(' ').Last();
            SimulatedMachine machine = SimulatedMachine.Load();
            switch (wmiClass.ToUpperInvariant())
            {
                case "WIN32_VIDEOCONTROLLER":
                    return new ManagementObjectCollection(machine.Adapters.Select(a => new ManagementObject("Description", a)));
                case "WIN32_SERIALPORT":
                    return new ManagementObjectCollection(machine.SerialPorts.Select(s => new ManagementObject("Name", s)));
                default:
                    return new ManagementObjectCollection(new ManagementObject[0]);
            }
        }

        public void Dispose() { }
    }
}
