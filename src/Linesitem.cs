/*
 * Holds one link record: identifier strings plus untyped object slots, with settable properties
 * only and no behaviour.
 */
namespace SYDATO.Import.Common
{
    /// <summary>
    /// 存储连接关系
    /// </summary>
    public class Linesitem
    {
        public string GUID { get; set; }

        public string key { get; set; }

        public string ID { get; set; }

        public object LinkProperties { get; set; }

        public object obj { get; set; }

        public object n2n { get; set; }
    }
}
