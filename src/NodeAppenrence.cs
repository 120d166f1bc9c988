using System;
using System.Collections.Generic;
using System.Drawing;

namespace SYDATO.Import.Common
{
    /// <summary>
    /// Display style ready for drawing, with colors and images already resolved from the text
    /// configuration.
    /// </summary>
    public class NodeAppenrence
    {
        /// <summary>
        /// 字体颜色
        /// </summary>
        public Color FontColor { get; set; }

        /// <summary>
        /// 背景色
        /// </summary> 
        public Color BgColor { get; set; }

        /// <summary>
        /// 图标
        /// </summary>
        public List<Image> NodeIcon { get; set; } = new List<Image>();

        /// <summary>
        /// 描述
        /// </summary>
        public String Illustration { get; set; }
    }
}
