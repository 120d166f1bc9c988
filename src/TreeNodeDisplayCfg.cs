namespace SYDATO.Import.Common
{
   /// <summary>
   /// Maps values of the listed properties to a display style for tree nodes.
   /// </summary>
   public class TreeNodeDisplayCfg
    {
        /// <summary>
        /// 属性集合
        /// </summary>
        public string[] propertyname { get; set; }

        /// <summary>
        /// Each entry applies when a node's property values match its propvalue list.
        /// </summary>
        public NodeAppenrenceCfg[] appearances { get; set; }
    }

    /// <summary>
    /// Raw configuration form; colors and icon are still text here, and NodeAppenrence holds the
    /// converted values.
    /// </summary>
    public class NodeAppenrenceCfg
    {
        /// <summary>
        /// 属性值
        /// </summary>
        public string[] propvalue { get; set; }

        /// <summary>
        /// 字体颜色
        /// </summary>
        public string fontcolor { get; set; }

        /// <summary>
        /// 背景色
        /// </summary>
        public string bgcolor { get; set; }

        /// <summary>
        /// 图标
        /// </summary>
        public string nodeicon { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string illustration { get; set; }
    }
}
