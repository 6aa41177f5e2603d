/*
 * Locates can.ini in the settings folder named by VCustomIni and reads from it the last
 * configuration paths for three tool variants, each an empty string when unset.
 */
using System;
using System.IO;
using Vector.SupportAssistant;

namespace Vector.CANalyzer.SupportProvider
{
  static class CANIni
  {
    private const String cIniName = "can.ini";
    private static String mCANIniFile;

    static CANIni()
    {
      try
      {
        // Computed once, on first use of the class, so a later change of the settings folder is
        // not seen; an exception here leaves the path null.
        mCANIniFile = Path.Combine(VCustomIni.SettingsFolder, cIniName);
      }
      catch (Exception /*e*/)
      { }
    }

    internal static String CANiniFile
    {
      get
      {
        return mCANIniFile;
      }
    }

    internal static String LastCANalyzerConfig
    {
      get
      {
        // All three properties read the same key, CreateConfiguration, each from its own section,
        // and reread the file on every access.
        return IniFileHelper.GetIniString("LastCANalyzerConfigurations",
                                          "CreateConfiguration",
                                          "",
                                          mCANIniFile);
      }
    }

    internal static String LastCANalyzerBeginnerConfig
    {
      get
      {
        return IniFileHelper.GetIniString("LastCANalyzerBeginnerConfigurations",
                                          "CreateConfiguration",
                                          "",
                                          mCANIniFile);
      }
    }

    internal static String LastCANoeConfig
    {
      get
      {
        return IniFileHelper.GetIniString("LastCANoeConfigurations",
                                          "CreateConfiguration",
                                          "",
                                          mCANIniFile);
      }
    }  
  }
}
