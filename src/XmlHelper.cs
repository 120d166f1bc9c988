/*
 * Builds a flat list of document nodes and a list of parent-child links from XML structure trees,
 * or builds root nodes only from a JSON list of input drawings. SplitNodes parses each tree, sorts
 * its top-level Node elements and hands each one to Create. Create walks Relations/Node children
 * recursively. It merges repeated files into one NodeResult and records each parent-child
 * occurrence as a Node2Node that carries its own properties. SetLinesFromTitle copies configured
 * properties from a parent onto each child as it is linked. CreateSimpleNodes fills only the nodes
 * list and never touches links.
 */
using SYDATO.Import.Interface;
using SYDATO.Import.Log;
using JsonConfig;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;

namespace SYDATO.Import.Common
{
    public class XmlHelper
    {
        /// <summary>
        /// 解析Eap文档的BOM关系
        /// </summary>
        /// <param name="context"></param>
        /// <param name="xmlNodes"></param>
        /// <param name="nodes"></param>
        /// <param name="links"></param>
        public static void SplitNodes(IImportContext context,string[] xmlNodes, ref List<NodeResult> nodes, ref List<Node2Node> links)
        {
            // Both outputs start null whatever the caller passed in; Create allocates them on its
            // first call. So if no tree has a top-level Node with a non-empty DocumentType, or
            // parsing fails before that, the caller gets null for both.
            nodes = null;
            links = null;
            try
            {
                int index = 0;// 多个关系树时，保存关系使用
                // The concatenated input is handed to JsonHelper.WriteJsonSrt with a path to
                // _structure.Xml in the JSON directory before any tree is parsed.
                JsonHelper.WriteJsonSrt(string.Join("",xmlNodes), Path.Combine(CommonString.JsonDirectory, "_structure.Xml"));
                for (int a = 0; a < xmlNodes.Length; a++)
                {
                    List<XmlNode> xnLst = new List<XmlNode>();
                    XmlDocument xmlDoc = new XmlDocument();
                    // With no resolver, external entities and DTDs referenced by the XML string
                    // are not fetched.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(xmlNodes[a]);
                    // Only Node elements directly under the root Nodes element become roots;
                    // deeper nodes are reached through Create's recursion.
                    XmlNodeList xnl = xmlDoc.SelectNodes("Nodes/Node");

                    foreach (XmlNode n in xnl)
                    {
                        // Roots with an empty DocumentType are skipped. A Node lacking the
                        // DocumentType attribute throws here, and the outer catch logs it and ends
                        // parsing of this tree and all remaining ones.
                        if (!string.IsNullOrEmpty(n.Attributes["DocumentType"].Value))
                        {
                            xnLst.Add(n);
                        }
                    }

                    // Orders roots by DocumentType, then FileName, then ConfigName, using
                    // culture-sensitive comparison; this order fixes each root's index and so its
                    // iLEVEL. If any of the three attributes is missing on either node, the
                    // comparison throws and the comparer returns 1.
                    xnLst.Sort((x, y) => {
                        try
                        {
                            int a1 = x.Attributes["DocumentType"].Value.CompareTo(y.Attributes["DocumentType"].Value);
                            int b1 = x.Attributes["FileName"].Value.CompareTo(y.Attributes["FileName"].Value);
                            int c1 = x.Attributes["ConfigName"].Value.CompareTo(y.Attributes["ConfigName"].Value);
                            if (a1 != 0)
                            {
                                return a1;
                            }
                            if (b1 != 0)
                            {
                                return b1;
                            }

                            return c1;
                        }
                        catch (Exception)
                        {
                        }
                        return 1;
                    });
                    // The index restarts at zero for each tree, so roots of different trees can
                    // share an iLEVEL such as 0000.
                    index = 0;
                    string bomGuid = "0";
                    foreach (var node in xnLst)
                    {
                        string seqLevel = "0";
                        // Roots have no parent node. Create therefore gets null as parent, "0" as
                        // the parent GUID their links start from, bomGuid "0" for those links, and
                        // the index as the sequence number and, padded to four digits, as iLEVEL.
                        // For example, the third root gets index 2 and iLEVEL 0002.
                        Create(context, null, seqLevel, node, ref nodes,ref links, string.Format("{0:d4}", index), index, bomGuid);
                        index++;
                    }
                }
            }
            catch (Exception e)
            {
                // Only the message is logged; nodes and links keep whatever Create had added
                // before the failure.
                CLog.WriteLog(new StackTrace(new StackFrame(true)), e.Message);
            }
        }

