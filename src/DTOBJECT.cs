/*
 * Plain data holders for the import layer: CAD application file types and drawing extensions,
 * extraction requests that bundle files with an ImportContextClass and string options, link class
 * IDs, mapping and rule settings, and option entries. Only InputDrawingObj has logic. It gives
 * value equality over its seven fields, so a pairing of a 3D part with a 2D drawing can be
 * compared and used as a hash key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SYDATO.Import.Log;
using SYDATO.Import.Interface;

namespace SYDATO.Import.Common
{
    /// <summary>
    /// CADAPP组件定义
    /// </summary>
    public class CADAppFileTypeObject
    {
        public string CADAppName { get; set; }

        public string FileType { get; set; }

        /// <summary>
        /// Extension text is kept as a plain string, and no format or leading dot is enforced here.
        /// </summary>
        public string FileExt { get; set; }
    }

    public class DrawConfigObject
    {
        public string CADAppName { get; set; }

        /// <summary>
        /// 存储3D格式Ext
        /// </summary>
        public string[] Extension3D { get; set; }

        /// <summary>
        /// 存储2D格式Ext
        /// </summary>
        public string[] ExtensionDrawing { get; set; }
    }
    /// <summary>
    /// 提取参数
    /// </summary>
    public class ExtractPatameter
    {

        /// <summary>
        /// Each entry names a file, an integer FileType and a template, and nothing here checks
        /// that the array is non-null.
        /// </summary>
        public ExtractFileInfo[] Files { get; set; }
        /// <summary>
        /// The shared run context travels with the request, so the files and the context's options
        /// and file lists arrive together.
        /// </summary>
        public ImportContextClass Context { get; set; }

        public Dictionary<string, string> ExtractOptions { get; set; }

    }

    public class ExtractFileInfo
    {

        public string FileName { get; set; }
        public int FileType { get; set; }
        public string TemplateName { get; set; }


    }

    /// <summary>
    /// Pairs a 3D part (int object ID, uint class ID) with its 2D drawing (int object ID, uint
    /// class ID) and the names of both.
    /// </summary>
    public class InputDrawingObj
    { 
        /// <summary>
        /// 3D物料ID
        /// </summary>
        public int partObjid { get; set; }
        /// <summary>
        /// 3D物料ClassID
        /// </summary>
        public uint partClassid { get; set; }
        /// <summary>
        /// 2D图纸Objid
        /// </summary>
        public int documentObjid { get; set; }
        /// <summary>
        /// 2D图纸ClassID
        /// </summary>
        public uint documentClassid { get; set; }
        /// <summary>
        /// 3D图纸名称
        /// </summary>
        public string doc3dName { get; set; }
        /// <summary>
        /// 2D图纸名称
        /// </summary>
        public string doc2dName { get; set; }
        /// <summary>
        /// 2D图纸名称全路径
        /// </summary>
        public string doc2dFullName { get; set; }
        /// <summary>
        /// 重写相等比较方法
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // A null argument is never equal to an instance, and the check also keeps Equals from
            // throwing.
            if (obj == null)
            {
                return false;
            }
            // Uses an is test, so an object of a derived type with the same field values also
            // counts as equal.
            if (obj is InputDrawingObj)
            {
                // String fields compare with ==, which is ordinal and case-sensitive, so "A.dwg"
                // and "a.dwg" differ, while two null names count as equal.
                InputDrawingObj obj2 = obj as InputDrawingObj;
                //根据关键属性进行比较
                return (obj2.doc2dName == this.doc2dName
                    && obj2.doc2dFullName == this.doc2dFullName
                    && obj2.doc3dName == this.doc3dName
                    && obj2.documentClassid == this.documentClassid
                    && obj2.documentObjid == this.documentObjid
                    && obj2.partClassid == this.partClassid
                    && obj2.partObjid == this.partObjid);
            }
            else
            {
                // Any other type, such as a plain string holding one of the names, is not equal.
                return false;
            }
        }
        /// <summary>
        /// 重写哈希算法
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // A null name hashes like an empty one. Keep it in step with Equals, so equal objects
            // hash the same.
            return (doc2dName ?? string.Empty).GetHashCode() ^ (doc2dFullName ?? string.Empty).GetHashCode() ^ (doc3dName ?? string.Empty).GetHashCode()
            ^ documentClassid.GetHashCode() ^ documentObjid.GetHashCode() ^ partClassid.GetHashCode() ^ partObjid.GetHashCode();
        }
    }

    /// <summary>
    /// The three class IDs are kept as strings, unlike the uint class IDs in InputDrawingObj.
    /// </summary>
    public class LinkClassIDObject
    {
        public string RoleAClassID { get; set; }
        public string RoleBClassID { get; set; }
        public string LinkClassID { get; set; }
    }

    public class MapItem
    {
        public string MetaName { get; set; }

        public string Strategy { get; set; }

        /// <summary>
        /// Several names can be listed, and nothing here checks their order or that they exist.
        /// </summary>
        public string[] Dependence { get; set; }

        public string Map { get; set; }

        public Common.customized customized { get; set; }

        public string DefaultValue { get; set; }
    }

    /// <summary>
    /// Each rule set maps an outer key to an inner name-to-value map, and both levels may stay null
    /// until assigned.
    /// </summary>
    public class OpRuleItem
    {
        /// <summary>
        /// 实体类型的类型匹配规则
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> Entity { get; set; }

        /// <summary>
        /// 连接类型的类型匹配规则
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> Link { get; set; }
    }

    public class OpRuleCfg
    {
        public string[] PropertyName { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// An int here, while the matched rule type value in ExtractOptions is a string that starts
        /// at "1".
        /// </summary>
        public int MatchedOpRule { get; set; }

        public string Description { get; set; }
    }

    /// <summary>
    /// 选项配置
    /// </summary>
    public class OptionObject
    {
        /// <summary>
        /// 选项名称
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 默认值
        /// </summary>
        public string Value { get; set; }

        public string MutualType { get; set; }
        /// <summary>
        /// 是否选中标志位
        /// </summary>
        public string Itemchecked { get; set; }
    }
}
