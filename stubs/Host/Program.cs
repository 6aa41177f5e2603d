// Stands in for the host program: loads the support provider plug-in beside it, has it build the
// tree of a support report and prints what the host would show.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Vector.SupportAssistant;

static class Program
{
  private const string cPlugIn = "Vector.CANalyzer.SupportProvider.dll";

  [STAThread]
  static int Main(string[] args)
  {
    SupportReason reason;
    if (args.Length < 2 || args[0] != "create" && args[0] != "open"
        || !Enum.TryParse(args.Length > 2 ? args[2] : "UserRequest", out reason))
    {
      Console.Error.WriteLine("usage: Host create|open <report folder> [UserRequest|CallShowSupport [<file> <line>]]");
      return 2;
    }

    Assembly plugIn = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, cPlugIn));
    Type providerType = plugIn.GetExportedTypes().First(t => typeof(ISupportProvider).IsAssignableFrom(t));
    ISupportProvider provider = (ISupportProvider)Activator.CreateInstance(providerType);
    ISupportProvider2 provider2 = (ISupportProvider2)provider;
    ManualResetEvent itemsAdded = new ManualResetEvent(false);
    provider2.SupportTreeItemsAdded += (sender, e) => itemsAdded.Set();

    // As the host gets them: the reason first, then the file and the line of an assertion.
    if (!provider.PreShowSupportForm(args.Skip(2).ToArray(), reason, DateTime.Now))
    {
      Console.WriteLine("The support form is not shown.");
      return 1;
    }

    string supportDir = Path.GetFullPath(args[1]);
    bool create = args[0] == "create";
    if (create)
    {
      Directory.CreateDirectory(supportDir);
    }
    bool done = create
      ? provider.CreateSupportReport(supportDir, reason, DateTime.Now)
      : provider.OpenSupportReport(supportDir, reason, DateTime.Now);
    if (!done)
    {
      Console.WriteLine("No support report in " + supportDir);
      return 1;
    }

    Console.WriteLine("ProductInfo: " + provider2.ProductInfo);
    Console.WriteLine("ProductShortName: " + provider2.ProductShortName);
    Console.WriteLine("ProductDetails: " + provider2.ProductDetails);
    Console.WriteLine("CountryCode: " + provider2.CountryCode);
    PrintTree(provider);
    if (create && itemsAdded.WaitOne(TimeSpan.FromSeconds(20)))
    {
      Console.WriteLine("Support tree items added:");
      PrintTree(provider);
    }
    ((IDisposable)provider).Dispose();
    return 0;
  }

  private static void PrintTree(ISupportProvider provider)
  {
    foreach (ReportTreeItem item in provider.SupportTreeItems)
    {
      PrintItem(item, "");
    }
    Console.WriteLine("Internal items:");
    foreach (ReportTreeItem item in provider.InternalSupportTreeItems)
    {
      PrintItem(item, "  ");
    }
  }

  private static void PrintItem(ReportTreeItem item, string indent)
  {
    SupportGroupItem group = item as SupportGroupItem;
    if (group == null)
    {
      ReportFileItem file = (ReportFileItem)item;
      Console.WriteLine(indent + (file.Checked ? "[x] " : "[ ] ") + file.FileInfo.FullName);
      return;
    }
    Console.WriteLine(indent + group.Name);
    foreach (ReportTreeItem child in group.SupportChildItem)
    {
      PrintItem(child, indent + "  ");
    }
  }
}
