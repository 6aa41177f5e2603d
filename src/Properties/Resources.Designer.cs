namespace Vector.CANalyzer.SupportProvider.Properties
{
  using System.Drawing;
  using System.Resources;

  /// <summary>
  /// Strongly typed access to the images in Resources.resx.
  /// </summary>
  internal class Resources
  {
    private static ResourceManager resourceMan;

    internal static ResourceManager ResourceManager
    {
      get
      {
        if (resourceMan == null)
        {
          resourceMan = new ResourceManager("Vector.CANalyzer.SupportProvider.Properties.Resources",
                                            typeof(Resources).Assembly);
        }
        return resourceMan;
      }
    }

    internal static Bitmap error => (Bitmap)ResourceManager.GetObject("error");
  }
}
