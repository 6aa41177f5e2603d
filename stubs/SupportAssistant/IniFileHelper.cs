// Stands in for the host program's API: reads and writes INI files, handing on to ini-parser.
// A missing file, section or key (or an unreadable number) gives the default; a write creates
// the file.
using System;
using System.IO;
using IniParser;
using IniParser.Model;

namespace Vector.SupportAssistant
{
  public static class IniFileHelper
  {
    public static string GetIniString(string section, string key, string defaultValue, string fileName)
    {
      try
      {
        if (File.Exists(fileName))
        {
          return new FileIniDataParser().ReadFile(fileName)[section][key] ?? defaultValue;
        }
      }
      catch (Exception)
      {
      }
      return defaultValue;
    }

    public static int GetIniInt(string section, string key, int defaultValue, string fileName)
    {
      int value;
      return int.TryParse(GetIniString(section, key, null, fileName), out value) ? value : defaultValue;
    }

    public static void WriteIniString(string section, string key, string value, string fileName)
    {
      FileIniDataParser parser = new FileIniDataParser();
      IniData data = File.Exists(fileName) ? parser.ReadFile(fileName) : new IniData();
      data.Sections.AddSection(section);
      data[section][key] = value;
      parser.WriteFile(fileName, data);
    }

    public static void WriteIniInt(string section, string key, int value, string fileName)
    {
      WriteIniString(section, key, value.ToString(), fileName);
    }
  }
}
