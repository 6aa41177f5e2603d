/*
 * Keeps a support INI file that records tool versions, settings file paths, error dumps and recent
 * configurations. Every property reads or writes its key through IniFileHelper at once, so nothing
 * is cached. Create fills a new file in a support folder, MoveSupportInfoFile takes over one left
 * in the temp folder, and Open loads an existing one and rewrites its stored paths to point into
 * the folder it now sits in. File lists are stored per section as a FileCount key plus numbered
 * File keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Vector.SupportAssistant;
using System.Diagnostics;
using System.Linq;

namespace Vector.CANalyzer.SupportProvider
{
  class SupportInfo
  {
    private const String cSystemInfoName = "VectorSupportInfo.ini";

    /// <summary>
    /// Written by Create into the SupportVersion key; a file without that key reads as 0.
    /// </summary>
    private const Int32  cSupportVersion = 2;

    private const String cSectSystem = "System";
    private const String cSectToolSettings = "ToolSettings";
    private const String cSectLoggingFiles = "LoggingFiles";
    private const String cSectConfigFiles = "ConfigurationFiles";
    private const String cSectErrorFiles = "ErrorFiles";
    private const String cKeySupportVersion = "SupportVersion";
    private const String cKeyOptions = "Options";
    private const String cKeyToolVersion = "ToolVersion";
    private const String cKeyFileCount = "FileCount";
    private const String cKeyFile = "File";
    private const String cKeyVCustomIni = "VCustomIni";
    private const String cKeyCANIni = "CANIni";
    private const String cKeyVectorIni = "VectorIni";
    private const String cKeyMoreInfo = "MoreInfo";
    private const String cKeyWriteWindow = "WriteLog";
    private const String cCANoe = "CANoe";
    private const String cCANalyzer = "CANalyzer";
    /// <summary>
    /// Path of the INI file that every property works on; setting FileName repoints all of them.
    /// </summary>
    private String mSupportInfoFile;

    // private constructor
    private SupportInfo(String supportInfoFile)
    {
      mSupportInfoFile = supportInfoFile;
    }

    /// <summary>
    /// Moves the file from the temp folder into supportDir and returns an instance on the new
    /// location; if the source is missing, the target already exists or the move fails otherwise,
    /// null is returned.
    /// </summary>
    internal static SupportInfo MoveSupportInfoFile(String supportDir)
    {
      SupportInfo supportInfo = null;

      try
      {
        String oldFile = Path.Combine(Path.GetTempPath(), cSystemInfoName);
        String newFile = Path.Combine(supportDir, cSystemInfoName);

        File.Move(oldFile, newFile);

        supportInfo = new SupportInfo(newFile);
      }
      catch (Exception /*e*/)
      {
      }

      return supportInfo;
    }

    internal static SupportInfo Open(String supportDir)
    {
      SupportInfo supportInfo = null;

      try
      {
        String supportInfoFile = Path.Combine(supportDir, cSystemInfoName);
        // When no file is there, null is returned.
        if (File.Exists(supportInfoFile))
        {
          supportInfo = new SupportInfo(supportInfoFile);
          // Writes the rebased paths back into the file, so opening the same folder again leaves
          // them as after the first open.
          supportInfo.UpdateReferencedFilesDirectories(supportDir);
          return supportInfo;
        }
      }
      catch (Exception /*e*/)
      {
      }

      return supportInfo;
    }

    internal static SupportInfo Create(String supportDir)
    {
      SupportInfo supportInfo = null;

      try
      {
        String supportInfoFile = Path.Combine(supportDir, cSystemInfoName);
        supportInfo = new SupportInfo(supportInfoFile);
        supportInfo.SupportVersion = cSupportVersion;
        // product info
        String canoeVersion;
        Boolean canoe = FindCANoeVersion(out canoeVersion);
        String canalyzerVersion;
        Boolean canalyzer = FindCANalyzerVersion(out canalyzerVersion);

        // Both versions found give the two labelled versions joined by " / ", one gives that label
        // and version alone, and none stores "-", which ProductShortName turns into an empty name.
        if (canoe && canalyzer)
        {
          supportInfo.ProductInfo = "CANoe " + canoeVersion +
                                    " / " +
                                    "CANalyzer " + canalyzerVersion;
        }
        else if (canoe)
        {
          supportInfo.ProductInfo = "CANoe " + canoeVersion;
        }
        else if (canalyzer)
        {
          supportInfo.ProductInfo = "CANalyzer " + canalyzerVersion;
        }
        else
        {
          supportInfo.ProductInfo = "-";
        }

        // INI-Files
        supportInfo.VCustomIniFile = VCustomIni.VCustomIniFile;
        // These are the paths on this machine; Open later replaces them with the same file names
        // inside the support folder.
        supportInfo.CANiniFile = CANIni.CANiniFile;
        supportInfo.VectorIniFile = VectorIni.VectorIniFile;

        // more info
        String moreInfoFile;
        // Stored only when the file exists in the temp folder; otherwise the MoreInfo key is left
        // unset.
        if (FileExists(Path.GetTempPath(), "CANoeCANalyzer_MoreInfo.txt", out moreInfoFile))
        {
          supportInfo.MoreInfoFile = moreInfoFile;
        }

        // error files
        supportInfo.ErrorFiles = FindErrorFiles();

        // configuration files
        supportInfo.ConfigurationFiles = FindLastConfigurationFiles();
      }
      catch (Exception /*e*/)
      {
        // Any exception makes the whole result null, even after some keys were already written.
        supportInfo = null;
      }

      return supportInfo;
    }

    internal String FileName
    {
      get { return mSupportInfoFile; }
      set { mSupportInfoFile = value; }
    }

    internal String VCustomIniFile
    {
      get { return IniFileHelper.GetIniString(cSectToolSettings, cKeyVCustomIni, "", mSupportInfoFile); }
      set { IniFileHelper.WriteIniString(cSectToolSettings, cKeyVCustomIni, value, mSupportInfoFile); }
    }

    internal String CANiniFile
    {
      get { return IniFileHelper.GetIniString(cSectToolSettings, cKeyCANIni, "", mSupportInfoFile); }
      set { IniFileHelper.WriteIniString(cSectToolSettings, cKeyCANIni, value, mSupportInfoFile); }
    }

    internal String VectorIniFile
    {
      get { return IniFileHelper.GetIniString(cSectToolSettings, cKeyVectorIni, "", mSupportInfoFile); }
      set { IniFileHelper.WriteIniString(cSectToolSettings, cKeyVectorIni, value, mSupportInfoFile); }
    }

    internal String MoreInfoFile
    {
      get { return IniFileHelper.GetIniString(cSectToolSettings, cKeyMoreInfo, "", mSupportInfoFile); }
      set { IniFileHelper.WriteIniString(cSectToolSettings, cKeyMoreInfo, value, mSupportInfoFile); }
    }

    internal String WriteWindowContentsFile
    {
      get { return IniFileHelper.GetIniString(cSectToolSettings, cKeyWriteWindow, "", mSupportInfoFile); }
      set { IniFileHelper.WriteIniString(cSectToolSettings, cKeyWriteWindow, value, mSupportInfoFile); }
    }

    internal String ProductInfo
    {
      get { return IniFileHelper.GetIniString(cSectSystem, cKeyToolVersion, "", mSupportInfoFile); }
      set { IniFileHelper.WriteIniString(cSectSystem, cKeyToolVersion, value, mSupportInfoFile); }
    }

    /// <summary>
    /// Both product tags present give the two joined by "_" in fixed order, while "-" or an empty
    /// value gives an empty string; the match is a case-sensitive substring test.
    /// </summary>
    internal String ProductShortName
    {
      get
      {
        String prodInfo = ProductInfo;
        String prodShortName = "";

        if (prodInfo.Contains(cCANoe))
          prodShortName = cCANoe;

        if (prodInfo.Contains(cCANalyzer))
        {
          if (prodShortName != "")
            prodShortName += "_";

          prodShortName += cCANalyzer;
        }

        return prodShortName;
      }
    }

    /// <summary>
    /// Read-only; nothing in this class writes the Options key.
    /// </summary>
    internal String Options
    {
      get { return IniFileHelper.GetIniString(cSectSystem, cKeyOptions, "", mSupportInfoFile); }
    }

    internal Int32 SupportVersion
    {
      get { return IniFileHelper.GetIniInt(cSectSystem, cKeySupportVersion, 0, mSupportInfoFile); }
      set { IniFileHelper.WriteIniInt(cSectSystem, cKeySupportVersion, value, mSupportInfoFile); }
    }

    internal IList<String> LoggingFiles
    {
      get { return ReadFileList(cSectLoggingFiles); }
      set { WriteFileList(cSectLoggingFiles, value); }
    }

    internal IList<String> ErrorFiles
    {
      get { return ReadFileList(cSectErrorFiles); }
      set { WriteFileList(cSectErrorFiles, value); }
    }

    internal IList<String> ConfigurationFiles
    {
      get { return ReadFileList(cSectConfigFiles); }
      set { WriteFileList(cSectConfigFiles, value); }
    }

    /// <summary>
    /// Three files give FileCount=3 and keys File0, File1 and File2; keys left over from a longer
    /// earlier list stay in the file, but ReadFileList stops at FileCount.
    /// </summary>
    private void WriteFileList(String section, IList<String> files)
    {
      IniFileHelper.WriteIniInt(section, cKeyFileCount, files.Count, mSupportInfoFile);

      for (Int32 i = 0; i < files.Count; i++)
      {
        String key = cKeyFile + i.ToString();
        IniFileHelper.WriteIniString(section, key, files[i], mSupportInfoFile);
      }
    }

    /// <summary>
    /// Empty entries are skipped, so fewer names than FileCount can come back; the result is sorted
    /// rather than kept in write order, and a negative FileCount throws from the List constructor.
    /// </summary>
    private IList<String> ReadFileList(String section)
    {
      Int32 count = IniFileHelper.GetIniInt(section, cKeyFileCount, 0, mSupportInfoFile);
      List<String> files = new List<string>(count);
      for (Int32 i = 0; i < count; i++)
      {
        String key = cKeyFile + i.ToString();
        String file = IniFileHelper.GetIniString(section, key, "", mSupportInfoFile);
        if (!String.IsNullOrEmpty(file))
        {
          files.Add(file);
        }
      }
      files.Sort();
      return files;
    }

    /// <summary>
    /// Keeps a file's folder path below newRootFolder and drops only its root, so D:\Sup with
    /// C:\Data\a.log gives D:\Sup\Data\a.log.
    /// </summary>
    private String RebaseRootFolder(String newRootFolder, String filePath)
    {
      // A path already below the new folder was rebased by an earlier open and stays as it is.
      if (filePath.StartsWith(newRootFolder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar,
                              StringComparison.OrdinalIgnoreCase))
      {
        return filePath;
      }
      // Leading separators are stripped because Path.Combine returns a rooted second argument
      // unchanged; \\host\share\a.log becomes host\share\a.log, whose root is empty, and lands
      // under newRootFolder as is.
      while (filePath.StartsWith(Path.DirectorySeparatorChar.ToString()))
      {
        filePath = filePath.Substring(1);
      }
      String root = Path.GetPathRoot(filePath);
      String rootFolder = filePath.Substring(root.Length);
      return Path.Combine(newRootFolder, rootFolder);
    }

    /// <summary>
    /// Settings, more-info, write-window and error files are reduced to their file name in
    /// supportDir, while logging and configuration files keep their folder path below it; each
    /// result is written back at once.
    /// </summary>
    private void UpdateReferencedFilesDirectories(String supportDir)
    {
      if (!String.IsNullOrEmpty(CANiniFile))
      {
        CANiniFile = Path.Combine(supportDir, Path.GetFileName(CANiniFile));
      }

      if (!String.IsNullOrEmpty(VCustomIniFile))
      {
        VCustomIniFile = Path.Combine(supportDir, Path.GetFileName(VCustomIniFile));
      }

      if (!String.IsNullOrEmpty(VectorIniFile))
      {
        VectorIniFile = Path.Combine(supportDir, Path.GetFileName(VectorIniFile));
      }

      if (!String.IsNullOrEmpty(MoreInfoFile))
      {
        MoreInfoFile = Path.Combine(supportDir, Path.GetFileName(MoreInfoFile));
      }

      if (!String.IsNullOrEmpty(WriteWindowContentsFile))
      {
        WriteWindowContentsFile = Path.Combine(supportDir, Path.GetFileName(WriteWindowContentsFile));
      }

      List<String> errorFiles = new List<String>();
      // The list is read fully into memory first, so rewriting the section after the loop does not
      // disturb the iteration.
      foreach (String errorFile in ErrorFiles)
      {
        errorFiles.Add(Path.Combine(supportDir, Path.GetFileName(errorFile)));
      }
      ErrorFiles = errorFiles;

      List<String> loggingFiles = new List<String>();
      foreach (String loggingFile in LoggingFiles)
      {
        loggingFiles.Add(RebaseRootFolder(supportDir, loggingFile));
      }
      LoggingFiles = loggingFiles;

      List<String> configFiles = new List<String>();
      foreach (String configFile in ConfigurationFiles)
      {
        configFiles.Add(RebaseRootFolder(supportDir, configFile));
      }
      ConfigurationFiles = configFiles;
    }    

    /// <summary>
    /// Looks for the executable in the folder holding this assembly; a missing file or one without
    /// a version counts as not found.
    /// </summary>
    private static Boolean FindCANoeVersion(out String version)
    {
      version = GetFileVersion(Path.Combine(VCustomIni.ExeFolder, "CANoe64.exe"));

      return !String.IsNullOrEmpty(version);
    }

    private static Boolean FindCANalyzerVersion(out String version)
    {
      version = GetFileVersion(Path.Combine(VCustomIni.ExeFolder, "CANw64.exe"));

      return !String.IsNullOrEmpty(version);
    }

    /// <summary>
    /// Collects up to three paths in a fixed order; duplicates are kept and empty entries are
    /// skipped.
    /// </summary>
    private static IList<String> FindLastConfigurationFiles()
    {
      List<String> files = new List<String>();

      String lastConfig = CANIni.LastCANoeConfig;
      if (!String.IsNullOrEmpty(lastConfig))
      {
        files.Add(lastConfig);
      }

      lastConfig = CANIni.LastCANalyzerConfig;
      if (!String.IsNullOrEmpty(lastConfig))
      {
        files.Add(lastConfig);
      }

      lastConfig = CANIni.LastCANalyzerBeginnerConfig;
      if (!String.IsNullOrEmpty(lastConfig))
      {
        files.Add(lastConfig);
      }

      return files;
    }
    
    /// <summary>
    /// fileName holds the combined path even when the file does not exist; only an exception sets
    /// it to an empty string.
    /// </summary>
    private static Boolean FileExists(String folder, String file, out String fileName)
    {
      try
      {
        fileName = Path.Combine(folder, file);
        return File.Exists(fileName);
      }
      catch (Exception /*e*/)
      { }
      fileName = String.Empty;
      return false;
    }

    /// <summary>
    /// A missing or unreadable folder yields an empty list instead of an exception.
    /// </summary>
    private static IEnumerable<String> GetFiles(String folder, String filePattern, SearchOption option)
    {
      try
      {
        return Directory.GetFiles(folder, filePattern, option);
      }
      catch (Exception /*e*/)
      { }
      return new List<String>();
    }

    /// <summary>
    /// Checks four fixed dump names in the temp folder and one text file in the settings folder,
    /// then appends every wildcard match from the top level of the temp folder.
    /// </summary>
    private static IList<String> FindErrorFiles()
    {
      List<String> files = new List<String>();
      String file;

      String tempFolder = Path.GetTempPath();
      if (FileExists(tempFolder, "CANoe.dmp", out file))
      {
        files.Add(file);
      }

      if (FileExists(tempFolder, "CANalyzer.dmp", out file))
      {
        files.Add(file);
      }

      if (FileExists(tempFolder, "CANoe32.dmp", out file))
      {
        files.Add(file);
      }

      if (FileExists(tempFolder, "CANw32.dmp", out file))
      {
        files.Add(file);
      }

      if (FileExists(VCustomIni.SettingsFolder, "Assertion.txt", out file))
      {
        files.Add(file);
      }

      files.AddRange(GetFiles(tempFolder, "CANrt*.dmp", SearchOption.TopDirectoryOnly));
      
      return files;
    }

    /// <summary>
    /// Gives an empty string when the file is missing or reading fails; a file without a version
    /// resource can give null, which the callers above treat as empty through IsNullOrEmpty.
    /// </summary>
    internal static String GetFileVersion(String path)
    {
      String version = String.Empty;
      try
      {
        if (File.Exists(path))
        {
          FileVersionInfo info = FileVersionInfo.GetVersionInfo(path);
          version = info.FileVersion;
        }
      }
      catch (Exception /*e*/)
      { }
      return version;
    }

  }
}
