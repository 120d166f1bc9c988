/*
 * Declares plain data holders with no behaviour: a customized entry of type, names, path and
 * method name; an entity-key setting pairing plain key names with a conditional match; and that
 * match's metadata name and its map from strings to string arrays.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SYDATO.Import.Common
{
    public class customized
    {
        public int Type { get; set; }

        public string Name { get; set; }

        public string ClassName { get; set; }

        public string FilePath { get; set; }

        public string MethodName { get; set; }
    }
    /// <summary>
    /// EntityID
    /// </summary>
    public class EntityKey
    {
        public string[] NormalMatch { get; set; }//普通匹配
        public ConditionMatch ConditionMatch { get; set; }//条件匹配
    }
    public class ConditionMatch
    {
        public string MetaName { get; set; }//对象形态元数据类型名称
        public Dictionary<string, string[]> Condition { get; set; }//匹配条件
    }
}
