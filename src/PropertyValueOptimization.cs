/*
 * Settings for cleaning one property's value: the property name, a trim setting, character
 * replacements and a customized entry.
 */
using System.Collections.Generic;

namespace SYDATO.Import.Common
{
   public class PropertyValueOptimization
    {
        //属性名
        public string MetaName { get; set; }

        //去除前后空格
        public string Trim { get; set; }

        //字符替换
        public Dictionary<string,string> Replace { get; set; }

        //自定义
        public customized customized { get; set; }
    }
}
