/*
 * Builds the tree of files offered for a support report: system information, configuration files
 * sorted by extension, dump files, logging files, and a separate internal list. OpenSupportReport
 * and CreateSupportReport first set the support info and hardware report, and only then call
 * CollectSupportFiles, which rebuilds both lists from them. If the hardware report file is created
 * later, its ReportCreated event sets a pending flag and raises SupportTreeItemsAdded. The next
 * read of SupportTreeItems then adds that file to the system information group. A file age
 * compared against the stored support time decides whether some items start checked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Vector.SupportAssistant;
using System.IO;
using System.Windows.Forms;
using Vector.CANalyzer.SupportProvider.Resources;
using System.Linq;
using System.Threading;
using System.Globalization;

namespace Vector.CANalyzer.SupportProvider
{
    public class SupportProvider : ISupportProvider, ISupportProvider2, IDisposable
    {
        #region ConfigCategory

        /// <summary>
        /// Buckets for configuration files, chosen by file extension in GetConfigCategory; each
        /// bucket becomes one child group under the configuration node.
        /// </summary>
        private enum ConfigCategory
        {
            CfgIniDllTse,
            DbcLdfArxml,
            Xml,
            OdxPdxCddMdx,
            CanCinCs,
            XvpCnpBmp,
            AscBlfMdf,
            Others
        }

        #endregion

        #region Private members

        /// <summary>
        /// Parsed support info; holds the file lists every Add* method reads, so it must be set
        /// before CollectSupportFiles runs.
        /// </summary>
        private SupportInfo mSupportInfo;
        /// <summary>
        /// Always assigned through the HWReport property, so its ReportCreated subscription follows
        /// the current instance.
        /// </summary>
        private HWConfigReport mHWReport;
        /// <summary>
        /// Age threshold in whole days used by CheckFileTooOld.
        /// </summary>
        private const int cDiffDays = 3;
        private List<ReportTreeItem> mSupportTreeItems = new List<ReportTreeItem>();
        private List<ReportTreeItem> mInternalSupportTreeItems = new List<ReportTreeItem>();
        /// <summary>
        /// Set by HWReport_ReportCreated and consumed by the SupportTreeItems getter, which then
        /// adds the hardware report file once.
        /// </summary>
        private bool mHWReportAdded = false;
        private event EventHandler mHWReportGenerated;
        /// <summary>
        /// Reference time for file age checks, stored by both the open and the create entry points
        /// before files are collected.
        /// </summary>
        private DateTime mSupportTime;

        #endregion

        #region Additional internal SupportTreeItems event

        /// <summary>
        /// Forwards subscriptions to the private mHWReportGenerated event, which is raised once the
        /// hardware report file has been created after the tree was built.
        /// </summary>
        public event EventHandler SupportTreeItemsAdded
        {
            add { this.mHWReportGenerated += value; }
            remove { this.mHWReportGenerated -= value; }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Clearing HWReport through its setter detaches the ReportCreated handler, so the old
        /// report no longer calls back into this object.
        /// </summary>
        public void Dispose()
        {
            HWReport = null;
        }

        #endregion

        #region Additional information

        public int CountryCode
        {
            get 
            {
                return VectorIni.CountryCode;
            }
        }

        public string ProductInfo
        {
            get
            {
                return SupportInfoReport.ProductInfo;
            }
        }

        public string ProductDetails
        {
            get
            {
                return SupportInfoReport.Options;
            }
        }

        public string ProductShortName
        {
            get
            {
                return SupportInfoReport.ProductShortName;
            }
        }

        #endregion

        #region ISupportProvider Member

        /// <summary>
        /// Reading this property applies a pending hardware report: the flag is cleared first, then
        /// AddHWReport(null) searches the existing system information group and appends the report
        /// file to it.
        /// </summary>
        public IList<ReportTreeItem> SupportTreeItems
        {
            get 
            {
                if (mHWReportAdded)
                {
                    mHWReportAdded = false;
                    AddHWReport(null);
                }
                return mSupportTreeItems; 
            }
        }

        public IList<ReportTreeItem> InternalSupportTreeItems
        {
            get 
            {
                return mInternalSupportTreeItems; 
            }
        }

        /// <summary>
        /// Always returns false and leaves both ref arguments untouched.
        /// </summary>
        public bool GetSpecificSubsidiaries(ref IDictionary<string, string> subsidiaries,
            ref string defaultSubsidiary)
        {
            // No specific subsidiaries. Please refer to returned "false".
            return false;
        }

        /// <summary>
        /// For CallShowSupport, args[1] and args[2] are passed to the assertion dialog, or empty
        /// strings when args is too short; e.g. args of length 2 gives a file name and an empty
        /// line number. Any result other than OK stops the support form; every other reason returns
        /// true without a dialog.
        /// </summary>
        public bool PreShowSupportForm(string[] args, SupportReason reason, DateTime supportTime)
        {
            if (reason == SupportReason.CallShowSupport)
            {
                const int optFileIndex = 1;
                const int lineNoIndex = 2;

                string optFile = "";
                string lineNo = "";
                if (args.Length > optFileIndex)
                {
                    optFile = args[optFileIndex];
                }
                if (args.Length > lineNoIndex)
                {
                    lineNo = args[lineNoIndex];
                }

                AssertionDialog assertionDlg = new AssertionDialog(optFile, lineNo, CountryCode);
                DialogResult res = assertionDlg.ShowDialog();
                assertionDlg.Dispose();

                if (res != DialogResult.OK)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Loads an existing report from supportDir; if either part fails to open, returns false
        /// and keeps the previous state. Collecting with openReport true keeps age-based items
        /// checked.
        /// </summary>
        public bool OpenSupportReport(string supportDir, SupportReason reason, DateTime supportTime)
        {
            mSupportTime = supportTime;
            SupportInfo supportInfo = SupportInfo.Open(supportDir);
            HWConfigReport hwConfigReport = HWConfigReport.OpenReport(supportDir);
            if (supportInfo == null || hwConfigReport == null)
                return false;
            SupportInfoReport = supportInfo;
            HWReport = hwConfigReport;
           
            // Collect the required support files
            CollectSupportFiles(true);

            return true;
        }

        /// <summary>
        /// A user request always creates fresh support info, while other reasons first try to move
        /// an existing support info file into supportDir and create one only if that returns null.
        /// The hardware report is generated in both cases.
        /// </summary>
        public bool CreateSupportReport(string supportDir, SupportReason reason, DateTime supportTime)
        {
            mSupportTime = supportTime;
            if (reason == SupportReason.UserRequest)
            {
                SupportInfoReport = SupportInfo.Create(supportDir);
                HWReport = HWConfigReport.GenerateReport(supportDir);
            }
            else
            {
                SupportInfoReport = SupportInfo.MoveSupportInfoFile(supportDir);
                if (SupportInfoReport == null)
                {
                    SupportInfoReport = SupportInfo.Create(supportDir);
                }
                HWReport = HWConfigReport.GenerateReport(supportDir);
            }

            if (SupportInfoReport == null || HWReport == null)
                return false;

            // Collect the required support files
            CollectSupportFiles(false);

            return true;
        }

        #endregion

        #region CollectSupportFiles

        /// <summary>
        /// Resets the pending flag and both lists, so a hardware report signalled for an earlier
        /// report is not added to the new tree. Product files come first, so the system information
        /// group that AddHWReport later looks for is already in the list.
        /// </summary>
        private void CollectSupportFiles(bool openReport)
        {
            mHWReportAdded = false;
            mSupportTreeItems.Clear();
            mInternalSupportTreeItems.Clear();

            AddProductFiles(openReport);
            AddConfigFiles();
            AddDumpFiles(openReport);
            AddLoggingFiles();
            AddInternalFiles();
        }

        /// <summary>
        /// Sorts each configuration file into its category group; a file whose FileInfo cannot be
        /// built is skipped silently. Only non-empty category groups are attached under the root,
        /// which is always added even if it ends up with no children.
        /// </summary>
        private void AddConfigFiles()
        {
            Dictionary<ConfigCategory, SupportGroupItem> configCatItems = CreateConfigCategoryItems();
            foreach (string configFile in SupportInfoReport.ConfigurationFiles)
            {
                ConfigCategory configCat = GetConfigCategory(configFile);
                SupportGroupItem configCatItem = null;
                if (configCatItems.TryGetValue(configCat, out configCatItem))
                {
                    try
                    {
                        configCatItem.SupportChildItem.Add(new ReportFileItem(new FileInfo(configFile), true, true, true));
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            SupportGroupItem rootItem = new SupportGroupItem(StringResources.NodeConfigFiles, GetDefaultString(StringResources.NodeConfigFiles),
                isChecked: true, canCheck: true);
            foreach (SupportGroupItem childItem in configCatItems.Values)
            {
                if (childItem.SupportChildItem.Count > 0)
                    rootItem.SupportChildItem.Add(childItem);
            }
            mSupportTreeItems.Add(rootItem);
        }

        /// <summary>
        /// A new dictionary per call, so groups from an earlier collection are never reused. The
        /// Others group gets a localized name plus its default-language name, and the fixed
        /// extension labels serve as both.
        /// </summary>
        private Dictionary<ConfigCategory, SupportGroupItem> CreateConfigCategoryItems()
        {
            return new Dictionary<ConfigCategory, SupportGroupItem>()
            {
                {ConfigCategory.AscBlfMdf, new SupportGroupItem("ASC, BLF, MDF", "ASC, BLF, MDF", isChecked: true, canCheck: true)},
                {ConfigCategory.CanCinCs, new SupportGroupItem("CAN, CIN, CS", "CAN, CIN, CS", isChecked: true, canCheck: true)},
                {ConfigCategory.CfgIniDllTse, new SupportGroupItem("CFG, TSE, INI, DLL", "CFG, TSE, INI, DLL", isChecked: true, canCheck: true)},
                {ConfigCategory.DbcLdfArxml, new SupportGroupItem("DBC, VSYSVAR, LDF, ARXML, VCODM", "DBC, VSYSVAR, LDF, ARXML, VCODM", isChecked: true, canCheck: true)},
                {ConfigCategory.OdxPdxCddMdx, new SupportGroupItem("ODX, PDX, CDD, MDX", "ODX, PDX, CDD, MDX", isChecked: true, canCheck: true)},
                {ConfigCategory.Xml, new SupportGroupItem("XML", "XML", isChecked: true, canCheck: true)},
                {ConfigCategory.XvpCnpBmp, new SupportGroupItem("XVP, CNP, PNG, JPG, BMP", "XVP, CNP, PNG, JPG, BMP", isChecked: true, canCheck: true)},
                {ConfigCategory.Others, new SupportGroupItem(StringResources.NodeOthers, GetDefaultString(StringResources.NodeOthers), isChecked: true, canCheck: true)}
            };
        }

        /// <summary>
        /// Matching is case-insensitive via ToLower; e.g. "Bus.ARXML" yields ".arxml" and
        /// DbcLdfArxml. A name with no extension, an unknown extension or any exception leaves the
        /// result at Others.
        /// </summary>
        private ConfigCategory GetConfigCategory(string fileName)
        {
            ConfigCategory cat = ConfigCategory.Others;
            try
            {
                string ext = Path.GetExtension(fileName);
                switch (ext.ToLower())
                {
                    case ".cfg":
                    case ".ini":
                    case ".dll":
                    case ".tse":
                        cat = ConfigCategory.CfgIniDllTse;
                        break;
                    case ".dbc":
                    case ".ldf":
                    case ".arxml":
                    case ".vcodm":
                    case ".vsysvar":
                        cat = ConfigCategory.DbcLdfArxml;
                        break;
                    case ".xml":
                        cat = ConfigCategory.Xml;
                        break;
                    case ".odx":
                    case ".pdx":
                    case ".cdd":
                    case ".mdx":
                        cat = ConfigCategory.OdxPdxCddMdx;
                        break;
                    case ".can":
                    case ".cin":
                    case ".cs":
                        cat = ConfigCategory.CanCinCs;
                        break;
                    case ".xvp":
                    case ".cnp":
                    case ".bmp":
                    case ".png":
                    case ".jpg":
                        cat = ConfigCategory.XvpCnpBmp;
                        break;
                    case ".asc":
                    case ".blf":
                    case ".mdf":
                        cat = ConfigCategory.AscBlfMdf;
                        break;
                    default:
                        cat = ConfigCategory.Others;
                        break;
                }
            }
            catch (Exception)
            {
            }
            return cat;
        }

        /// <summary>
        /// Returns null instead of throwing for a null or empty name or when FileInfo construction
        /// fails, so callers only need a null check.
        /// </summary>
        private ReportFileItem CreateReportFileItem(string filename, bool isChecked = true, bool canCheck = true, bool considerPathInZip = true)
        {
            try
            {
                if (String.IsNullOrEmpty(filename))
                    return null;

                return new ReportFileItem(new FileInfo(filename), isChecked, canCheck, considerPathInZip);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Adds nothing when the item could not be created; errors from the add are swallowed as
        /// well.
        /// </summary>
        private void CreateAndAddReportFileItem(SupportGroupItem groupItem, string filename, bool isChecked = true, bool canCheck = true, bool considerPathInZip = true)
        {
            try
            {
                ReportFileItem rfItem = CreateReportFileItem(filename, isChecked, canCheck, considerPathInZip);
                if (rfItem != null)
                    groupItem.SupportChildItem.Add(rfItem);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The ini files and the window contents file are always checked. The more info file starts
        /// checked when opening a report, and otherwise only if it is less than cDiffDays old. All
        /// of these use considerPathInZip false. An exception stops further additions, but the
        /// group is still added to the tree.
        /// </summary>
        private void AddProductFiles(bool openReport)
        {
            SupportGroupItem prodRootItem = new SupportGroupItem(
                StringResources.NodeSystemInfo, GetDefaultString(StringResources.NodeSystemInfo),
                isChecked: true, canCheck: true);
            try
            {
                CreateAndAddReportFileItem(prodRootItem, mSupportInfo.CANiniFile,
                    isChecked: true, canCheck: true, considerPathInZip: false);
                CreateAndAddReportFileItem(prodRootItem, mSupportInfo.VCustomIniFile,
                    isChecked: true, canCheck: true, considerPathInZip: false);
                CreateAndAddReportFileItem(prodRootItem, mSupportInfo.VectorIniFile,
                    isChecked: true, canCheck: true, considerPathInZip: false);
                ReportFileItem moreInfoItem = CreateReportFileItem(mSupportInfo.MoreInfoFile,
                    isChecked: true, canCheck: true, considerPathInZip: false);
                if (moreInfoItem != null)
                {
                    moreInfoItem.Checked = openReport || !CheckFileTooOld(moreInfoItem.FileInfo);
                    prodRootItem.SupportChildItem.Add(moreInfoItem);
                }
                CreateAndAddReportFileItem(prodRootItem, mSupportInfo.WriteWindowContentsFile, 
                    isChecked: true, canCheck: true, considerPathInZip: false);
                AddHWReport(prodRootItem);
            }
            catch (Exception)
            {
            }

            mSupportTreeItems.Add(prodRootItem);
        }

        /// <summary>
        /// With a group passed in, appends the hardware report file to it. With null, as from the
        /// SupportTreeItems getter, it looks up the system information group by default-language
        /// name, so the match holds whatever the UI language. Does nothing if the report file does
        /// not exist yet or no such group is found.
        /// </summary>
        private void AddHWReport(SupportGroupItem prodRootItem)
        {
            try
            {
                if (!File.Exists(HWReport.ReportFilePath))
                    return;

                if (prodRootItem == null)
                {
                    foreach (ReportTreeItem item in this.mSupportTreeItems)
                    {
                        if (item is SupportGroupItem)
                        {
                            var supportGroupItem = item as SupportGroupItem;
                            if (supportGroupItem != null
                                && String.Compare(GetDefaultString(StringResources.NodeSystemInfo), supportGroupItem.NameInDefaultLanguage) == 0)
                            {
                                prodRootItem = supportGroupItem;
                                break;
                            }
                        }
                    }

                    if (prodRootItem == null)
                        return;
                }

                prodRootItem.SupportChildItem.Add(
                    new ReportFileItem(new FileInfo(HWReport.ReportFilePath), 
                    isChecked: true, canCheck: true, considerPathInZip: false));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Adds the group only when error files exist. Each dump item is unchecked when creating a
        /// report and the file is cDiffDays or more old, and ends up with ConsiderPathInZip false.
        /// A file that fails is skipped.
        /// </summary>
        private void AddDumpFiles(bool openReport)
        {
            if (mSupportInfo != null && mSupportInfo.ErrorFiles.Count > 0)
            {
                SupportGroupItem dumpRootItem = new SupportGroupItem(
                    StringResources.NodeDumpFiles, GetDefaultString(StringResources.NodeDumpFiles),
                    isChecked: true, canCheck: true);
                foreach (string dumpFile in mSupportInfo.ErrorFiles)
                {
                    try
                    {
                        ReportFileItem item = new ReportFileItem(new FileInfo(dumpFile), 
                            isChecked: true, canCheck: true, considerPathInZip: true);
                        item.Checked = openReport || !CheckFileTooOld(item.FileInfo);
                        item.ConsiderPathInZip = false;
                        dumpRootItem.SupportChildItem.Add(item);
                    }
                    catch (Exception)
                    {
                    }
                }
                mSupportTreeItems.Add(dumpRootItem);
            }
        }

        /// <summary>
        /// Logging files keep considerPathInZip true and are always checked; the group is omitted
        /// when there are none.
        /// </summary>
        private void AddLoggingFiles()
        {
            if (mSupportInfo != null && mSupportInfo.LoggingFiles.Count > 0)
            {
                SupportGroupItem loggingRootItem = new SupportGroupItem(
                    StringResources.NodeLoggingFiles, GetDefaultString(StringResources.NodeLoggingFiles),
                    isChecked: true, canCheck: true);
                foreach (string loggingFile in mSupportInfo.LoggingFiles)
                {
                    try
                    {
                        loggingRootItem.SupportChildItem.Add(new ReportFileItem(new FileInfo(loggingFile), 
                            isChecked: true, canCheck: true, considerPathInZip: true));
                    }
                    catch (Exception)
                    {
                    }
                }
                mSupportTreeItems.Add(loggingRootItem);
            }
        }

        /// <summary>
        /// Reverse lookup: finds the resource key whose value in the current UI culture equals the
        /// given text, then returns that key's invariant-culture string. If no entry matches, the
        /// default DictionaryEntry has a null Key and the input is returned unchanged. Group names
        /// are stored this way so AddHWReport can compare them regardless of UI language.
        /// </summary>
        private static string GetDefaultString(string value)
        {
            DictionaryEntry resourceEntry = StringResources.ResourceManager.GetResourceSet(Thread.CurrentThread.CurrentUICulture, true, true)
                .OfType<DictionaryEntry>()
                .FirstOrDefault(dictionaryEntry => dictionaryEntry.Value.ToString() == value);

            return resourceEntry.Key != null
                ? StringResources.ResourceManager.GetString(resourceEntry.Key.ToString(), CultureInfo.InvariantCulture)
                : value;
        }

        /// <summary>
        /// The support info file itself goes into the internal list with canCheck false, so the
        /// user cannot deselect it.
        /// </summary>
        private void AddInternalFiles()
        {
            if (mSupportInfo != null)
            {
                try
                {
                    mInternalSupportTreeItems.Add(new ReportFileItem(new FileInfo(mSupportInfo.FileName), isChecked: true, canCheck: false, considerPathInZip: false));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Uses whole days of the difference: written 3 days 2 hours before mSupportTime gives Days
        /// 3, which is too old; 2 days 23 hours gives 2, which is not. A missing file or any error
        /// also counts as too old.
        /// </summary>
        private bool CheckFileTooOld(FileInfo fileInfo)
        {
            // Shouldn't happen, but if no file, return true
            try
            {
                if (fileInfo.Exists)
                {
                    DateTime lastWriteTime = fileInfo.LastWriteTime;
                    return (mSupportTime.Subtract(lastWriteTime).Days >= cDiffDays);
                }
            }
            catch (Exception)
            {
            }
            return true;
        }

        #endregion

        #region Member accessors

        private SupportInfo SupportInfoReport
        {
            get
            {
                return mSupportInfo;
            }
            set
            {
                mSupportInfo = value;
            }
        }

        private HWConfigReport HWReport
        {
            get
            {
                return mHWReport;
            }
            // Unsubscribes from the previous report before replacing it, so a replaced or cleared
            // report cannot still set the pending flag.
            set
            {
                if (mHWReport != null)
                {
                    mHWReport.ReportCreated -= HWReport_ReportCreated;
                }
                mHWReport = value;
                if (mHWReport != null)
                {
                    mHWReport.ReportCreated += HWReport_ReportCreated;
                }
            }
        }

        #endregion

        #region Event processing

        /// <summary>
        /// Only sets the flag and notifies subscribers; the actual tree change happens when a
        /// subscriber reads SupportTreeItems. Exceptions thrown by subscribers are swallowed here.
        /// </summary>
        private void HWReport_ReportCreated(object sender, EventArgs e)
        {
            try
            {
                // Flag has to be evaluated when accessing SupportTreeItems
                mHWReportAdded = true;
                if (mHWReportGenerated != null)
                    mHWReportGenerated(this, new EventArgs());
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
