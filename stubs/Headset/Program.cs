// Stands in for the EEG headset device: prints the device path to type into the headset menu's
// port field, then streams one packet a second. Lines "A M S" on standard input set attention,
// meditation and poor signal quality (200 = off the head); end of input stops it.
using System;

namespace Headset
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            using var headset = new HeadsetStandIn(attention: 50, meditation: 50, signal: 0);
            Console.WriteLine(headset.DevicePath);
            Console.WriteLine("streaming one packet a second; type \"attention meditation signal\" (e.g. 40 60 0), end of input stops");
            Print(headset);
            headset.Start();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                    continue;
                if (parts.Length != 3
                    || !int.TryParse(parts[0], out int attention)
                    || !int.TryParse(parts[1], out int meditation)
                    || !int.TryParse(parts[2], out int signal))
                {
                    Console.WriteLine("expected three numbers: attention (0-100) meditation (0-100) signal (0-200)");
                    continue;
                }
                headset.Attention = Math.Clamp(attention, 0, 100);
                headset.Meditation = Math.Clamp(meditation, 0, 100);
                headset.Signal = Math.Clamp(signal, 0, 200);
                Print(headset);
            }
            headset.Stop();
            Console.WriteLine("stopped after " + headset.PacketsSent + " packets");
            return 0;
        }

        static void Print(HeadsetStandIn headset) =>
            Console.WriteLine("attention " + headset.Attention + " meditation " + headset.Meditation + " signal " + headset.Signal);
    }
}
