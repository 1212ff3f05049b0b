namespace FAFWUpdateTool.Properties
{
    /// <summary>
    /// Resources.resx の画像を取得するためのリソース クラスです。
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("FAFWUpdateTool.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static System.Drawing.Bitmap FlashAir_icon_128
        {
            get
            {
                object obj = ResourceManager.GetObject("FlashAir_icon_128");
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
