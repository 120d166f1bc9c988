/*
 * Holds two merge settings for same-name objects as plain strings, each starting at "default".
 */
namespace SYDATO.Import.Common
{
    public class SynthesizeOptions
    {
       
        /// <summary>
        /// 合并对象（配置文件中同名对象交互信息(合并方式)）
        /// </summary>
        public string MergeNodesType
        {
            get { return this.mergenodestype; }
            set { this.mergenodestype = value; }
        }       
        /// <summary>
        /// 同名对象合成集合（空多选项的时候）
        /// </summary>
        public string MergeToNodesType
        {
            get { return this.mergetonodestype; }
            set { this.mergetonodestype = value; }
        }

        /// <summary>
        /// There is no validation, so any string, including null, can replace the "default"
        /// starting value.
        /// </summary>
        private string mergenodestype = "default";
        private string mergetonodestype = "default";
    }
}
