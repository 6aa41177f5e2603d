namespace Vector.CANalyzer.SupportProvider.Resources
{
  using System.Resources;

  /// <summary>
  /// Strongly typed access to the tree node names in StringResources.resx.
  /// </summary>
  internal class StringResources
  {
    private static ResourceManager resourceMan;

    internal static ResourceManager ResourceManager
    {
      get
      {
        if (resourceMan == null)
        {
          resourceMan = new ResourceManager("Vector.CANalyzer.SupportProvider.Resources.StringResources",
                                            typeof(StringResources).Assembly);
        }
        return resourceMan;
      }
    }

    internal static string NodeSystemInfo => ResourceManager.GetString("NodeSystemInfo");
    internal static string NodeConfigFiles => ResourceManager.GetString("NodeConfigFiles");
    internal static string NodeDumpFiles => ResourceManager.GetString("NodeDumpFiles");
    internal static string NodeLoggingFiles => ResourceManager.GetString("NodeLoggingFiles");
    internal static string NodeOthers => ResourceManager.GetString("NodeOthers");
  }
}
