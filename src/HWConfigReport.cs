/*
 * Produces a hardware configuration log in a support folder by running an external tool
 * asynchronously, and raises ReportCreated when that tool exits. GenerateReport starts the tool
 * only when the log is not already there, while OpenReport just wraps the folder so callers can
 * get the log path. Both go through the private constructor, and ReportFilePath is always derived
 * from the folder given there.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.IO;

namespace Vector.CANalyzer.SupportProvider
{
  internal class HWConfigReport
  {
    private const string cCanConfReportFileName = "canconfReport.log";
    private const string cCANConfExe = "vcanconf.exe";
    private const string cCANConf = "vcanconf";

    [DllImport("kernel32.dll", EntryPoint = "Wow64DisableWow64FsRedirection", SetLastError = true)]
    static extern bool Wow64DisableWow64FsRedirection(ref IntPtr ptr);

    [DllImport("kernel32.dll", EntryPoint = "Wow64RevertWow64FsRedirection", SetLastError = true)]
    static extern bool Wow64RevertWow64FsRedirection(IntPtr ptr);

    private String mSupportDir;

    // private constructor
    private HWConfigReport(String supportDir)
    {
      mSupportDir = supportDir;
    }

    /// <summary>
    /// Event provided on Report creation
    /// </summary>
    internal event EventHandler ReportCreated;

    internal static HWConfigReport GenerateReport(String supportDir)
    {
      try
      {
        HWConfigReport hwConfReport = new HWConfigReport(supportDir);
        // An existing log is kept and the instance is still returned, as it is when the tool
        // cannot be started; null comes back only when building the path throws, for example for a
        // null folder.
        if (!String.IsNullOrEmpty(hwConfReport.ReportFilePath) && // bug 16414
            File.Exists(hwConfReport.ReportFilePath) == false)
        {
          hwConfReport.CreateVHwConfReport();
        }
        return hwConfReport;
      }
      catch (Exception /*e*/)
      {
      }
      return null;
    }

    internal static HWConfigReport OpenReport(String supportDir)
    {
      return new HWConfigReport(supportDir);
    }

    internal String ReportFilePath
    {
      get
      {
        return Path.Combine(mSupportDir, cCanConfReportFileName);
      }
    }

    private void CreateVHwConfReport()
    {
      IntPtr ptr = new IntPtr();
      Boolean fsRedirectionDisabled = false;
      try
      {
        // disable WOW64 file system redirection to have access to the 64-bit System folder 
        if (Environment.Is64BitProcess == false && Environment.Is64BitOperatingSystem)
        {
          fsRedirectionDisabled = Wow64DisableWow64FsRedirection(ref ptr);
        }

        String canconfExePath = Path.Combine(Environment.SystemDirectory, cCANConfExe);
        if (File.Exists(canconfExePath))
        {
          FileVersionInfo info = FileVersionInfo.GetVersionInfo(canconfExePath);
          // Requires file version 8.9 or later: 8.9 and 9.0 pass, 8.8 does not.
          if (info.FileMajorPart > 8 || info.FileMajorPart == 8 && info.FileMinorPart >= 9) // bug 16445
          {
            Process vcanconfProcess = new Process();
            vcanconfProcess.StartInfo.FileName = cCANConf;
            // Quoted, so that a path with spaces reaches the tool as one argument.
            vcanconfProcess.StartInfo.Arguments = "-genConfReport:\"" + ReportFilePath + "\"";

            // Without EnableRaisingEvents the Exited handler is never called.
            vcanconfProcess.EnableRaisingEvents = true;
            vcanconfProcess.Exited += new EventHandler(vcanconfProcess_Exited);

            vcanconfProcess.Start();
          }
        }
      }
      catch (Exception /*e*/)
      { }
      finally
      {
        if (fsRedirectionDisabled)
        {
          Wow64RevertWow64FsRedirection(ptr);
        }
      }
    }

    /// <summary>
    /// Runs on a thread pool thread, so subscribers may be called off the UI thread; the process
    /// object is disposed here once they return.
    /// </summary>
    private void vcanconfProcess_Exited(object sender, EventArgs e)
    {
      if (ReportCreated != null)
      {
        ReportCreated.Invoke(sender, new EventArgs());
      }
      ((Process)sender).Dispose();
    }
  }
}
