namespace ZALRIZA.Windows.SellTicket.Properties
{
    /// <summary>
    /// 强类型资源类，用于查找本地化的字符串等。
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("ZALRIZA.Windows.SellTicket.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// 报班单模板
        /// </summary>
        internal static global::System.Drawing.Bitmap demo
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("demo"); }
        }

        /// <summary>
        /// 小程序码
        /// </summary>
        internal static global::System.Drawing.Bitmap xiaochengxuma
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("xiaochengxuma"); }
        }
    }
}