        public static void CreateSimpleNodes(IImportContext context,string jsonStr, ref List<NodeResult> nodes, ref List<Node2Node> links)
        {
            // Adds one root NodeResult per input drawing found under the JSON key targets. nodes
            // must already be non-null, because it is searched before anything is added to it.
            var inputdrawobjs = JsonHelper.ReadFromJsonByJObject<InputDrawingObj[]>(jsonStr, new string[] { "targets" });
            foreach (var inputObj in inputdrawobjs)
            {
                NodeResult ni = new NodeResult();
                string guid = Guid.NewGuid().ToString();
                string filename = string.Empty;
                // 和builder一致使用doc2dFullName
                if (context.GetLotInputDrawingState())
                {
                    filename = inputObj.doc2dFullName;
                }
                else
                {
                    filename = inputObj.doc3dName;// 2020-10-13 drawingImport的结果，与原先的filename不对等；
                }


                // An input whose file name is already a FileName in nodes, from this call or an
                // earlier one, adds nothing. The existing node is left unchanged, so the first
                // input for a file decides its properties.
                IEnumerable<NodeResult> eqLst = nodes.Where(ee => ee.Properties["FileName"] == filename);
                if (eqLst.Count() > 0)
                {
                    ni = eqLst.First();
                    guid = ni.GUID;
                }
                else
                {
                    ni.Properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    ni.GUID = guid;
                    // The extension without its dot, e.g. a.SLDPRT gives SLDPRT; it is stored as
                    // is and lowercased only for the config lookup below.
                    string ext = Path.GetExtension(filename).Replace(".", "");
                    FileInfo fi = new FileInfo(filename);
                    // FileName and __FilePath__ both hold the full name as given, while
                    // caxadocname holds only its last path segment.
                    ni.Properties.Add("FileName", filename);
                    ni.Properties.Add("__FilePath__", filename);
                    ni.Properties.Add("caxadocname", Path.GetFileName(filename));
                    ni.Properties.Add("FileExt", ext);
                    ni.Properties.Add("IsTitleOrLines", "0");
                    ni.Properties.Add("IsLinkParentDoc", "true");
                    ni.Properties.Add("DependenceFile", "false");
                    ni.Properties.Add("IsPartOrAssembly", "false");
                    // Every node made here is marked as a root and flagged as neither a part nor
                    // an assembly.
                    ni.Properties.Add("__Root__", "yes");
                    string docType = "deauflt";
                    ni.Properties.Add("FileType", context.GetAppFileType());
                    // The drawing config is read from DrawingConfig.json, under the section for
                    // the application's file type, once for each new node.
                    DrawConfigObject drawconfig = JsonHelper.ReadFromFile<DrawConfigObject>(Path.Combine(CommonString.JsonDirectory, "DrawingConfig.json"), new string[] { "drawingconfig", context.GetAppFileType() });
                    // The 3D list is checked first, so an extension listed in both counts as
                    // 3DDocument. An extension in neither list still becomes drawing, with a log
                    // entry.
                    if (drawconfig.Extension3D.ToList().Contains(ext.ToLower()))
                    {
                        docType = "3DDocument";
                    }
                    else if (drawconfig.ExtensionDrawing.ToList().Contains(ext.ToLower()))
                    {
                        docType = "drawing";
                    }
                    else
                    {
                        docType = "drawing";
                        CLog.WriteLog(new StackTrace(new StackFrame(true)), string.Format("DocumentType 配置文件获取有问题，设置为默认值drawing。"));
                    }
                    ni.Properties.Add("DocumentType", docType);

                    #region recordobjid
                    // Ids are copied only when both the part and the document object ids are set;
                    // -1 in either means none of the seven id and name properties are added.
                    if (inputObj.partObjid != -1 && inputObj.documentObjid != -1)
                    {
                        ni.Properties.Add("partobjid", inputObj.partObjid.ToString());
                        ni.Properties.Add("partclassid", inputObj.partClassid.ToString());
                        ni.Properties.Add("doc3dobjid", inputObj.documentObjid.ToString());
                        ni.Properties.Add("doc3dclassid", inputObj.documentClassid.ToString());
                        ni.Properties.Add("doc3dName", inputObj.doc3dName);
                        ni.Properties.Add("doc2dName", inputObj.doc2dName);
                        ni.Properties.Add("doc2dFullName", inputObj.doc2dFullName);
                    }
                    #endregion
                    nodes.Add(ni);

                }
            }
        }
        /// <summary>
        /// 创建文档节点信息
        /// </summary>
        /// <param name="pni"></param>
        /// <param name="pguid"></param>
        /// <param name="node"></param>
        /// <param name="nodes"></param>
        /// <param name="links"></param>
        private static void Create(IImportContext context,NodeResult pni, string Pguid, XmlNode node, ref List<NodeResult> nodes, ref List<Node2Node> links, string iLEVEL, int PItemIseq, string bomguid)
        {
            // Adds or reuses the NodeResult for one Node element, links it to its parent, then
            // recurses into its sorted Relations/Node children. Pguid is the parent's GUID ("0"
            // for roots), iLEVEL the path label, PItemIseq the position among siblings, and
            // bomguid the id shared by all links from one expansion of the parent. Each call has
            // its own catch, so a failure is logged and the remaining siblings still run.
            try
            {
                // SplitNodes passes null lists, so they are created on the first call and then
                // shared by the whole recursion.
                if (nodes == null)
                {
                    nodes = new List<NodeResult>();
                }
                if (links == null)
                {
                    links = new List<Node2Node>();
                }
                NodeResult ni = new NodeResult();
                // This GUID is kept only when no existing node is reused; otherwise it is replaced
                // by the reused node's GUID below.
                var guid = Guid.NewGuid().ToString();
                var tempFileName = node.Attributes["FileName"].Value.ToString().Trim();
                bool isFirst = true;
                string seqLevel = string.Empty;
                string lineNumber = string.Empty;
                // These P elements are read twice: as node properties when the node is new, and as
                // the link's properties for this occurrence.
                XmlNodeList relationNodeLst = node.SelectNodes("Properties/P");
                IEnumerable<NodeResult> eqLst = null;
                bool parentIs2D = false;
                XmlNode node2D = null;
                try
                {
                    // ParentIs2D holds only when a P named ParentIs2D has v equal to true,
                    // ignoring case and surrounding spaces. A missing v attribute throws and
                    // leaves it false.
                    node2D = node.SelectSingleNode("Properties/*[@n='ParentIs2D']");
                    if (node2D != null && node2D.Attributes["v"].Value.ToString().Trim().Equals("true", StringComparison.OrdinalIgnoreCase))
                    {
                        parentIs2D = true;
                    }
                }
                catch { }
               
                // A node without a file name is never merged with another; each such occurrence
                // becomes its own node.
                if (string.IsNullOrEmpty(tempFileName))  // 没有文件名--
                {
                    ni.Properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    ni.GUID = guid;
                    isFirst = true;
                }
                else
                {                  

                    // 情况1：为外部参考或顶级部件类型的特殊情况，支持加载重复文件
                    if (node.Attributes["FileName"].Value != null)
                    {
                        // The match key for reuse is FileName alone under a 2D parent, FileName
                        // plus ConfigName when a ConfigName is given, and otherwise FileName
                        // alone. All comparisons are exact, case-sensitive string equality.
                        if (node2D != null && node2D.Attributes["v"].Value.ToString().Equals("true", StringComparison.OrdinalIgnoreCase))
                        {
                            eqLst = nodes.Where(item => item.Properties["FileName"] == node.Attributes["FileName"].Value.ToString());
                        }
                        else if (!string.IsNullOrEmpty(node.Attributes["ConfigName"].Value.ToString()))
                        {
                            eqLst = nodes.Where(item => item.Properties["FileName"] == node.Attributes["FileName"].Value.ToString() && item.Properties["ConfigName"] == node.Attributes["ConfigName"].Value.ToString());  // eqLst
                        }
                        else
                        {
                            eqLst = nodes.Where(item => item.Properties["FileName"] == node.Attributes["FileName"].Value.ToString());  // eqLst
                        }
                        
                    }

                    // 情况2：已经存在，--2020-09-14使用FileName判断合并--同地址文件占位的向egde传属性
                    if (eqLst!=null && eqLst.Count()>0)
                    {
                        // If several existing nodes match, the last one in nodes is reused.
                        foreach(var item in eqLst)
                        {
                            ni = item;
                        }
                        // When the reused node carries ParentIs2D = true, this occurrence rewrites
                        // its attributes and adds its missing P properties. The flag then becomes
                        // FASLE, which the P pass below leaves alone because the key exists, so
                        // later occurrences reuse the node unchanged.
                        if(ni.Properties.Keys.Contains("ParentIs2D"))
                        {
                            if(ni.Properties["ParentIs2D"].ToLower()=="true")
                            {
                                ni.Properties["ParentIs2D"] = "FASLE";
                                isFirst = true;
                            }
                            else
                            {
                                isFirst = false;
                            }
                        }else
                        {
                            isFirst = false;
                        }
                        // Linking uses the reused node's GUID, so every occurrence of the file
                        // points to the same node.
                        guid = ni.GUID;
                    }
                    else
                    {
                        // 实例化节点属性列表--
                        ni.Properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        ni.GUID = guid;
                        isFirst = true;
                    }

                }
                // 已存在的属性哈希表的重新保存
                if (isFirst)   // 只有不存在的才考虑创建
                {
                    #region 主要属性——包括文件名和配置名
                    // Attributes are written first and overwrite same-named keys, so they take
                    // precedence over P properties with the same name.
                    foreach (XmlAttribute attribute in node.Attributes)
                    {
                        string attributeValue = attribute.Value;

                        attributeValue = attributeValue.Trim();
                        ni.Properties[attribute.Name] = attributeValue;
                    }
                    #endregion
                    #region 自定义分类
                    foreach (XmlNode re in relationNodeLst)
                    {
                        XmlElement xe = re as XmlElement;
                        // A P whose exact name is already a key is ignored, so attributes and
                        // earlier P elements win. A name differing only in letter case passes this
                        // check and reaches the branch below, which overwrites the value.
                        if (ni.Properties.Where((item) => item.Key == xe.GetAttribute("n")).Count() <= 0)
                        {
                            string FName = xe.GetAttribute("n");
                            // ExcludeFromBom never becomes a node property, though it still
                            // reaches the link properties below.
                            if (FName == "ExcludeFromBom")
                            {
                                // 不计入BOM的标记不作为节点属性保存
                            }
                            else if (ni.Properties.Keys.Contains(FName))
                            {
                                // 已存在属性值，对空值的覆盖 2020-9-1
                                // 2020-09-06 叠加属性值时，.为空值--将不需要的叠加属性，编辑成.即可
                                string propValue = xe.GetAttribute("v");
                                // 去掉首尾空白
                                propValue = propValue.Trim();
                                ni.Properties[FName] = propValue;
                            }
                            else
                            {
                                // 没有所需叠加属性
                                string propValue = xe.GetAttribute("v");
                                // 去掉首尾空白
                                propValue = propValue.Trim();
                                ni.Properties.Add(FName, propValue);
                            }
                        }
                    }
                    #endregion
                }

                if (pni!=null)
                {
                    // 自定义标题栏属性继承到子节点
                    var ptitletolines = JsonConfig.jsonbase.PropertyPTitleToLines;
                    if(ptitletolines!=null)
                    {
                        foreach(var titem in ptitletolines)
                        {
                            SetLinesFromTitle(pni, ni, titem["TitlePName"].ToString(), titem["LinesPName"].ToString());
                        }
                    }

                }

                // A reused node keeps the iLEVEL of its first occurrence.
                if (!ni.Properties.ContainsKey("iLEVEL"))
                {
                    ni.Properties.Add("iLEVEL", string.Format("{0}", iLEVEL));
                }


                #region 合成 Most of the properties are ready.

                // Checking by GUID keeps each node once in the flat list, however often its file
                // appears.
                if (nodes.Any(e => e.GUID == ni.GUID) == false)
                {
                    nodes.Add(ni);
                }
                // ini 孩子节点赋值
                if (pni != null && pni.Children.Any(e => e.GUID == ni.GUID) == false)
                {
                    // A child is listed once per parent, and ParentGUID records only the first
                    // parent that linked it.
                    pni.Children.Add(ni);
                    if (!ni.Properties.ContainsKey("ParentGUID"))
                    {
                      ni.Properties.Add("ParentGUID", pni.GUID);
                    }
                }
                #endregion

                // 释放伊犁的关系节点创建
                #region 释放关系节点/ 将父节点的的关联线属性跟文件节点合并，是否要将两者均保存呢？有那种必要？
                Dictionary<string, string> relationProp = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                // Link properties take every P name, ExcludeFromBom included, keeping the first
                // value of each name. They are collected per occurrence, so two uses of one file
                // can carry different link values.
                foreach (XmlNode re in relationNodeLst)
                {
                    XmlElement xe = re as XmlElement;
                    if (relationProp.Where((item) => item.Key == xe.GetAttribute("n")).Count() <= 0)
                    {
                        string PName = xe.GetAttribute("n");
                        if (relationProp.Keys.Contains(PName))
                        {
                            string propValue = xe.GetAttribute("v");
                            // 去掉首尾空白
                            propValue = propValue.Trim();
                            relationProp[PName] = propValue;
                        }
                        else
                        {
                            // 没有所需叠加属性
                            string propValue = xe.GetAttribute("v");
                            // 去掉首尾空白
                            propValue = propValue.Trim();
                            relationProp.Add(PName, propValue);
                        }
                    }
                }

                #endregion

                // ini 增加关系属性
                if (links.Any(t => t.GUIDA == Pguid && t.GUIDB == guid && t.BOMGUID != bomguid))
                {
                    return;
                }

                Node2Node n2n = new Node2Node();
                n2n.GUID = Guid.NewGuid().ToString();
                n2n.GUIDA = Pguid;
                n2n.GUIDB = guid;

                n2n.BOMGUID = bomguid;

                XmlNodeList childNodeLst;

                // Under a 2D parent, the link's ConfigName comes from the node's *ConfigName
                // property, or is empty, replacing any ConfigName from the P elements.
                if (parentIs2D)
                {
                    var node2d = nodes.Where(t => t.GUID == guid).FirstOrDefault();
                    relationProp["ConfigName"] = node2d.Properties.ContainsKey("*ConfigName") ? node2d.Properties["*ConfigName"].ToString() : string.Empty;
                }


                // Add throws if a P element already supplied SequenceNumber or Sequencekey in any
                // letter case. The catch then logs it, and this occurrence gets no link and no
                // children.
                relationProp.Add("SequenceNumber", PItemIseq.ToString());
                relationProp.Add("Sequencekey", PItemIseq.ToString());

                // SeqLeveL is the sibling position padded to five digits, e.g. 7 gives 00007,
                // unless a P element already supplied it.
                seqLevel = string.Format("{0:d5}", PItemIseq);
                if (!relationProp.ContainsKey("SeqLeveL"))
                {
                    relationProp.Add("SeqLeveL", seqLevel);
                }

                n2n.Properties = relationProp;
                links.Add(n2n);

                // 递归调用解析子节点
                childNodeLst = node.SelectNodes("Relations/Node");
                int itemI = 1;

                // A fresh bomguid for each expansion groups all links from this parent occurrence;
                // the duplicate-link check above relies on this.
                bomguid = Guid.NewGuid().ToString();
                List<XmlNode> xnLst = new List<XmlNode>();

                foreach (XmlNode xn in childNodeLst)
                {
                    xnLst.Add(xn);
                }
                // Children are sorted the same way as roots, so when all three attributes are
                // present their numbering does not depend on document order.
                xnLst.Sort((x, y) => {
                    try
                    {
                        int a1 = x.Attributes["DocumentType"].Value.CompareTo(y.Attributes["DocumentType"].Value);
                        int b1 = x.Attributes["FileName"].Value.CompareTo(y.Attributes["FileName"].Value);
                        int c1 = x.Attributes["ConfigName"].Value.CompareTo(y.Attributes["ConfigName"].Value);
                        if (a1 != 0)
                        {
                            return a1;
                        }
                        if (b1 != 0)
                        {
                            return b1;
                        }

                        return c1;
                    }
                    catch (Exception)
                    {
                    }
                    return 1;
                });

                foreach (XmlNode xn in xnLst)
                {
                    // Children are numbered from 1 and labelled from the parent's iLEVEL. The
                    // second child of root 0003 gets I0003L0002, and its first child gets
                    // II0003L0002L0001. The parent GUID passed on is the effective one, so
                    // children of a reused node hang under the existing node.
                    Create(context, ni, guid, xn, ref nodes, ref links, string.Format("I{0}L{1:d4}", iLEVEL, itemI), itemI, bomguid);
                    itemI++;
                }
            }
            catch (Exception e)
            {
                // Only this node's remaining steps are lost; the caller's loop continues with the
                // next sibling.
                CLog.WriteLog(new StackTrace(new StackFrame(true)), e.Message);
            }

        }
        /// <summary>
        /// 按标题设置取代行属性值--
        /// </summary>
        /// <param name="pni"></param>
        /// <param name="ni"></param>
        /// 为特殊做的--需要增加标题与取代行属性的对应配置--
        /// 实现以标题栏取代明细表，全部取代，不处理单个列的信息，追求简化方式！
        private static void SetLinesFromTitle(NodeResult pni,NodeResult ni,string TitlePname,string LinesPName)
        {
            // 标题中有该属性而行中无值时才使用标题的值
            if(pni.Properties.Keys.Contains(TitlePname))
            {
                // The parent's value is copied even when it is empty. Example: with the parent's
                // title value X, a child lacking the line property or holding an empty one gets X,
                // while a child holding Y keeps Y.
                if (ni.Properties.Keys.Contains(LinesPName))
                {
                    if (string.IsNullOrEmpty(ni.Properties[LinesPName]))
                    {
                         ni.Properties[LinesPName] = pni.Properties[TitlePname];
                    }
                }
                else
                {
                    ni.Properties.Add(LinesPName, pni.Properties[TitlePname]);
                }

            }
        }
    }


}
