/*
 * Builds the vector.ini path from the settings folder once, on first use, and reads the user's
 * country code from it.
 */
using System;
using Vector.SupportAssistant;

namespace Vector.CANalyzer.SupportProvider
{
  static class VectorIni
  {
    private const String cIniName = "vector.ini";
    private static String mVectorIniFile;

    static VectorIni()
    {
      try
      {
        mVectorIniFile = System.IO.Path.Combine(VCustomIni.SettingsFolder, cIniName);
      }
      catch (Exception /*e*/)
      { }
    }

    internal static String VectorIniFile
    {
      get
      {
        return mVectorIniFile;
      }
    }

    // The country chosen by the user
    // 1 = EN, 49 = DE, ...
    internal static Int32 CountryCode
    {
      get
      {
        // Falls back to 1 when no value is read.
        return IniFileHelper.GetIniInt("Language", "Country", 1, mVectorIniFile);
      }
    }
  }
}
