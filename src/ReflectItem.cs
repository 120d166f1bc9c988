using System;
using SYDATO.Import.Interface;
using System.Xml.Serialization;
using JsonConfig;

namespace SYDATO.Import.Common
{
    /// <summary>
    /// Describes where to load an implementation from: a .NET class or an export in a native
    /// library.
    /// </summary>
    public class ReflectItem
    {


        /// <summary>
        /// 关系(0位类反射,1为动态链接库)
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 类名或链接库名
        /// </summary>
        public string ClassName { get; set; }

        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 方法名称
        /// </summary>
        public string MethodName { get; set; }
       
    }
}
