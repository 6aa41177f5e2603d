// Stands in for the host program's API: the interfaces through which the host calls a support
// provider plug-in, with only the members the plug-in implements.
using System;
using System.Collections.Generic;

namespace Vector.SupportAssistant
{
  public enum SupportReason
  {
    UserRequest,
    CallShowSupport
  }

  public interface ISupportProvider
  {
    IList<ReportTreeItem> SupportTreeItems { get; }
    IList<ReportTreeItem> InternalSupportTreeItems { get; }
    bool GetSpecificSubsidiaries(ref IDictionary<string, string> subsidiaries, ref string defaultSubsidiary);
    bool PreShowSupportForm(string[] args, SupportReason reason, DateTime supportTime);
    bool OpenSupportReport(string supportDir, SupportReason reason, DateTime supportTime);
    bool CreateSupportReport(string supportDir, SupportReason reason, DateTime supportTime);
  }

  public interface ISupportProvider2
  {
    int CountryCode { get; }
    string ProductInfo { get; }
    string ProductDetails { get; }
    string ProductShortName { get; }
    event EventHandler SupportTreeItemsAdded;
  }
}
