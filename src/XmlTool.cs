/*
 * Merges and compares document data for the import. XmlTool downloads a document through the
 * import interface and writes XML text to a file. It also replaces Node elements in one structure
 * file with a new Node for the same file when their *ConfigName and configured key properties
 * agree; the key names are read once from a JSON config and cached. PropertyHelper merges two
 * property dictionaries, summing values whose map item has Strategy 1 and filling missing or empty
 * values from the other side, and lists properties whose non-empty values differ.
 */
using SYDATO.Import.Interface;
using JsonConfig;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace SYDATO.Import.Common
{
    /// <summary>
    /// 解析xml文档
    /// </summary>
    public class XmlTool
    {
        /// <summary>
        /// Cache for the key-property map, loaded on first use of combineNodeKey and then kept for
        /// the life of the process. Only its values are used, as the P names to compare.
        /// </summary>
        private static Dictionary<string, string> combinenodekey;
        private static Dictionary<string, string> combineNodeKey
        {
            get
            {
                if (combinenodekey == null)
                {
                    combinenodekey = JsonHelper.ReadFromFile<Dictionary<string,string>>(JsonConfig.jsonbase.GetEapCommAppCfgDIR(@"Extract/Config", @"XNodeCombineKey.json", CommonString.AppName), new string[] { "XNodeCombineKey" });
                }
                return combinenodekey;
            }
        }
        /// <summary>
        /// 根据类标识调用接口下载文件
        /// </summary>
        /// <param name="classid"></param>
        /// <param name="objid"></param>
        /// <returns></returns>
        public static void GetExtractXml(UInt32 classid, int objid)
        {
            //调用接口下载ekt文件，实现文档获取
            string downDir = CommonString.TempImportDir;
            // Downloads the document with this object and class id into the temporary import
            // directory; no result is returned.
            ImportInterface.Instance.get_EAPDocmentHelper("").DownDocfile(objid, classid, downDir);
        }

        public static void WriteExtractXml(string xmlname, string xmlresult)
        {
            //写入xml--
            if (string.IsNullOrWhiteSpace(xmlname) || string.IsNullOrWhiteSpace(xmlresult))
            {
                // A blank name or blank content writes nothing and leaves any existing file as it
                // is.
                return;
            }
            // Write errors, such as a missing directory, are swallowed, so the caller gets no
            // signal of failure.
            try
            {
                // FileMode.Create replaces the content of an existing file.
                using (System.IO.FileStream fs = new System.IO.FileStream(xmlname, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    // GetBytes does not emit the byte-order mark, so the file holds the UTF-8 text
                    // alone.
                    byte[] buff = new System.Text.UTF8Encoding(true).GetBytes(xmlresult);

                    fs.Write(buff, 0, buff.Length);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Loads from a file path or URI, not from XML text. DTDs are parsed, but with no resolver
        /// external ones are not fetched. Insignificant whitespace is dropped, so ToString output
        /// is re-indented.
        /// </summary>
        private static XDocument LoadXDocument(string uri)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Parse;
            settings.XmlResolver = null;
            settings.IgnoreWhitespace = true;
            using (XmlReader reader = XmlReader.Create(uri, settings))
            {
                return XDocument.Load(reader);
            }
        }

        #region 同名文件覆盖！--释放使用！
        /// <summary>
        /// 根据文件名称的查找，同名文档的节点。
        /// </summary>
        /// <returns></returns>
        public static bool CombineXmlNode(ref string targetxml, string newnode)
        {
            // Both arguments are opened as paths or URIs. The replacement is the first Node under
            // the root of newnode. Every Node at any depth in targetxml with the same FileName,
            // compared case-sensitively, is replaced when the *ConfigName and custom key checks
            // pass. After any replacement, targetxml holds the merged XML text and true is
            // returned; otherwise targetxml is unchanged.
            Boolean result = false;
            XDocument doc2 = LoadXDocument(newnode);
            XElement xmlNewNode = doc2.Element("Nodes").Element("Node");
            XDocument doc1 = LoadXDocument(targetxml);
            // A Node in either document without a FileName attribute throws here, and this method
            // does not catch it.
            List<XElement> sameNameNodes = doc1.Element("Nodes").Descendants("Node").Where(n => n.Attribute("FileName").Value == xmlNewNode.Attribute("FileName").Value).ToList();
            int count = sameNameNodes.Count();
            for (int i = 0; i < count; i++)
            {
                // 替换需要修改的配置--以特征树CFG一致为条件！
                if (CompareXmlNodeWithCFGPro(sameNameNodes[i], xmlNewNode) && CompareXmlNodeWithCustomPro(sameNameNodes[i], xmlNewNode))
                {
                    // The new element already belongs to doc2, so LINQ to XML inserts a copy,
                    // which lets the same node replace several matches.
                    sameNameNodes[i].ReplaceWith(xmlNewNode);
                    result = true;
                    targetxml = doc1.ToString();
                }
            }
            return result;
        }

        private static Boolean CompareXmlNodeWithCustomPro(XElement xn1, XElement xn2)
        {
            try
            {
                // An empty key map leaves the decision to the *ConfigName check alone.
                if(combineNodeKey.Count<1)
                {
                    return true;
                }
                // Returns true at the first key that is missing from both nodes or has equal
                // values, and moves on only when both values exist and differ, so one agreeing key
                // is enough. Example: with keys Material and Code, a differing Material and an
                // equal Code give true.
                foreach (var dicitem in combineNodeKey)
                {
                    // Descendants searches the whole element, so a P inside a nested child Node
                    // can match as well; the first one in document order is used.
                    XElement keyProperty1 = xn1.Descendants("P").Where(n => n.Attribute("n").Value == dicitem.Value).FirstOrDefault();
                    XElement keyProperty2 = xn2.Descendants("P").Where(n => n.Attribute("n").Value == dicitem.Value).FirstOrDefault();
                    if (keyProperty1 == null && keyProperty2 == null)
                    {
                        return true;
                    }
                    if (keyProperty1.Attribute("v").Value == keyProperty2.Attribute("v").Value)
                    {
                        return true;
                    }
                }
            }
            // Differing values, and a value on one side only (which throws above), do not agree.
            catch { }
            return false;

        }
        private static Boolean CompareXmlNodeWithCFGPro(XElement xn1, XElement xn2)
        {
            try
            {
                XElement configName1 = xn1.Descendants("P").Where(n => n.Attribute("n").Value == "*ConfigName").FirstOrDefault();
                XElement configName2 = xn2.Descendants("P").Where(n => n.Attribute("n").Value == "*ConfigName").FirstOrDefault();
                // Two nodes that both lack *ConfigName count as the same configuration.
                if (configName1 == null && configName2 == null)
                {
                    return true;
                }
                else if (configName1.Attribute("v").Value == configName2.Attribute("v").Value)
                {
                    return true;
                }
            }
            // Differing values, and a value on one side only (which throws above), do not agree.
            catch { }
            return false;
        }
        #endregion
    }

    public class PropertyHelper
    {
        public static Dictionary<string, string> CombineProperty(Dictionary<string, string> dic1, Dictionary<string, string> dic2,MapItem[] mapItems,bool isCopyFileNameAttr=true)
        {
            // The result covers the union of both key sets, ignoring case. For keys that are
            // neither skipped nor handled by Strategy 1, both input dictionaries are also changed,
            // each filling a missing or empty value from the other. ToList snapshots the keys
            // first, so those additions do not disturb the loop.
            Dictionary<string, string> result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var comparelist = dic1.Keys.Union(dic2.Keys, StringComparer.OrdinalIgnoreCase).ToList();
            // Splitting on spaces gives an empty first entry plus four names; any key equal to one
            // of them, ignoring case, is left out of the result.
            string forbidProps = " 序号 sequencekey serialno sequencenumber";
            foreach (var pname in comparelist)
            {
                // __FilePath__ is skipped only when the key has exactly this case.
                if(!isCopyFileNameAttr && pname=="__FilePath__")
                {
                    continue;
                }
                var tempname = pname.ToLower();
                if(forbidProps.Split(' ').Contains(tempname))
                {
                    continue;
                }
                // Map items are matched by MetaName with exact case.
                var mapItem = mapItems == null ? null : mapItems.Where(mi => mi.MetaName == pname).FirstOrDefault();
                if(mapItem!=null && !string.IsNullOrEmpty(mapItem.Strategy) && mapItem.Strategy=="1")
                {
                    // Strategy 1 adds the two values as integers, counting a side that lacks the
                    // key as 1: 2 and 3 give 5, and a lone 2 gives 3. If either value is not an
                    // integer, two present values are joined with a comma, or the single present
                    // one is kept.
                    string propvalue = "";
                    string str1, str2;
                    int nums1, nums2;
                    bool inDic1 = false;
                    bool inDic2 = false;
                    if (dic1.ContainsKey(pname))
                    {
                        inDic1 = true;
                        str1 = dic1[pname];
                    }
                    else
                    {
                        str1 = "1";
                    }
                    
                    if(dic2.ContainsKey(pname))
                    {
                        inDic2 = true;
                        str2 = dic2[pname];
                    }
                    else
                    {
                        str2 = "1";
                    }
                   if(int.TryParse(str1,out nums1)&& int.TryParse(str2,out nums2))
                    {
                        propvalue = (nums1 + nums2).ToString();
                    }
                    else if(inDic1 & inDic2)
                    {
                        propvalue = string.Join(",", new string[] { str1, str2 });
                    }
                    else if(inDic1)
                    {
                        propvalue = str1;
                    }
                    else if (inDic2)
                    {
                        propvalue = str2;
                    }
                    else
                    {
                        propvalue = "1";
                    }
                    result.Add(pname, propvalue);
                }
                else
                {
                    //dic1的值为空时，拿dic2的值
                    if (dic1.ContainsKey(pname) && dic2.ContainsKey(pname))
                    {
                        if (!string.IsNullOrEmpty(dic1[pname]))
                        {
                            result.Add(pname, dic1[pname]);
                        }
                        else
                        {
                            result.Add(pname, dic2[pname]);
                        }
                    }
                    else if (dic1.ContainsKey(pname))
                    {
                        result.Add(pname, dic1[pname]);
                    }
                    else
                    {
                        result.Add(pname, dic2[pname]);
                    }
                    // Each side then gets the other's value where its own is missing or empty; two
                    // different non-empty values are both left in place.
                    if (dic2.ContainsKey(pname))
                    {
                        if (string.IsNullOrEmpty(dic2[pname]) && dic1.ContainsKey(pname))
                        {
                            dic2[pname] = dic1[pname];
                        }
                    }
                    else if (dic1.ContainsKey(pname) && !dic2.ContainsKey(pname))
                    {
                        dic2.Add(pname, dic1[pname]);
                    }
                    if (dic1.ContainsKey(pname))
                    {
                        if (string.IsNullOrEmpty(dic1[pname]) && dic2.ContainsKey(pname))
                        {
                            dic1[pname] = dic2[pname];
                        }
                    }
                    else if (dic2.ContainsKey(pname) && !dic1.ContainsKey(pname))
                    {
                        dic1.Add(pname, dic2[pname]);
                    }
                }
            }
            return result;
        }
        //-补充性数据合并--用于更新策略
        public static Dictionary<string, string> supplementProperty(Dictionary<string, string> dic1, Dictionary<string, string> dic2, MapItem[] mapItems)
        {
            // Uses the same preference as CombineProperty's default branch, with no skipped keys
            // and no strategy handling. Only dic2 is changed, gaining dic1's value where its own
            // is missing or empty.
            Dictionary<string, string> result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var comparelist = dic1.Keys.Union(dic2.Keys, StringComparer.OrdinalIgnoreCase).ToList();
            foreach (var pname in comparelist)
            {
                    //dic1的值为空时，拿dic2的值
                    if (dic1.ContainsKey(pname) && dic2.ContainsKey(pname))
                    {
                        if (!string.IsNullOrEmpty(dic1[pname]))
                        {
                            result.Add(pname, dic1[pname]);
                        }
                        else
                        {
                            result.Add(pname, dic2[pname]);
                        }
                    }
                    else if (dic1.ContainsKey(pname))
                    {
                        result.Add(pname, dic1[pname]);
                    }
                    else
                    {
                        result.Add(pname, dic2[pname]);
                    }
                    if (dic2.ContainsKey(pname))
                    {
                        if (string.IsNullOrEmpty(dic2[pname]) && dic1.ContainsKey(pname))
                        {
                            dic2[pname] = dic1[pname];
                        }
                    }
                    else if (dic1.ContainsKey(pname) && !dic2.ContainsKey(pname))
                    {
                        dic2.Add(pname, dic1[pname]);
                    }
            }
            return result;
        }

        /// <summary>
        /// 属性比较--输入图纸属性不完整。返回属性差异字段--//非策略属性
        /// </summary>
        /// <param name="dic1"></param>
        /// <param name="dic2"></param>
        /// <param name="mapItems"></param>
        /// <returns></returns>
        public static string[] Compare(Dictionary<string, string> dic1, Dictionary<string, string> dic2, MapItem[] mapItems)
        {
            // Lists names from dic1 whose value differs case-sensitively from dic2's when both are
            // non-empty. Keys absent from dic2, empty values and Strategy 1 items are not
            // reported; e.g. A against a is listed, A against an empty value is not.
            var result = new List<string>();
            foreach (var kv in dic1)
            {
                var pname = kv.Key;
                var pvalue1 = kv.Value;

                var mapItem = mapItems == null ? null : mapItems.Where(mi => mi.MetaName == pname).FirstOrDefault();
                if (mapItem != null && !string.IsNullOrEmpty(mapItem.Strategy) && mapItem.Strategy == "1")
                {
                    continue;
                }
                if (dic2.ContainsKey(pname))
                {
                    var pvalue2 = dic2[pname];
                    if (!string.Equals(pvalue1, pvalue2)&&!string.IsNullOrEmpty(pvalue1)&&!string.IsNullOrEmpty(pvalue2))
                    {
                        result.Add(pname);
                    }
                }
            }
            // No differences gives null rather than an empty array, so callers must test for null.
            if(result.Count==0)
            {
                return null;
            }
            return result.ToArray();
        }
    }
}
