namespace MixConfigurator.Properties
{
    using System.Drawing;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to Resources.resx (the notifier skin, its close button and the
    /// "Switch To Offline" image).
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
                    resourceMan = new ResourceManager("MixConfigurator.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static Bitmap skin3 => (Bitmap)ResourceManager.GetObject("skin3", Culture);

        internal static Bitmap close => (Bitmap)ResourceManager.GetObject("close", Culture);

        internal static Bitmap pause => (Bitmap)ResourceManager.GetObject("pause", Culture);
    }
}
