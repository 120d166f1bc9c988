/*
 * Describes an assembly entry by class name, file path and an integer Type, whose comment gives 0
 * for class reflection and 1 for a dynamic-link library.
 */
using System;
using SYDATO.Import.Interface;
using System.Xml.Serialization;
using JsonConfig;

namespace SYDATO.Import.Common
{
    public class SynthesizeItem
    {

        /// <summary>
        /// 程序集类名
        /// </summary>
        public string ClassName { get; set; }

        /// <summary>
        /// 程序集路径
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        ///程序集类型（0类反射；1动态链接库）
        /// </summary>
        public int Type { get; set; }
       
    }
}
