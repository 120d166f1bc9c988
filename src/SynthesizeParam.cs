using SYDATO.Import.Interface;
using System.Xml.Serialization;
using JsonConfig;

namespace SYDATO.Import.Common
{
    /// <summary>
    /// Entity and link data passed to the synthesizer that combines them.
    /// </summary>
    public class SynthesizeParam
    {
        /// <summary>
        /// 实体列表
        /// </summary>
        public string[] Entity { get; set; }

        /// <summary>
        /// 连接关系
        /// </summary>
        public string[] Link { get; set; }

        /// <summary>
        /// 合成器
        /// </summary>
        public ICxSynthesize Synthesizer { get; set; }
    }
}
