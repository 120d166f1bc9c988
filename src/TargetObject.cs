using SYDATO.Import.Interface;
using System.Xml.Serialization;
using JsonConfig;

namespace SYDATO.Import.Common
{
    /// <summary>
    /// 传输对象
    /// </summary>
    public class TargetObject
    {
        /// <summary>
        /// 原有ID
        /// </summary>
        public string RawID { get; set; }

        /// <summary>
        /// 目标ID
        /// </summary>
        public uint ClassID { get; set; }

        /// <summary>
        /// 目标ID
        /// </summary>
        public int ObjectID { get; set; }
    }
}
