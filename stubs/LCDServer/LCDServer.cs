// Stand-in for the LCD server (_PROCS\LCDServer.exe) and the front panel it drives (a two-line
// LCD, an arrow pad, OK, +, -, F1 to F5 and six LEDs), a device this machine lacks. It speaks the
// program's lines (see the top of LCDCONTROL): "LINE <line> <text>" and "LED <six 0|1>" on its
// stdin, key reports "PANEL key <down> <up>" on its stdout.
// What the panel shows is kept in frontpanel.txt in the working folder, rewritten on each change:
// the top line, the bottom line, then "LEDS <arrow pad> <F1> <F2> <F3> <F4> <F5>" (1 is lit).
// Keys are pressed by appending lines to frontpanel.keys there, e.g. `echo OK >> frontpanel.keys`:
// each line a key name (UP, DOWN, LEFT, RIGHT, OK, PLUS, MINUS, F1 to F5), optionally followed by
// how long it is held in milliseconds (100 when not given). Each new whole line is reported once,
// the key down, then up after its hold; the file is removed as the stand-in starts. The stand-in
// ends when its stdin closes.
using System;
using System.IO;
using System.Threading;

namespace LCDServer
{
    class Program
    {
        // One bit a key in a report's masks, from bit 0.
        static readonly string[] keys = { "UP", "DOWN", "LEFT", "RIGHT", "OK", "PLUS", "MINUS", "F1", "F2", "F3", "F4", "F5" };
        static readonly string[] lines = { "", "" };
        static string leds = "000000";

        static void Show()
        {
            File.WriteAllLines("frontpanel.txt", new[] { lines[0], lines[1], "LEDS " + string.Join(" ", leds.ToCharArray()) });
        }

        static void PressKeys()
        {
            int taken = 0;
            while (true)
            {
                Thread.Sleep(100);
                string text;
                try { text = File.Exists("frontpanel.keys") ? File.ReadAllText("frontpanel.keys") : ""; }
                catch (IOException) { continue; }
                if (text.Length < taken) taken = 0;
                int end = text.LastIndexOf('\n') + 1;
                if (end <= taken) continue;
                string[] presses = text.Substring(taken, end - taken).Split('\n');
                taken = end;
                foreach (string press in presses)
                {
                    string[] words = press.Split(new[] { ' ', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                    int key = words.Length > 0 ? Array.IndexOf(keys, words[0].ToUpper()) : -1;
                    if (key < 0) continue;
                    string mask = (1 << key).ToString("X3");
                    Console.WriteLine("PANEL key " + mask + " 000");
                    int hold;
                    Thread.Sleep(words.Length > 1 && int.TryParse(words[1], out hold) ? hold : 100);
                    Console.WriteLine("PANEL key 000 " + mask);
                }
            }
        }

        static void Main()
        {
            File.Delete("frontpanel.keys");
            new Thread(PressKeys) { IsBackground = true }.Start();
            string message;
            while ((message = Console.ReadLine()) != null)
            {
                if (message.StartsWith("LINE ") && message.Length >= 7)
                    lines[message[5] == '1' ? 1 : 0] = message.Substring(7);
                else if (message.StartsWith("LED "))
                    leds = message.Substring(4);
                else
                    continue;
                Show();
            }
        }
    }
}
