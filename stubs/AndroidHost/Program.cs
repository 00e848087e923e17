// Stand-in host program for the Android app (Android is not rebuilt): reads commands from standard
// input and prints the screen after each, until quit, the end of input, or the app ending.
using System;
using System.Linq;
using System.Text;
using AndroidHost;

Console.OutputEncoding = Encoding.UTF8;
using var host = new Host(new HostOptions { LocationOff = args.Contains("--location-off") });
Console.Write(host.Start());
for (string line; !host.Ended && (line = Console.ReadLine()) != null && line.Trim() != "quit";)
{
    if (line.Trim().Length > 0) Console.Write(host.Run(line));
}
