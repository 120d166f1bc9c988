/*
 * Input bundle for a synthesis step: the import context, a result XML string built to the
 * result-XML format, and the selected data as objects.
 */
using SYDATO.Import.Interface;
using System.Xml.Serialization;
using JsonConfig;

namespace SYDATO.Import.Common
{
    public class SynthesizeParameter
    {
        /// <summary>
        /// 上下文
        /// </summary>
        public ImportContextClass Context { get; set; }

        /// <summary>
        /// 返回值XML（根据返回值XML规范生成）
        /// </summary>
        public string XmlResult { get; set; }


        /// <summary>
        /// 已选数据
        /// </summary>
        public object[] OptionsChecked { get; set; }
    }
}
