// Stands in for the host program's API: the items of the support report tree that a plug-in
// fills and the host shows and packs.
using System.Collections.Generic;
using System.IO;

namespace Vector.SupportAssistant
{
  public abstract class ReportTreeItem
  {
    protected ReportTreeItem(bool isChecked)
    {
      Checked = isChecked;
    }

    public bool Checked { get; set; }
  }

  public class SupportGroupItem : ReportTreeItem
  {
    public SupportGroupItem(string name, string nameInDefaultLanguage, bool isChecked, bool canCheck)
      : base(isChecked)
    {
      Name = name;
      NameInDefaultLanguage = nameInDefaultLanguage;
    }

    public string Name { get; }
    public string NameInDefaultLanguage { get; }
    public IList<ReportTreeItem> SupportChildItem { get; } = new List<ReportTreeItem>();
  }

  public class ReportFileItem : ReportTreeItem
  {
    public ReportFileItem(FileInfo fileInfo, bool isChecked, bool canCheck, bool considerPathInZip)
      : base(isChecked)
    {
      FileInfo = fileInfo;
      ConsiderPathInZip = considerPathInZip;
    }

    public FileInfo FileInfo { get; }
    public bool ConsiderPathInZip { get; set; }
  }
}
