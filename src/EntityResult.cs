/*
 * Holds one imported entity: identifiers, key settings, a flat string property map and lazily
 * created lists of nodes, links and children, plus a keyed map behind parentList. The dictionary
 * constructor moves the reserved entries __RawID__, __Keys__, ClassID, ObjectID,
 * __PropertyPrifix__ and __IsGlobal__ out of the caller's map into fields. It then builds Key from
 * the keyword properties and keeps what is left as PropertiesDic. ToDictionary goes the other way:
 * it writes the identifiers back under those names, then appends the properties the shared
 * entity-result helper returns for the ClassID.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYDATO.Import.Common
{
    /// <summary>
    /// 实体结果集
    /// </summary>
    public class EntityResult : IEntityResult
    {
        /// <summary>
        /// 结点对象
        /// </summary>
        private List<INodeResult> _NodeResults;

        /// <summary>
        /// 链接对象
        /// </summary>
        private List<ILinkResult> _LinkObjects;

        /// <summary>
        /// 子节点对象
        /// </summary>
        private List<IEntityResult> _Children;

        /// <summary>
        /// Keyed entity map behind parentList; like the three lists it stays null until first read
        /// through its property.
        /// </summary>
        private Dictionary<string, IEntityResult> _parentList;

        /// <summary>
        /// 获取和设置对象类型名称
        /// </summary>
        public string ClassName { get; set; }

        /// <summary>
        /// 是否差异对象
        /// </summary>
        public bool isDiff { get; set; }

        /// <summary>
        /// 获取和设置对象ID
        /// </summary>
        public int ObjectID { get; set; }

        /// <summary>
        /// 获取和设置类型ID
        /// </summary>
        public uint ClassID { get; set; }

        /// <summary>
        /// 获取和设置实体ID
        /// </summary>
        public string RawID { get; set; }

        /// <summary>
        /// 获取设置属性前缀
        /// </summary>
        public string PropertyPrifix { get; set; }

        /// <summary>
        /// 获取设置关键字
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 获取设置关键字2,对象名称+版本
        /// </summary>
        public string Key2 { get; set; }

        /// <summary>
        /// 对象键
        /// </summary>
        public string[] KeyWord { get; set; }

        /// <summary>
        /// 对象是否是全局性对象,值用于用于Plmxml
        /// </summary>
        public string IsGlobal { get; set; }

        /// <summary>
        /// 属性
        /// </summary>
        public Dictionary<string, string> PropertiesDic { get; set; }

        /// <summary>
        /// 装配数量
        /// </summary>
        public string AssemblyQuantity { get; set; }

        /// <summary>
        /// 引用标记值：用于三维类型文件
        /// 0：正常
        /// 1：为关联零件
        /// 2：该零件的子节点
        /// </summary>
        public string reference { get; set; }

        /// <summary>
        /// reference为2的零件的父节点id
        /// </summary>
        public string referenceRawID { get; set; }

        /// <summary>
        /// 是否包含子节点
        /// </summary>
        public bool isHaveChildren { get; set; }

        /// <summary>
        /// 是否包含父节点
        /// </summary>
        public bool isHaveParent { get; set; }

        /// <summary>
        /// 节点对象集合
        /// </summary>
        public List<INodeResult> NodeResults
        {
            // Creates the list on first read, so callers never see null; assigning null just makes
            // the next read create a fresh empty list. The same pattern holds for LinkObjects,
            // Children and parentList.
            get
            {
                if (_NodeResults == null)
                {
                    _NodeResults = new List<INodeResult>();
                }
                return _NodeResults;
            }
            set
            {
                _NodeResults = value;
            }
        }

        /// <summary>
        /// 链接对象集合
        /// </summary>
        public List<ILinkResult> LinkObjects
        {
            get
            {
                if (_LinkObjects == null)
                {
                    _LinkObjects = new List<ILinkResult>();
                }
                return _LinkObjects;
            }
            set
            {
                _LinkObjects = value;
            }
        }

        /// <summary>
        /// 子节点对象集合
        /// </summary>
        public List<IEntityResult> Children
        {
            get
            {
                if (_Children == null)
                {
                    _Children = new List<IEntityResult>();
                }

                return _Children;
            }
            set
            {
                _Children = value;
            }
        }

        public Dictionary<string, IEntityResult> parentList
        {
            get
            {
                if (_parentList == null)
                {
                    _parentList = new Dictionary<string, IEntityResult>();
                }

                return _parentList;
            }
            set
            {
                _parentList = value;
            }
        }


        /// <summary>
        /// 将实体结果集转换为字典集合
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, object> ToDictionary()
        {
            // Keys are compared ignoring case, so a property such as "classid" collides with the
            // fixed "ClassID" entry added below.
            Dictionary<string, object> entityResDictionary = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            entityResDictionary.Add("__RawID__", RawID);
            entityResDictionary.Add("ClassID", ClassID);
            entityResDictionary.Add("ObjectID", ObjectID);
            //对象关键字
            if (KeyWord != null && KeyWord.Count() > 0)
            {
                // The keyword array itself is stored, not a joined string; a null or empty KeyWord
                // leaves __Keys__ out.
                entityResDictionary.Add("__Keys__", KeyWord);
            }

            //实体属性
            Dictionary<string, object> properties = ImportInterface.Instance.get_EntityResultHelper("").GetProperties(ClassID,PropertiesDic);

            // Fixed entries win: a helper property whose name matches an existing key in any
            // letter case is dropped rather than overwriting it.
            foreach (KeyValuePair<string, object> pro in properties)
            {
                if (!entityResDictionary.ContainsKey(pro.Key))
                {
                    entityResDictionary.Add(pro.Key, pro.Value);
                }
            }

            return entityResDictionary;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public EntityResult()
        {
            // Marks the entity as ordinary (reference "0") with no children or parent until a
            // caller says otherwise.
            reference = "0";
            isHaveChildren = false;
            isHaveParent = false;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="proList"></param>
        public EntityResult(Dictionary<string, string> proList) : this()
        {
            this.reference = "0";

            //raw id	
            if (proList.ContainsKey("__RawID__"))
            {
                // Each reserved entry is removed after it is read, and proList itself later
                // becomes PropertiesDic, so the caller's dictionary loses these entries and is the
                // same object this entity keeps.
                this.RawID = proList["__RawID__"].ToString();
                proList.Remove("__RawID__");
            }

            //key
            if (proList.ContainsKey("__Keys__"))
            {
                // An empty value gives an empty keyword array; otherwise it is split on commas
                // without trimming, e.g. "Name,Rev" gives ["Name", "Rev"] while "Name, Rev" keeps
                // the leading space in " Rev".
                if (string.IsNullOrEmpty(proList["__Keys__"]))
                {
                    this.KeyWord = new string[] { };
                }
                else
                {
                    this.KeyWord = proList["__Keys__"].Split(',');
                }
                proList.Remove("__Keys__");
            }

            //ClassID
            if (proList.ContainsKey("ClassID"))
            {
                // Unlike ObjectID this conversion is not guarded, so a ClassID that is not a valid
                // unsigned number throws out of the constructor.
                this.ClassID = Convert.ToUInt32(proList["ClassID"].ToString());
                proList.Remove("ClassID");
            }
            //ObjectID
            if (proList.ContainsKey("ObjectID"))
            {
                try
                {
                    // A value that cannot be converted, such as "abc" or one beyond the Int32
                    // range, is recorded as -1 instead of failing.
                    this.ObjectID = Convert.ToInt32(proList["ObjectID"].ToString());
                }
                catch (Exception)
                {
                    this.ObjectID = -1;
                }
                proList.Remove("ObjectID");
            }
            //PropertyPrifix
            if (proList.ContainsKey("__PropertyPrifix__"))
            {
                this.PropertyPrifix = proList["__PropertyPrifix__"].ToString();
                proList.Remove("__PropertyPrifix__");
            }
            //IsGlobal
            if (proList.ContainsKey("__IsGlobal__"))
            {
                this.IsGlobal = proList["__IsGlobal__"].ToString();
                proList.Remove("__IsGlobal__");
            }
            //查找Key
            if (this.KeyWord != null)
            {
                // Key is the values of the keyword properties joined in keyword order with no
                // separator, skipping names not present; with Name "A1" and Rev "B" it becomes
                // "A1B". If none are found Key stays unset. The search runs after the reserved
                // entries were removed, so a keyword naming one of them, such as ClassID, is never
                // found.
                for (int i = 0; i < this.KeyWord.Length; i++)
                {
                    if (proList.ContainsKey(this.KeyWord[i]))
                    {
                        this.Key += proList[this.KeyWord[i]].ToString();
                    }
                }
            }
            //属性
            this.PropertiesDic = proList;
        }
    }
}
