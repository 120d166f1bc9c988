using System;

namespace SYDATO.Import.Common
{
    /// <summary>
    /// 抽取类型配置
    /// </summary>
    public class ExtractItem
    {
        /// <summary>
        /// 文件类型
        /// </summary>
        public int FileType { get; set; }
        /// <summary>
        /// 抽取后结果文件扩展名
        /// </summary>
        public string[] Extensions { get; set; }//文件类型对应抽取后结果文件扩展名
        /// <summary>
        /// 是否启用
        /// </summary>
        public string Enable { get; set; }//启用配置项目
        /// <summary>
        /// 抽取类名
        /// </summary>
        public string ClassName { get; set; }//抽取类型分析类名
        /// <summary>
        /// 组件物理路径
        /// </summary>
        public string FilePath { get; set; }// 组件物理路径
        /// <summary>
        /// 抽取类型
        /// </summary>
        public int Type { get; set; }
    }
}
