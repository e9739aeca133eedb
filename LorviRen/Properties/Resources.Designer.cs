namespace LorviRen.Properties
{
    /// <summary>
    /// Strongly typed access to the images in Resources.resx. The images are plain placeholders;
    /// each property reads a new copy from the embedded LorviRen.Properties.Resources.resources.
    /// </summary>
    internal class Resources
    {
        private static System.Resources.ResourceManager resourceMan;

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new System.Resources.ResourceManager("LorviRen.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static System.Drawing.Bitmap Border
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Border"); }
        }

        internal static System.Drawing.Bitmap BrightBorder
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("BrightBorder"); }
        }

        internal static System.Drawing.Bitmap dropdown
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("dropdown"); }
        }

        internal static System.Drawing.Bitmap exit
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("exit"); }
        }

        internal static System.Drawing.Bitmap logout
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("logout"); }
        }

        internal static System.Drawing.Bitmap maximize1
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("maximize1"); }
        }

        internal static System.Drawing.Bitmap minimize1
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("minimize1"); }
        }

        internal static System.Drawing.Bitmap normal
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("normal"); }
        }

        internal static System.Drawing.Bitmap pleaseWait
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("pleaseWait"); }
        }

        internal static System.Drawing.Bitmap resize
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("resize"); }
        }

        internal static System.Drawing.Bitmap settings
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("settings"); }
        }

        internal static System.Drawing.Bitmap swish
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("swish"); }
        }

        internal static System.Drawing.Bitmap swish1
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("swish1"); }
        }

        internal static System.Drawing.Bitmap taldeto_logo
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("taldeto_logo"); }
        }
    }
}
