/*
 * Result record: a raw id string plus a dictionary of string properties.
 */
using System.Collections.Generic;

namespace SYDATO.Import.Common
{
    /// <summary>
    /// 返回结果数据
    /// </summary>
   public class ResultObject
    {
        public string __RawID__ { get; set; }

        public Dictionary<string,string> proList { get; set; }

    }
}
