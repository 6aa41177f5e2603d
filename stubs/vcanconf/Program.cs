// Stands in for the hardware configuration tool vcanconf. No hardware is attached here, so the
// report it writes for -genConfReport:<file> lists this machine and no devices.
using System;
using System.IO;

static class Program
{
  private const string cGenConfReport = "-genConfReport:";

  static int Main(string[] args)
  {
    foreach (string arg in args)
    {
      if (arg.StartsWith(cGenConfReport))
      {
        File.WriteAllLines(arg.Substring(cGenConfReport.Length), new[]
        {
          "Hardware configuration report",
          "Created: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
          "Computer: " + Environment.MachineName,
          "Operating system: " + Environment.OSVersion,
          "Devices: none"
        });
        return 0;
      }
    }
    Console.Error.WriteLine("usage: vcanconf " + cGenConfReport + "<file>");
    return 1;
  }
}
