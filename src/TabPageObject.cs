using System.Collections.Generic;

namespace SYDATO.Import.Common
{
    /// <summary>
    /// 表格页数据对象
    /// </summary>
    public class TabPageObject
    {
        /// <summary>
        /// 游标名称
        /// </summary>
        public string PageName { get; set; }

        /// <summary>
        /// 依赖的结构方案的类名
        /// </summary>
        public string RefClassName { get; set; }

        /// <summary>
        /// 依赖的结构方案的DLL路径
        /// </summary>
        public string RefDllFilepath { get; set; }
        /// <summary>
        /// 窗体名称
        /// </summary>
        public string WindowsName { get; set; }

        /// <summary>
        /// 是否启用文件过滤
        /// </summary>
        public bool IfFileFilter { get; set; }

        /// <summary>
        /// 添加文件是否可用
        /// </summary>
        public bool btnAddFildsEnable { get; set; }

        /// <summary>
        /// 添加文件夹是否可用
        /// </summary>
        public bool btnAddFildsInfolderEnable { get; set; }

        /// <summary>
        /// 取回按钮是否可用
        /// </summary>
        public bool btnRetieveEnable { get; set; }

        /// <summary>
        /// 重置是否可用
        /// </summary>
        public bool btnResetEnable { get; set; }

        /// <summary>
        /// 校验是否可用
        /// </summary>
        public bool btnValidateEnable { get; set; }

        /// <summary>
        /// 导入是否可用
        /// </summary>
        public bool btnInputEnable { get; set; }

        /// <summary>
        /// 取消是否可用
        /// </summary>
        public bool btnCancelEnable { get; set; }
        /// <summary>
        /// 分组字段类型
        /// 路径
        /// string p1
        /// obj
        /// </summary>
        public Dictionary<string, Dictionary<string, List<uint>>> Trees = new Dictionary<string, Dictionary<string, List<uint>>>();
    }
}
