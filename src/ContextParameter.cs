using SYDATO.Import.Interface;
using System.Xml.Serialization;
using JsonConfig;

namespace SYDATO.Import.Common
{
    /// <summary>
    /// Settings for one import or export run: target, chosen data range and the files or folders to
    /// process.
    /// </summary>
    public class ContextParameter
    {
        /// <summary>
        /// 应用名称
        /// </summary>
        public string AppName { get; set; }

        /// <summary>
        /// 实现类方法名
        /// </summary>
        public string MethodName { get; set; }

        /// <summary>
        /// 传输目的地
        /// </summary>
        public TargetObject Target { get; set; }

        /// <summary>
        /// 选择的数据范围
        /// </summary>
        public string[] Options { get; set; }

        /// <summary>
        /// When true, the run works from the structural files only.
        /// </summary>
        public bool IfOnlyStructFile { get; set; }

        /// <summary>
        /// 导入或导出
        /// </summary>
        public bool IsCheckin { get; set; }

        /// <summary>
        /// 文件夹
        /// </summary>
        public string[] Folders { get; set; }

        /// <summary>
        /// 文件数组
        /// </summary>
        public string[] FileNames { get; set; }

        /// <summary>
        /// 依赖文件
        /// </summary>
        public string[] StructuralFiles { get; set; }
    }
}
