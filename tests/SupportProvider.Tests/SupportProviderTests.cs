/*
 * Drives the SupportProvider plug-in through the calls the host makes and checks the report tree
 * it builds. The static constructor runs once for the whole class and sets up a shared fixture: a
 * vcustom.ini beside the plug-in's folder, can.ini and vector.ini in SettingsFolder, and a working
 * folder and PATH under which vcanconf can be found. Each test then creates its own provider and
 * report folders through NewFolder. Groups are located by their display name with Group, and their
 * direct file children are read with Files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Vector.SupportAssistant;
using Xunit;

namespace Vector.CANalyzer.SupportProvider.Tests
{
  /// <summary>
  /// Calls the plug-in as the host does. The plug-in reads vcustom.ini from the parent of its own
  /// folder, so the tests write one there that points SettingsFolder at a folder of their own.
  /// </summary>
  public class SupportProviderTests
  {
    /// <summary>
    /// Product executables are copied into this folder by the product information test, and
    /// vcustom.ini goes into its parent.
    /// </summary>
    private static readonly string PlugInFolder = Path.GetDirectoryName(typeof(SupportProvider).Assembly.Location);
    private static readonly string TempFolder = Path.GetTempPath();
    /// <summary>
    /// Static initializers run in declaration order, so TempFolder is set before NewFolder reads it
    /// here. If TempFolder were declared after these fields, Path.Combine would get null and throw.
    /// </summary>
    private static readonly string SettingsFolder = NewFolder();
    private static readonly string ConfigFolder = NewFolder();

    /// <summary>
    /// Runs once, before the first test creates a provider, so every test sees these same files.
    /// </summary>
    static SupportProviderTests()
    {
      File.WriteAllText(Path.Combine(Path.GetDirectoryName(PlugInFolder), "vcustom.ini"),
        "[UserSelection]\nSettingsFolder=" + SettingsFolder + "\n");
      // There is one configuration per section, with the extensions cfg, DBC (upper case) and txt.
      // The user-request test expects b.DBC to land in the DBC group.
      File.WriteAllText(Path.Combine(SettingsFolder, "can.ini"),
        "[LastCANoeConfigurations]\nCreateConfiguration=" + Path.Combine(ConfigFolder, "a.cfg") + "\n" +
        "[LastCANalyzerConfigurations]\nCreateConfiguration=" + Path.Combine(ConfigFolder, "b.DBC") + "\n" +
        "[LastCANalyzerBeginnerConfigurations]\nCreateConfiguration=" + Path.Combine(ConfigFolder, "c.txt") + "\n");
      // Country 49 is the value the product information test expects from CountryCode.
      File.WriteAllText(Path.Combine(SettingsFolder, "vector.ini"), "[Language]\nCountry=49\n");
      // Under Mono the plug-in looks for vcanconf.exe in the working folder and starts vcanconf
      // from PATH; both lie in the test's output folder.
      string binFolder = AppDomain.CurrentDomain.BaseDirectory;
      Environment.CurrentDirectory = binFolder;
      // The output folder is put at the front of PATH, so its vcanconf is found before any other.
      Environment.SetEnvironmentVariable("PATH", binFolder + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
    }

    /// <summary>
    /// A GUID in "N" format gives a fresh 32-character folder name on every call.
    /// </summary>
    private static string NewFolder()
    {
      return Directory.CreateDirectory(Path.Combine(TempFolder, Guid.NewGuid().ToString("N"))).FullName;
    }

    /// <summary>
    /// Single fails both when no group has this name and when more than one does. Names are
    /// compared exactly.
    /// </summary>
    private static SupportGroupItem Group(IList<ReportTreeItem> items, string name)
    {
      return items.OfType<SupportGroupItem>().Single(group => group.Name == name);
    }

    /// <summary>
    /// Only direct file children are returned, in tree order; subgroups are skipped. The open test
    /// compares this order with Assert.Equal.
    /// </summary>
    private static string[] Files(SupportGroupItem group)
    {
      return group.SupportChildItem.OfType<ReportFileItem>().Select(file => file.FileInfo.FullName).ToArray();
    }

    /// <summary>
    /// Shows the assertion dialog and clicks the named button when it is open; gives the caption
    /// of the dialog, or null when none opened.
    /// </summary>
    private static string PreShow(SupportProvider provider, SupportReason reason, string button, out bool result)
    {
      // Stays null unless a tick finds an AssertionDialog.
      string caption = null;
      // A Windows Forms timer ticks through this thread's message loop, so it fires only while
      // PreShowSupportForm pumps messages, for example while a modal dialog is open. That is why
      // the timer starts before the call rather than after it.
      using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
      {
        timer.Tick += (sender, e) =>
        {
          Form dialog = Application.OpenForms.OfType<AssertionDialog>().FirstOrDefault();
          if (dialog != null)
          {
            // The timer is stopped before clicking so that each call clicks only once.
            timer.Stop();
            caption = dialog.Text;
            ((Button)dialog.Controls.Find(button, true).Single()).PerformClick();
          }
        };
        timer.Start();
        // The first argument is empty, followed by file and line. The test below expects the
        // dialog caption to be "assert.cpp".
        result = provider.PreShowSupportForm(new[] { "", "assert.cpp", "17" }, reason, DateTime.Now);
      }
      return caption;
    }

    /// <summary>
    /// One provider is used for three calls. UserRequest shows no dialog and gives true.
    /// CallShowSupport gives false when closed and true when the support button is clicked.
    /// </summary>
    [Fact]
    public void PreShowSupportForm_ShowsAssertionDialogForCallShowSupportOnly()
    {
      var provider = new SupportProvider();
      bool result;

      Assert.Null(PreShow(provider, SupportReason.UserRequest, "mBtnClose", out result));
      Assert.True(result);
      Assert.Equal("assert.cpp", PreShow(provider, SupportReason.CallShowSupport, "mBtnClose", out result));
      Assert.False(result);
      PreShow(provider, SupportReason.CallShowSupport, "mBtnSupport", out result);
      Assert.True(result);
    }

    [Fact]
    public void CreateSupportReport_OnUserRequest_WritesSummaryAndSortsConfigFiles()
    {
      var provider = new SupportProvider();
      string supportDir = NewFolder();

      // The first report goes to a throwaway folder, so the second runs on a provider that already
      // holds earlier items.
      Assert.True(provider.CreateSupportReport(NewFolder(), SupportReason.UserRequest, DateTime.Now));
      Assert.True(provider.CreateSupportReport(supportDir, SupportReason.UserRequest, DateTime.Now));

      Assert.True(File.Exists(Path.Combine(supportDir, "VectorSupportInfo.ini")));
      Assert.Contains(Path.Combine(SettingsFolder, "can.ini"), Files(Group(provider.SupportTreeItems, "System information")));
      SupportGroupItem configFiles = Group(provider.SupportTreeItems, "Configuration files");
      // Names are sorted before comparing, so the order of subgroups in the tree is not checked.
      Assert.Equal(new[] { "CFG, TSE, INI, DLL", "DBC, VSYSVAR, LDF, ARXML, VCODM", "Others" },
        configFiles.SupportChildItem.Cast<SupportGroupItem>().Select(group => group.Name).OrderBy(name => name));
      // Only b.DBC is checked here; a.cfg and c.txt go to groups this test does not inspect.
      Assert.Equal(new[] { Path.Combine(ConfigFolder, "b.DBC") }, Files(Group(configFiles.SupportChildItem, "DBC, VSYSVAR, LDF, ARXML, VCODM")));
      // A second report on the same provider lists only its own summary.
      Assert.Equal(new[] { Path.Combine(supportDir, "VectorSupportInfo.ini") },
        provider.InternalSupportTreeItems.Cast<ReportFileItem>().Select(file => file.FileInfo.FullName));
    }

    [Fact]
    public void CreateSupportReport_ForAssertion_MovesPreparedSummary()
    {
      // The summary is prepared in the temp folder and must be gone afterwards, meaning it was
      // moved rather than copied.
      string prepared = Path.Combine(TempFolder, "VectorSupportInfo.ini");
      File.WriteAllText(prepared, "[System]\nOptions=Option A\n[LoggingFiles]\nFileCount=1\nFile0=/logs/run.blf\n");
      var provider = new SupportProvider();
      string supportDir = NewFolder();

      Assert.True(provider.CreateSupportReport(supportDir, SupportReason.CallShowSupport, DateTime.Now));

      Assert.False(File.Exists(prepared));
      Assert.True(File.Exists(Path.Combine(supportDir, "VectorSupportInfo.ini")));
      Assert.Equal("Option A", provider.ProductDetails);
      // The logging path is listed as written even though no such file exists.
      Assert.Equal(new[] { "/logs/run.blf" }, Files(Group(provider.SupportTreeItems, "Logging files")));
    }

    /// <summary>
    /// The summary holds paths from elsewhere. Tool settings and dump files are expected as their
    /// file name inside supportDir, e.g. /tmp/old/CANoe.dmp gives supportDir/CANoe.dmp. Logging and
    /// configuration files keep their path below the root, e.g. /logs/run.blf gives
    /// supportDir/logs/run.blf.
    /// </summary>
    [Fact]
    public void OpenSupportReport_RewritesPathsIntoReportFolderAndChecksAll()
    {
      string supportDir = NewFolder();
      File.WriteAllText(Path.Combine(supportDir, "VectorSupportInfo.ini"),
        "[ToolSettings]\nCANIni=/settings/can.ini\nMoreInfo=/tmp/old/CANoeCANalyzer_MoreInfo.txt\n" +
        "[ErrorFiles]\nFileCount=1\nFile0=/tmp/old/CANoe.dmp\n" +
        "[LoggingFiles]\nFileCount=1\nFile0=/logs/run.blf\n" +
        "[ConfigurationFiles]\nFileCount=1\nFile0=/cfg/a.cfg\n");
      var provider = new SupportProvider();

      // A folder without VectorSupportInfo.ini cannot be opened.
      Assert.False(provider.OpenSupportReport(NewFolder(), SupportReason.UserRequest, DateTime.Now));
      Assert.True(provider.OpenSupportReport(supportDir, SupportReason.UserRequest, DateTime.Now));
      // A second open finds the paths already rewritten and keeps them.
      Assert.True(provider.OpenSupportReport(supportDir, SupportReason.UserRequest, DateTime.Now));

      Assert.Equal(new[] { Path.Combine(supportDir, "can.ini"), Path.Combine(supportDir, "CANoeCANalyzer_MoreInfo.txt") },
        Files(Group(provider.SupportTreeItems, "System information")));
      Assert.Equal(new[] { Path.Combine(supportDir, "CANoe.dmp") }, Files(Group(provider.SupportTreeItems, "Dump files")));
      Assert.Equal(new[] { Path.Combine(supportDir, "logs/run.blf") }, Files(Group(provider.SupportTreeItems, "Logging files")));
      Assert.Equal(new[] { Path.Combine(supportDir, "cfg/a.cfg") },
        Files(Group(Group(provider.SupportTreeItems, "Configuration files").SupportChildItem, "CFG, TSE, INI, DLL")));
      // Cast requires every top-level item to be a group. SelectMany reaches only one level, so
      // files inside the configuration subgroups are not covered by this check.
      Assert.All(provider.SupportTreeItems.Cast<SupportGroupItem>().SelectMany(group => group.SupportChildItem)
        .OfType<ReportFileItem>(), file => Assert.True(file.Checked));
    }

    [Fact]
    public void CreateSupportReport_AddsHardwareReportOnceWhenGenerated()
    {
      var provider = new SupportProvider();
      var added = new ManualResetEventSlim();
      provider.SupportTreeItemsAdded += (sender, e) => added.Set();
      // The report folder name contains a space, and the hardware report is still expected inside
      // it.
      string supportDir = Directory.CreateDirectory(Path.Combine(NewFolder(), "support report")).FullName;

      Assert.True(provider.CreateSupportReport(supportDir, SupportReason.UserRequest, DateTime.Now));

      // The event may come after CreateSupportReport returns, so the test waits up to 60 seconds.
      Assert.True(added.Wait(TimeSpan.FromSeconds(60)));
      string report = Path.Combine(supportDir, "canconfReport.log");
      // Assert.Single with a value passes only when exactly one element equals report. Listing it
      // twice fails, while other files in the group are allowed.
      Assert.Single(Files(Group(provider.SupportTreeItems, "System information")), report);
      Assert.Single(Files(Group(provider.SupportTreeItems, "System information")), report);
    }

    [Fact]
    public void ProductInformation_ComesFromExecutablesAndVectorIni()
    {
      string[] products = { Path.Combine(PlugInFolder, "CANoe64.exe"), Path.Combine(PlugInFolder, "CANw64.exe") };
      foreach (string product in products)
      {
        // Copies of vcanconf.exe under the product names give the provider executables to find
        // next to the plug-in.
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vcanconf.exe"), product, true);
      }
      var provider = new SupportProvider();
      try
      {
        Assert.True(provider.CreateSupportReport(NewFolder(), SupportReason.UserRequest, DateTime.Now));
      }
      finally
      {
        // The copies are removed even if the call throws, so no other test sees them. The
        // assertions below run after deletion, so the values must already be held by the provider.
        Array.ForEach(products, File.Delete);
      }

      Assert.Equal("CANoe 9.0 / CANalyzer 9.0", provider.ProductInfo);
      Assert.Equal("CANoe_CANalyzer", provider.ProductShortName);
      Assert.Equal(49, provider.CountryCode);
    }

    [Fact]
    public void CreateSupportReport_UnchecksMoreInfoAndDumpFilesThreeWholeDaysOld()
    {
      // The same instant sets the file ages and is passed as supportTime, so ages are measured
      // from it and not from the clock.
      DateTime supportTime = DateTime.Now;
      string moreInfo = Path.Combine(TempFolder, "CANoeCANalyzer_MoreInfo.txt");
      string dump = Path.Combine(TempFolder, "CANoe.dmp");
      string assertion = Path.Combine(SettingsFolder, "Assertion.txt");
      // MoreInfo is three days less one minute old and stays checked. The dump is exactly three
      // days old and is unchecked. The assertion file has a time one day ahead and stays checked.
      var ages = new Dictionary<string, TimeSpan>
      {
        { moreInfo, TimeSpan.FromDays(3) - TimeSpan.FromMinutes(1) },
        { dump, TimeSpan.FromDays(3) },
        { assertion, TimeSpan.FromDays(-1) }
      };
      foreach (var age in ages)
      {
        File.WriteAllText(age.Key, "");
        File.SetLastWriteTime(age.Key, supportTime - age.Value);
      }
      var provider = new SupportProvider();
      try
      {
        Assert.True(provider.CreateSupportReport(NewFolder(), SupportReason.UserRequest, supportTime));
      }
      finally
      {
        ages.Keys.ToList().ForEach(File.Delete);
      }

      // ToDictionary throws if the tree lists the same path twice.
      var items = provider.SupportTreeItems.Cast<SupportGroupItem>().SelectMany(group => group.SupportChildItem)
        .OfType<ReportFileItem>().ToDictionary(file => file.FileInfo.FullName, file => file.Checked);
      Assert.True(items[moreInfo]);
      Assert.False(items[dump]);
      Assert.True(items[assertion]);
    }
  }
}
