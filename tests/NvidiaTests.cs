using System;
using System.IO;
using System.Linq;
using Xunit;

namespace GALTETIX.Tests
{
    /// <summary>
    /// The simulated machine's second adapter names NVIDIA: its display is driven through the
    /// display-force helper over the two named pipes.
    /// </summary>
    public class NvidiaTests
    {
        [Fact]
        public void TheNvidiaDisplayIsEnumeratedAndForcedThroughTheHelper()
        {
            using (var program = new RunningProgram())
            {
                var displays = RunningProgram.Expect("ACK", program.Request("ENUMERATE", "DISPLAYS"))[0];
                int second = displays.FindIndex(v => v.StartsWith("2: "));
                Assert.Equal("2: MTX VIEW 22", displays[second].Trim());
                Assert.Equal(new[] { "FALSE", "NVIDIA" }, displays.Skip(second + 1).Take(2));
                Assert.Contains("1280|720|60|32", string.Join("|", RunningProgram.Expect("ACK", program.Request("ENUMERATE", "SUPPORTED", "2"))[0]));

                string edid = RunningProgram.Expect("ACK", program.Request("ENUMERATE", "EDID", displays[second]))[0][1];
                byte[] registry = RunningProgram.RegistryEdid("mtx2201");
                Assert.Equal(256, registry.Length);
                Assert.Equal(BitConverter.ToString(registry), edid);

                RunningProgram.Expect("ACK", program.Request("UPDATE", "2", "ENABLED", "TRUE"));
                RunningProgram.Expect("ACK", program.Request("UPDATE", "2", "DEFINED", 1280, 1024, 60, 32, "PROGRESSIVE", "CVT"));
                RunningProgram.Expect("ACK", program.Request("FORCE"));
                Assert.Contains(@"current \\.\DISPLAY2 1280 1024 60 32", File.ReadAllLines(RunningProgram.StateFile(null)));

                RunningProgram.Expect("ACK", program.Request("UPDATE", "2", "DEFINED", 1024, 768, 60, 32, "PROGRESSIVE", "CUSTOM",
                    1024, 0, 24, 136, 1344, 1, 768, 0, 3, 6, 806, 1, 65, 60000));
                RunningProgram.Expect("ACK", program.Request("FORCE"));
                Assert.Contains(@"current \\.\DISPLAY2 1024 768 60 32", File.ReadAllLines(RunningProgram.StateFile(null)));

                RunningProgram.Expect("ACK", program.Request("UPDATE", "2", "DEFINED", 1366, 768, 60, 32, "PROGRESSIVE", "CVT"));
                Assert.Equal(new[] { "NACK", "MODE NOT SUPPORTED: 1366X768@60" }, RunningProgram.Expect("NACK", program.Request("FORCE"))[0]);
            }
        }
    }
}
