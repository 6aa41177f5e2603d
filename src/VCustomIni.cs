/*
 * Finds vcustom.ini in the parent of the folder holding this assembly, and reads the user's
 * settings and data folders from it on every access.
 */
using System;
using System.IO;
using System.Reflection;

namespace Vector.CANalyzer.SupportProvider
{
  static class VCustomIni
  {
    private const String cIniName = "vcustom.ini";
    private static String mVCustomIniFile;
    private static String mVSupportProviderFolder;

    static VCustomIni()
    {
      try
      {
        // An assembly at C:\App\Exec\x.dll gives ExeFolder C:\App\Exec and the INI at
        // C:\App\vcustom.ini; an exception leaves both fields null.
        String dll = typeof(SupportProvider).Assembly.Location;  // location of this assembly
        dll = Path.GetDirectoryName(dll); // folder of this assembly
        mVSupportProviderFolder = dll;
        dll = Path.GetDirectoryName(dll); // parent folder
        mVCustomIniFile = Path.Combine(dll, cIniName);
      }
      catch (Exception /*e*/)
      {  }
    }

    internal static String SettingsFolder
    {
      get
      {
        // Empty when the key is missing; CANIni and VectorIni build their file paths from this
        // value.
        return SupportAssistant.IniFileHelper.GetIniString("UserSelection", "SettingsFolder", "", mVCustomIniFile);
      }
    }

    internal static String UserDataFolder
    {
      get
      {
        return SupportAssistant.IniFileHelper.GetIniString("UserSelection", "UserFolder", "", mVCustomIniFile);
      }
    }

    internal static String ExeFolder
    {
      get
      {
        return mVSupportProviderFolder;
      }
    }

    internal static String VCustomIniFile
    {
      get { return mVCustomIniFile; }
    }
  }
}
