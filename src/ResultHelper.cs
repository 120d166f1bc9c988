/*
 * Turns extraction results into a JSON import payload with Target, MatchRange and Objs sections,
 * and parses such a payload back into entity and link lists. While parsing, it points links at the
 * root target, drops self-links, and cuts links that close a cycle. After parsing,
 * JsonIntegrityCheck sorts a payload into a numeric outcome. The authorization routines mark the
 * entities the current user may not check in, walk their child graphs, and prune them and their
 * links from the import lists. The message helpers turn error and security flags stored in
 * property dictionaries into localized text. Three configuration values are read lazily into
 * static fields and kept. Lists passed by ref are changed in place.
 */
using SYDATO.Import.Log;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Interop.ExtractInterface;
using System.Text;
using SYDATO.Import.Interface;

namespace SYDATO.Import.Common
{
    /// <summary>
    /// ResultHelper 的摘要说明。
    /// </summary>
    public class ResultHelper
    {
        /// <summary>
        /// 资源文件 (文件查重)
        /// </summary>
        private static string Extracted = "Extracted";

        /// <summary>
        /// 资源文件（文件不存在）
        /// </summary>
        private static string Non_existent = "Non_existent";

        /// <summary>
        /// 资源文件（文件）
        /// </summary>
        private static string FilesLabel = "File";

        /// <summary>
        ///  资源文件（角色B实体不存在）
        /// </summary>
        private static string RoleB_does_not_exist = "RoleB_does_not_exist";

        /// <summary>
        ///资源文件（角色A实体不存在）
        /// </summary>
        private static string RoleA_does_not_exist = "RoleA_does_not_exist";

        /// <summary>
        /// 解析入库JSON解析类
        /// </summary>
        private class JsonResult
        {
            /// <summary>
            /// Holds the root node's __RawID__, ClassID and ObjectID. ConvertResult2Json builds it,
            /// and ParseJson reads it back as the root entity.
            /// </summary>
            public Dictionary<string, object> Target { get; set; }

            /// <summary>
            /// Carries the same three keys and values as Target. ParseJson hands it back to callers
            /// through matchRangeEntity.
            /// </summary>
            public Dictionary<string, object> MatchRange { get; set; }

            /// <summary>
            /// Holds entity dictionaries first, then link dictionaries, then checkin entities.
            /// ParseJson tells a link from an entity only by whether the __RoleARawID__ key is
            /// present.
            /// </summary>
            public Dictionary<string, object>[] Objs { get; set; }
        }

        /// <summary>
        /// EntityIgnoreProperty
        /// </summary>
        private static string[] _entityIgnoreProperty = null;

        /// <summary>
        /// Properties to strip from entity dictionaries when ignorePropertyFlag is set. They are
        /// read from the "IgnoreProperty" then "Entity" path of JsonBuildConfig.json.
        /// </summary>
        private static string[] EntityIgnoreProperty
        {
            get
            {
                // A null field means "not loaded yet". If the read itself returns null, nothing is
                // cached, and the file is read again on the next access.
                if (_entityIgnoreProperty == null)
                    _entityIgnoreProperty = JsonHelper.ReadFromFile<string[]>(
                            JsonConfig.jsonbase.GetEapCommAppCfgDIR("Extract/Config", "JsonBuildConfig.json", CommonString.AppName), new string[] { "IgnoreProperty", "Entity" });
                // After a successful read, the same array is returned on every later access
                // without touching the file.
                return _entityIgnoreProperty;
            }
        }

        /// <summary>
        /// LinkIgnoreProperty
        /// </summary>
        private static string[] _linkIgnoreProperty = null;

        /// <summary>
        /// Properties to strip from link dictionaries, read from the "IgnoreProperty" then "Link"
        /// path of the same JsonBuildConfig.json.
        /// </summary>
        private static string[] LinkIgnoreProperty
        {
            get
            {
                // Same lazy pattern as the entity list: a null result is not cached, so a failed
                // read is retried on each access.
                if (_linkIgnoreProperty == null)
                    _linkIgnoreProperty = JsonHelper.ReadFromFile<string[]>(
                            JsonConfig.jsonbase.GetEapCommAppCfgDIR("Extract/Config", "JsonBuildConfig.json", CommonString.AppName), new string[] { "IgnoreProperty", "Link" });
                return _linkIgnoreProperty;
            }
        }

        /// <summary>
        /// Cache behind ErrorInfo; stays null until the first access.
        /// </summary>
        private static Dictionary<string, string> _errorInfo = null;

        /// <summary>
        /// Maps hex error codes, in the form GetErrorMessage produces (for example "0x1F"), to
        /// message text. It is read from the root of ErrorInfoConfig.json, since the path array is
        /// empty.
        /// </summary>
        public static Dictionary<string, string> ErrorInfo
        {
            get
            {
                // Loaded once on first use and shared by every later GetErrorMessage call.
                if (_errorInfo == null)
                    _errorInfo = JsonHelper.ReadFromFile<Dictionary<string, string>>(
                            JsonConfig.jsonbase.GetEapCommAppCfgDIR("Extract/Config", "ErrorInfoConfig.json", CommonString.AppName), new string[0]);
                return _errorInfo;
            }
        }
        /// <summary>
        /// 解析数据
        /// </summary>
        /// <param name="rawid">入固定格式的NodeRaw</param>
        /// <param name="nodeClassID">节点的ClassID</param>
        /// <param name="nodeObjectID">节点的ObjectID</param>
        /// <param name="entities">实体</param>
        /// <param name="links">关系</param>
        /// <param name="checkinEntitys">checkin覆盖附属实体</param>
        /// <returns>JSON</returns>
        public static string ConvertResult2Json(string rawid, uint nodeClassID, int nodeObjectID, IEntityResult[] entities, ILinkResult[] links, IEntityResult[] checkinEntitys, bool ignorePropertyFlag)
        {
            // Failures inside the per-item loops are handled in place. Anything escaping to this
            // outer catch is logged with its message and rethrown to the caller.
            try
            {
                // Target and MatchRange are filled with identical values, so ParseJson rebuilds
                // two entities that match on RawID, ClassID and ObjectID.
                JsonResult results = new JsonResult();
                results.Target = new Dictionary<string, object>();
                results.Target.Add("__RawID__", rawid);
                results.Target.Add("ClassID", nodeClassID);
                results.Target.Add("ObjectID", nodeObjectID);

                results.MatchRange = new Dictionary<string, object>();

                results.MatchRange.Add("__RawID__", rawid);
                results.MatchRange.Add("ClassID", nodeClassID);
                results.MatchRange.Add("ObjectID", nodeObjectID);

                //处理文件
                Interop.ExtractInterface.ICadFileInfo icfi = new Interop.ExtractInterface.CadFileInfo();

                // Collects the output dictionaries in a fixed order: entities, then links, then
                // checkin entities. That order is kept in the Objs array.
                List<Dictionary<string, object>> objs = new List<Dictionary<string, object>>();
                ///实体.
                for (int i = 0; i < entities.Length; i++)
                {
                    // Null slots are skipped. The entities and links arrays themselves must not be
                    // null, because their Length is read directly.
                    if (entities[i] == null)
                    {
                        continue;
                    }
                    // CRC and File_Size are added to PropertiesDic before ToDictionary copies it.
                    // Values that are already present are never overwritten.
                    if (entities[i].PropertiesDic == null)
                    {
                        // An entity with no property dictionary is only logged. It still reaches
                        // the reference check below and may still be serialized.
                        CLog.WriteLog(new System.Diagnostics.StackTrace(new System.Diagnostics.StackFrame(true)), "NULL " + entities[i].ToString(), "runtimelog");
                    }
                    else
                    {
                        //获取文件CRC及文件大小
                        if (entities[i].PropertiesDic.ContainsKey("__FilePath__") && (entities[i].PropertiesDic["__FilePath__"] != string.Empty))
                        {
                            // The path is used as stored. If no file exists there, no CRC or size
                            // is added and the entity is serialized without them.
                            string fullfilepath = entities[i].PropertiesDic["__FilePath__"];
                            // The existence check is made once per entity, right before both the
                            // CRC and the size are read.
                            if (File.Exists(fullfilepath))
                            {
                                string fileCrc = string.Empty;
                                if (!entities[i].PropertiesDic.ContainsKey("CRC"))
                                {
                                    // The CRC comes from the interop file-info object created once
                                    // per call and reused for every entity.
                                    fileCrc = icfi.GetFileCrc(fullfilepath).ToString();
                                    entities[i].PropertiesDic.Add("CRC", fileCrc);
                                }
                                // The size is the file length in bytes stored as text; a 2048-byte
                                // file gives "2048".
                                FileInfo fif = new FileInfo(fullfilepath);
                                if (!entities[i].PropertiesDic.ContainsKey("File_Size"))
                                {
                                    entities[i].PropertiesDic.Add("File_Size", fif.Length.ToString());
                                }
                            }
                        }
                    }
                    // A null or empty reference goes to the else branch. There the entity is
                    // logged and never serialized, though its CRC and size may already have been
                    // filled in.
                    if (!string.IsNullOrEmpty(entities[i].reference))
                    {
                        // An entity whose reference is "1" is left out of Objs, but its file CRC
                        // and size are still filled in above. An entity with no reference at all
                        // is logged and likewise left out.
                        if (!entities[i].reference.Equals("1"))
                        {
                            // The try covers one entity at a time, so a throwing ToDictionary
                            // drops only that entity, and the loop moves on to the next.
                            try
                            {
                                Dictionary<string, object> objDIC = entities[i].ToDictionary();
                                // A null dictionary is logged with the RawID and skipped, so
                                // nothing null is ever added to Objs.
                                if (objDIC == null)
                                {
                                    CLog.WriteLog(new System.Diagnostics.StackTrace(new System.Diagnostics.StackFrame(true)), "entitiestemp.ToDictionary " + entities[i].RawID, "runtimelog");
                                    continue;
                                }
                                // Reading EntityIgnoreProperty may trigger the config read. For an
                                // ignore list ["A","B"] and a dictionary that holds only A, A is
                                // removed and B is passed over.
                                if (ignorePropertyFlag && EntityIgnoreProperty != null)
                                {
                                    for (int j = 0; j < EntityIgnoreProperty.Length; j++)
                                    {
                                        if (objDIC.ContainsKey(EntityIgnoreProperty[j]))
                                        {
                                            objDIC.Remove(EntityIgnoreProperty[j]);
                                        }
                                    }
                                }
                                // The trimmed dictionary is appended after any earlier entities,
                                // keeping input order.
                                objs.Add(objDIC);
                            }
                            catch (Exception)
                            {
                                // The exception is logged with the RawID only; its message is not
                                // recorded.
                                CLog.WriteLog(new System.Diagnostics.StackTrace(new System.Diagnostics.StackFrame(true)), "error reference " + entities[i].RawID, "runtimelog");
                                continue;
                            }
                        }
                    }
                    else
                    {
                        // Logged with the RawID; the entity is left out of Objs.
                        CLog.WriteLog(new System.Diagnostics.StackTrace(new System.Diagnostics.StackFrame(true)), "无 reference " + entities[i].RawID, "runtimelog");
                    }
                }
                //关系
                for (int k = 0; k < links.Length; k++)
                {
                    // Each link has its own try, and a failing link is skipped without any log
                    // entry.
                    try
                    {
                        if (links[k] == null)
                        {
                            continue;
                        }
                        ILinkResult lkresult = links[k];
                        if (lkresult == null)
                        {
                            continue;
                        }
                        // A link without a property dictionary is dropped silently, unlike
                        // entities, which are logged and may still be serialized.
                        if (lkresult.PropertiesDic == null)
                        {
                            continue;
                        }
                        // The loop index k is written before and after each serialized link, so
                        // the log shows how far link processing got.
                        CLog.WriteLog(new System.Diagnostics.StackTrace(new System.Diagnostics.StackFrame(true)), string.Format(" new link 1 {0}!", k), "runtimelog");
                        // A link whose dictionary has a RedundantLink key is left out, whatever
                        // that key's value.
                        if (!lkresult.PropertiesDic.ContainsKey("RedundantLink"))
                        {
                            // Only links that pass the checks above are converted; ToDictionary is
                            // not called for redundant links.
                            Dictionary<string, object> links2dDic = lkresult.ToDictionary();
                            if (links2dDic == null)
                            {
                                CLog.WriteLog(new System.Diagnostics.StackTrace(new System.Diagnostics.StackFrame(true)), "link null  " + lkresult.RawID, "runtimelog");
                                continue;
                            }
                            // Same stripping as for entities, using the separate link ignore list
                            // from the config.
                            if (ignorePropertyFlag && LinkIgnoreProperty != null)
                            {
                                for (int j = 0; j < LinkIgnoreProperty.Length; j++)
                                {
                                    if (links2dDic.ContainsKey(LinkIgnoreProperty[j]))
                                    {
                                        links2dDic.Remove(LinkIgnoreProperty[j]);
                                    }
                                }
                            }
                            // Links are appended after all entities, so Objs keeps entities first.
                            objs.Add(links2dDic);
                            CLog.WriteLog(new System.Diagnostics.StackTrace(new System.Diagnostics.StackFrame(true)), string.Format(" end link 1 {0}!", k), "runtimelog");
                        }

                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }

                // checkinEntitys is optional, and null adds nothing. Its entries are not
                // null-checked, so a null entry throws into the outer catch, where it is logged
                // and rethrown.
                if (checkinEntitys != null)
                {
                    for (int i = 0; i < checkinEntitys.Length; i++)
                    {
                        Dictionary<string, object> CheckinTieDIC = checkinEntitys[i].ToDictionary();
                        // A __CheckinRule__ already present keeps its value; otherwise "1" is set.
                        // JsonIntegrityCheck drops entities whose rule is "1" from its result.
                        if (!CheckinTieDIC.ContainsKey("__CheckinRule__"))
                        {
                            CheckinTieDIC.Add("__CheckinRule__", "1");
                        }
                        objs.Add(CheckinTieDIC);
                    }
                }
                results.Objs = objs.ToArray();
                // The whole JsonResult, including Target and MatchRange, becomes the returned JSON
                // string.
                return JsonHelper.WriteObject(results);
            }
            catch (Exception ex)
            {
                CLog.WriteLog(new System.Diagnostics.StackTrace(new System.Diagnostics.StackFrame(true)), ex.Message, "runtimelog");
                throw;
            }
        }

        /// <summary>
        /// 查找零件
        /// </summary>
        /// <param name="nodeGuid">结构树目录</param>
        /// <param name="n2es">Node2Entity列表</param>
        /// <param name="entities">实体列表</param>
        public static IEntityResult GetPart(string nodeGuid, List<Node2Entity> n2es, List<IEntityResult> entities, string strConfigName)
        {
            IEntityResult partEntity = null;
            // Node links are matched on both node GUID and configuration name, so the same node
            // under another configuration is ignored.
            List<Node2Entity> n2eslist = n2es.Where(n2r => n2r.NodeGuid == nodeGuid && n2r.Configname == strConfigName).ToList();
            if (n2eslist.Count != 0)
            {
                foreach (Node2Entity n2er in n2eslist)
                {
                    // A candidate counts only when exactly one entity has that RawID and its
                    // ClassID is a part class. If two entities share the RawID, that node link is
                    // passed over.
                    List<IEntityResult> erlist = entities.Where(r => r.RawID == n2er.EntityGuid).ToList();
                    if ((erlist != null && erlist.Count != 0) && (erlist != null && erlist.Count <= 1) && FileClassHelper.partclassids().Contains(erlist[0].ClassID))
                    {
                        partEntity = erlist[0];
                        // The first qualifying node link in n2es order wins; later ones are not
                        // examined.
                        break;
                    }
                }
            }
            // Null when no node link leads to a single part entity.
            return partEntity;
        }

        /// <summary>
        /// 查找图纸
        /// </summary>
        /// <param name="nodeGuid">结构树目录</param>
        /// <param name="n2es">Node2Entity列表</param>
        /// <param name="entities">实体列表</param>
        public static IEntityResult GetDocument(string nodeGuid, List<Node2Entity> n2es, List<IEntityResult> entities)
        {
            IEntityResult docEntity = null;
            // Unlike GetPart, no configuration filter is applied; every node link with the GUID is
            // a candidate.
            List<Node2Entity> n2eslist = n2es.Where(n2r => n2r.NodeGuid == nodeGuid).ToList();
            if (n2eslist.Count != 0)
            {
                foreach (Node2Entity n2e in n2eslist)
                {
                    List<IEntityResult> erlist = entities.Where(r => r.RawID == n2e.EntityGuid).ToList();
                    // Same rule as GetPart: exactly one entity with the RawID, and its ClassID
                    // must be a document class.
                    if ((erlist != null && erlist.Count != 0) && (erlist != null && erlist.Count <= 1) && FileClassHelper.documentclassids().Contains(erlist[0].ClassID))
                    {
                        docEntity = erlist[0];
                        // The first qualifying match stops the search.
                        break;
                    }
                }
            }
            // Null when nothing qualifies.
            return docEntity;
        }

        /// <summary>
        /// 获取树节点
        /// </summary>
        public static NodeResult GetNodeItem(string nodeGuid, NodeResult[] nodes)
        {
            // nodes must not be null.
            List<NodeResult> nrlist = nodes.Where(i => i.GUID == nodeGuid).ToList();
            // Both a missing GUID and a GUID shared by several nodes give null, so duplicates are
            // never resolved to one node.
            if (nrlist == null || nrlist.Count != 1)
            {
                return null;
            }
            else
            {
                return nrlist[0];
            }
        }

        /// <summary>
        /// 根据实体创建关系, 需要外面另外设置  ObjectID
        /// </summary>
        public static ILinkResult NewLinkResult(IEntityResult r1, IEntityResult r2, uint classid)
        {
            // When an entity's reference is "1", the role points at its referenceRawID instead of
            // its own RawID. ConvertResult2Json leaves such entities out of Objs. Both entities
            // need a non-null reference, since Equals is called on it.
            ILinkResult lr = new LinkResult()
            {
                RawID = Guid.NewGuid().ToString(),
                RoleAClassID = r1.ClassID,
                RoleAID = r1.ObjectID,
                RoleARawID = r1.reference.Equals("1") ? r1.referenceRawID : r1.RawID,
                RoleBClassID = r2.ClassID,
                RoleBID = r2.ObjectID,
                RoleBRawID = r2.reference.Equals("1") ? r2.referenceRawID : r2.RawID,
                ObjectID = -1,
                PropertyPrifix = "",
                ClassID = classid,
                PropertiesDic = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            };
            // The new link gets a fresh GUID as RawID and an empty case-insensitive property
            // dictionary, so lookups such as "rawid" and "RawID" reach the same entry.
            return lr;
        }

        /// <summary>
        /// 获取所有零件实体
        /// </summary>
        public static IEntityResult[] GetAllPart(List<IEntityResult> entities)
        {
            // partclassids is called once per entity. Entities whose class is not in that set are
            // left out, and order is kept.
            return entities.Where(er => FileClassHelper.partclassids().Contains(er.ClassID)).ToArray();
        }

        /// <summary>
        /// 获取所有图纸实体
        /// </summary>
        public static IEntityResult[] GetAllDocument(List<IEntityResult> entities)
        {
            // Same filter with the document class set.
            return entities.Where(er => FileClassHelper.documentclassids().Contains(er.ClassID)).ToArray();
        }

        /// <summary>
        /// 获取指定类型抽取数据
        /// </summary>
        public static List<ILinkResult> GetClassLink(List<ILinkResult> links, uint classid)
        {
            // Exact ClassID match; returns a new list, and the input list is not changed.
            return links.Where(e => e.ClassID == classid).ToList();
        }
        /// <summary>
        ///  获取实体的子实体以及子关系。递归
        /// </summary>
        public static void GetAllChildEntityAndLinks(bool ifAuthorization, IEntityResult entity, List<IEntityResult> entities, List<ILinkResult> links, ref List<IEntityResult> entityResults, ref List<ILinkResult> linkResults)
        {
            // Walks depth first along links where the current entity is role A. The query is
            // copied to a list before the loop, and results go into the two ref lists.
            foreach (ILinkResult itemILinkResult in links.Where(t => t.RoleARawID == entity.RawID).ToList())
            {
                // Only the first entity with the role B RawID is taken. A link whose target is not
                // in entities is neither collected nor followed.
                IEntityResult entityResult = entities.Where(t => t.RawID == itemILinkResult.RoleBRawID).FirstOrDefault();
                if (
                    entityResult!=null)
                {
                    // The contains checks keep both result lists free of duplicates across the
                    // whole walk, including across separate calls that share the lists.
                    if (!linkResults.Contains(itemILinkResult))
                    {
                        linkResults.Add(itemILinkResult);
                    }
                    // Only an entity added for the first time is expanded, so a cycle such as
                    // A→B→A ends once B is already in entityResults.
                    if (!entityResults.Contains(entityResult))
                    {
                        entityResults.Add(entityResult);
                        // With ifAuthorization, an entity marked __Authorization__ "False" is
                        // collected but not descended into. For A→B(1019, refused)→C(1002), the
                        // links A→B and B→C and the entity B are collected, but C is not.
                        // PropertiesDic must not be null here.
                        if (ifAuthorization && entityResult.PropertiesDic.ContainsKey("__Authorization__") && entityResult.PropertiesDic["__Authorization__"].ToString() == "False")
                        {
                            // For a refused entity of class 1019, its outgoing links to entities
                            // of other classes are collected, but their targets are not added or
                            // walked.
                            if (entityResult.ClassID == 1019u)
                            {
                                foreach (ILinkResult itemLink in links.Where(t => t.RoleARawID == entityResult.RawID && t.RoleBClassID != 1019u).ToList())
                                {
                                    if (!linkResults.Contains(itemLink))
                                    {
                                        linkResults.Add(itemLink);
                                    }
                                }
                            }
                            // Same handling for class 55150: links to other classes are kept, and
                            // their targets are not visited.
                            if (entityResult.ClassID == 55150u)
                            {
                                foreach (ILinkResult itemLink in links.Where(t => t.RoleARawID == entityResult.RawID && t.RoleBClassID != 55150u).ToList())
                                {
                                    if (!linkResults.Contains(itemLink))
                                    {
                                        linkResults.Add(itemLink);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A non-refused entity, or any entity when ifAuthorization is false,
                            // is expanded recursively with the same shared lists.
                            GetAllChildEntityAndLinks(ifAuthorization, entityResult, entities, links, ref entityResults, ref linkResults);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 创建临时IEntityResult
        /// </summary>
        public static IEntityResult CreateTempEntityResult(string erRawid, uint erClassid, int erObjId)
        {
            // Only RawID, ClassID, ObjectID and an empty case-insensitive dictionary are set.
            // Other members such as reference keep their defaults.
            IEntityResult tempIEntityResult = new EntityResult
            {
                RawID = erRawid,
                ClassID = erClassid,
                ObjectID = erObjId,
                PropertiesDic = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            };
            return tempIEntityResult;
        }

        /// <summary>
        /// JSON完整性检查
        /// </summary>
        /// <param name="errinfo">错误信息</param>
        public static int JsonIntegrityCheck(string json, string inputType, ref IEntityResult target, ref IEntityResult matchRange, ref List<IEntityResult> listEntity, ref List<ILinkResult> listLinks, ref List<object> result, ref string errinfo)
        {
            // ParseJson appends to the caller's lists and may set matchRange. The lists must be
            // non-null, and they are not cleared first.
            target = ParseJson(json, ref matchRange, ref listEntity, ref listLinks);

            // 0 means the payload had no Target section.
            if (target == null)
            {
                return 0;
            }
            var targetObj = target;
            // 1 is returned when some link starts at the target's RawID and names the target's own
            // class and ObjectID as role B. In that case the result list is left untouched.
            var aList = listLinks.Where(t => t.RoleARawID == targetObj.RawID && t.RoleBID == targetObj.ObjectID && t.RoleBClassID == targetObj.ClassID).ToList();
            if (aList.Count > 0)
            {
                return 1;
            }
            // result starts as every entity followed by every link. It is appended to, not
            // replaced, and the passes below only remove from it.
            result.AddRange(listEntity);
            result.AddRange(listLinks);
            #region 过滤图纸
            //判断入库类型是否需要过滤图纸
            bool flagDoc = false;
            // Only these two input types filter out drawings whose files already exist; every
            // other type keeps them.
            if (inputType == "PrdStructureLotinputDrawing" || inputType=="FolderLotInputDrawing" )
            {
                flagDoc = true;
            }
            foreach (var item in listEntity)
            {
                if (item != null)
                {
                    // Uses the DocClassId set, which is a separate call from documentclassids used
                    // by GetDocument.
                    if (FileClassHelper.DocClassId().Contains(item.ClassID))
                    {
                        ///过滤图纸
                        
                        if (flagDoc)//true 是过滤
                        {
                            // Entities without a __FilePath__ key get no feedback and stay in the
                            // result.
                            if (item.PropertiesDic.ContainsKey("__FilePath__"))
                            {
                                if (System.IO.File.Exists(item.PropertiesDic["__FilePath__"]))
                                {
                                    // Feedback is built from the localized "File" label, the path
                                    // and the "Extracted" text, and the entity is dropped from the
                                    // result.
                                    Feedback.WriteFeedBack(new string[] { string.Empty, string.Empty, JsonConfig.Language.Instance[FilesLabel] + item.PropertiesDic["__FilePath__"] + JsonConfig.Language.Instance[Extracted] });//"文件"+文件名+"已抽取"
                                    result.Remove(item);//在过滤图纸时
                                }
                                else
                                {
                                    // A missing file only produces the "Non_existent" feedback.
                                    // The entity stays in the result unless the link rules below
                                    // remove it.
                                    Feedback.WriteFeedBack(new string[] { string.Empty, string.Empty, JsonConfig.Language.Instance[FilesLabel] + item.PropertiesDic["__FilePath__"] + JsonConfig.Language.Instance[Non_existent] });
                                }
                            }
                        }
                    }
                    // Any entity that is role B or role A of some link is removed. With entities
                    // E1, E2, E3 and one link E1→E2, only E3 survives this pass.
                    if (listLinks.Any(t => t.RoleBRawID == item.RawID))
                    {
                        result.Remove(item);
                    }
                    else
                    {
                        if (listLinks.Any(t => t.RoleARawID == item.RawID))
                        {
                            result.Remove(item);
                        }
                    }
                }
            }
            foreach (var itemLink in listLinks)
            {
                if (itemLink != null)
                {
                    // roleBisdelete is true when role B names a parsed entity, which excludes the
                    // target, since ParseJson keeps the target out of the list.
                    bool roleBisdelete = listEntity.Any(t => t.RawID == itemLink.RoleBRawID);
                    // A link is dropped when its role B is a parsed entity and its role A is
                    // either the target or a parsed entity. Links whose role B is outside the
                    // entity list stay.
                    if ((itemLink.RoleARawID == targetObj.RawID && roleBisdelete) || (roleBisdelete && listEntity.Any(t => t.RawID == itemLink.RoleARawID)))
                    {
                        if (result.Contains(itemLink))
                        {
                            result.Remove(itemLink);
                        }
                    }
                }
            }
            //删除入库抽取信息
            foreach (var item in result.ToList())
            {
                if (item is IEntityResult)
                {
                    var tempIEntityResult = (IEntityResult)item;
                   
                    // Entities directly linked from the target are removed. Removing an item that
                    // is no longer present has no effect.
                    var linkList = listLinks.Where(t => t.RoleBRawID == tempIEntityResult.RawID).ToList();
                    if (linkList.Count > 0)
                    {
                        foreach (var t in linkList)
                        {
                          
                            if(t.RoleARawID==targetObj.RawID)//和入库的根相连的实体
                            {
                                result.Remove(tempIEntityResult);
                            }
                    
                        }
                    }
                    // Entities carrying __CheckinRule__ "1", as ConvertResult2Json sets for
                    // checkin entities, never count as remaining work.
                    if (tempIEntityResult.PropertiesDic.ContainsKey("__CheckinRule__") && tempIEntityResult.PropertiesDic["__CheckinRule__"] == "1")
                    {
                        if (result.Contains(item))
                        {
                            result.Remove(tempIEntityResult);
                        }
                    }
                }
                else if (item is ILinkResult)
                {
                    var itemLink = (ILinkResult)item;
                    // Any remaining link that starts at the target is removed.
                    if (itemLink.RoleARawID == targetObj.RawID)
                    {
                        result.Remove(itemLink);
                    }
                }
            }
            #endregion
            // 3 means every parsed item was filtered away; 2 means something is left in result for
            // the caller.
            if (result == null || result.Count == 0)
            {
                return 3;
            }
            return 2;
        }

        /// <summary>
        /// json文件解析.
        /// </summary>
        /// <param name="json">json字符串</param>
        /// <param name="matchRangeEntity">检查是不否重复图纸</param>
        /// <param name="entities">实体</param>
        /// <param name="links">关系</param>
        /// <returns>根实体</returns>
        public static IEntityResult ParseJson(string json, ref IEntityResult matchRangeEntity, ref List<IEntityResult> entities, ref List<ILinkResult> links)
        {
            // Stays null when the JSON has no Target section. In that case the lists are still
            // filled, but no entity or link is rewritten or dropped by the target rules.
            IEntityResult rootEntityResult = null;

            //target
            dynamic target = JsonHelper.ReadFromJsonByJObject<dynamic>(json, new string[] { "Target" });
            // Target is flattened into a string dictionary by GetproList, and the root entity is
            // built from it.
            if (target != null)
            {
                Dictionary<string, string> targetDic = JsonHelper.GetproList(typeof(JsonHelper), target);
                rootEntityResult = new EntityResult(targetDic);
            }

            // matchRangeEntity is set only when MatchRange exists; otherwise the caller's value is
            // left as it was.
            dynamic matchrange = JsonHelper.ReadFromJsonByJObject<dynamic>(json, new string[] { "MatchRange" });
            if (matchrange != null)
            {
                Dictionary<string, string> matchrangeDic = JsonHelper.GetproList(typeof(JsonHelper), matchrange);
                EntityResult jsonErMatch = new EntityResult(matchrangeDic);
                matchRangeEntity = jsonErMatch;
            }

            //objs
            dynamic objs = JsonHelper.ReadFromJsonByJObject<dynamic>(json, new string[] { "Objs" });
            if (objs != null)
            {
                // Each Objs element becomes an entity or a link and is appended to the caller's
                // lists, which are not cleared beforehand.
                foreach (dynamic item in objs)
                {
                    Dictionary<string, string> itemlist = JsonHelper.GetproList(typeof(JsonHelper), item);

                    // The __RoleARawID__ key alone decides the kind; any object without it is
                    // treated as an entity.
                    if (!itemlist.ContainsKey("__RoleARawID__"))
                    {
                        EntityResult jsonEr = new EntityResult(itemlist);
                        entities.Add(jsonEr);
                    }
                    else
                    {
                        LinkResult jsonLr = new LinkResult(itemlist);
                        links.Add(jsonLr);
                    }
                }
            }

            // Target duplicates are collected first and removed afterwards, because removing from
            // entities while enumerating it would throw.
            List<IEntityResult> entitylist = new List<IEntityResult>();
            foreach (var er in entities)
            {
                // Entities that repeat the target (same ClassID and ObjectID, with an ObjectID of
                // zero or more) are collected here and then dropped from the list. The target
                // itself is returned separately and is not part of the objects. Without a target
                // nothing is dropped or rewritten, and null is returned.
                if (rootEntityResult != null && rootEntityResult.ClassID == er.ClassID && rootEntityResult.ObjectID == er.ObjectID && er.ObjectID > -1)
                {
                    entitylist.Add(er);
                }
                // Every entity's parentList is cleared, so markers from an earlier cycle check do
                // not carry into the checkWhile pass below.
                er.parentList.Clear();
            }

            foreach (IEntityResult itemLeftEntity in entitylist)
            {
                //将 根实体从 实体列表中删除
                entities.Remove(itemLeftEntity);
                // If a dropped duplicate of the target is marked __Root__ "yes", each entity it
                // links to as role A is marked a root too. Its first-level children then take part
                // in cycle checking and in the authorization root passes.
                if (itemLeftEntity.PropertiesDic.ContainsKey("__Root__") && itemLeftEntity.PropertiesDic["__Root__"] == "yes")
                {
                    // These links are matched on the duplicate's own RawID, before the rewriting
                    // below changes role RawIDs to the root's.
                    foreach (var firstLevelLink in links.Where(t => t.RoleARawID == itemLeftEntity.RawID))
                    {
                        foreach (var entityr in entities.Where(t => t.RawID == firstLevelLink.RoleBRawID))
                        {
                            if (entityr.PropertiesDic.ContainsKey("__Root__"))
                            {
                                entityr.PropertiesDic["__Root__"] = "yes";
                            }
                            else
                            {
                                entityr.PropertiesDic.Add("__Root__", "yes");
                            }
                        }
                    }
                }
            }

            var deleteLink = new List<ILinkResult>();

            foreach (var link in links)
            {
                // A role naming the root by class and ObjectID (ObjectID above -1) gets the root's
                // RawID. With root RawID "R", ClassID 7 and ObjectID 42, a link with RoleAClassID
                // 7, RoleAID 42 and RoleARawID "X" ends up with RoleARawID "R".
                if (rootEntityResult != null && rootEntityResult.ClassID == link.RoleAClassID && rootEntityResult.ObjectID == link.RoleAID && link.RoleAID > -1)
                {
                    link.RoleARawID = rootEntityResult.RawID;
                }

                // The same rewrite is applied to role B, so links that pointed at a dropped
                // duplicate now point at the root.
                if (rootEntityResult != null && rootEntityResult.ClassID == link.RoleBClassID && rootEntityResult.ObjectID == link.RoleBID && link.RoleBID > -1)
                {
                    link.RoleBRawID = rootEntityResult.RawID;
                }

                //删除指向自身的关系
                if (link.RoleARawID == link.RoleBRawID && link.RoleAID > -1)
                {
                    deleteLink.Add(link);
                }
            }

            // Self-links are removed only after the loop, because removing while enumerating links
            // would throw.
            foreach (var link in deleteLink)
            {
                links.Remove(link);
            }

            //检查需要清理的数据
            List<ILinkResult> objsErrorlinks = new List<ILinkResult>();

            // Roots include entities marked in the JSON and those promoted above; every other
            // entity is reached only through links from a root.
            var rootEntityResultlist = entities.Where(t => t.PropertiesDic.ContainsKey("__Root__") && t.PropertiesDic["__Root__"] == "yes").ToList();

            // Each root gets a five-digit key such as "00000" or "00001". Every level below adds
            // five more digits, so the prefixes of a key name the steps taken from its root.
            int tempindex = 0;
            foreach (var itemEntity in rootEntityResultlist)
            {
                // Every root is walked with the same link list, and all cyclic links are gathered
                // into one list.
                checkWhile(entities, links, ref objsErrorlinks, itemEntity, string.Format("{0:d5}", tempindex));
                tempindex++;
            }

            //清理数据
            foreach (var item1 in objsErrorlinks)
            {
                // Links that close a cycle are removed only after every root has been walked, so
                // all walks see the same link set.
                links.Remove(item1);
            }
            // Returns the root, or null. Entities and links are handed back through the ref lists.
            return rootEntityResult;
        }

        /// <summary>
        /// 循环检查
        /// </summary>
        private static void checkWhile(List<IEntityResult> entities, List<ILinkResult> links, ref List<ILinkResult> objsErrorlinks, IEntityResult itemEntity, string key)
        {
            // The outgoing links of itemEntity are copied to a list. A child reached through
            // several links is visited once per link.
            var roleBList = links.Where(t => t.RoleARawID == itemEntity.RawID).ToList();
            // index numbers only the children actually followed, so sibling keys stay distinct.
            int index = 0;
            foreach (var item1 in roleBList)
            {
                foreach (var item2 in entities.Where(t => t.RawID == item1.RoleBRawID).ToList())
                {

                    bool inCycle = false;//标记是否在循环中重复出现
                    // parentList keys are path keys, and each value is the entity from which this
                    // child was reached along that path.
                    foreach (var item in item2.parentList)
                    {
                        if (item.Value.RawID == itemEntity.RawID)
                        {
                            // A cycle is detected when this child was reached from itemEntity on a
                            // path whose key is a prefix of the current key. Starting at root A
                            // with key "00000": A→B records {"00000":A} in B and recurses with
                            // "0000000000". B→A records B and recurses with "000000000000000". A→B
                            // then finds "00000" as a prefix, so link A→B is flagged.
                            if (key.Length >= item.Key.Length)
                            {
                                // A second link from the same entity to the same child on the same
                                // path is also flagged, because the recorded key equals the
                                // current key.
                                if (key.Substring(0, item.Key.Length).Equals(item.Key))//子实体的父实体和子实体一样
                                {
                                    inCycle = true;
                                }
                            }


                        }
                    }
                    if (inCycle)
                    {
                        // A link flagged as cyclic is not followed again; following it would
                        // repeat the cycle without end.
                        objsErrorlinks.Add(item1);
                        continue;
                    }
                    else
                    {
                        // Records the current path before descending. The child's later visits
                        // compare against this entry.
                        item2.parentList.Add(key, itemEntity);
                    }
                    // The child's key is the parent key plus a five-digit child index. For
                    // example, "00000" and child 1 give "0000000001".
                    checkWhile(entities, links, ref objsErrorlinks, item2, key + string.Format("{0:d5}", index));
                    index++;
                }

            }

        }

        /// <summary>
        /// 权限校验
        /// </summary>
        public static List<string> AuthorizationCheck(string methodName,bool isCheckin,ref List<IEntityResult> entities,ref List<ILinkResult> links,ref List<ILinkResult> deleteArray)
        {
            // Anything other than "FolderLotInputDrawing" goes to the part handler. Both return
            // the paths or names of entities the user may not check in.
            List<string> result = new List<string>();
            if (methodName == "FolderLotInputDrawing")
            {
                //图纸类型
                result = AuthorizationHandleForDoc(isCheckin, ref entities, ref links, ref deleteArray);
            }
            else
            {
                //零件类型
                result = AuthorizationHandleForPart(isCheckin, ref entities, ref links, ref deleteArray);
            }

            return result;
        }

        /// <summary>
        /// 图纸入库的权限校验
        /// </summary>
        private static List<string> AuthorizationHandleForDoc(bool isCheckin, ref List<IEntityResult> entities, ref List<ILinkResult> links, ref List<ILinkResult> deleteArray)
        {
            // These locals are language resource keys looked up through
            // JsonConfig.Language.Instance, not display text.
            string Englisname = "Englisname";
            string Locked_or_released = "Locked_or_released";
            string EngListname = "EngListname";
            string No_operation_privilege = "No_operation_privilege";
            string Warning = "Tips";
            string EnglisnameId = "EnglisnameId";
            string Data_has_the_same_name_file = "Data_has_the_same_name_file";
            List<string> files = new List<string>();
            // Null entities return an empty list with nothing changed. links and deleteArray are
            // not checked.
            if (entities == null)
            {
                return files;
            }
            List<IEntityResult> lockEntities = new List<IEntityResult>();
            List<IEntityResult> clearEntities = new List<IEntityResult>();
            List<ILinkResult> clearLinks = new List<ILinkResult>();

            // The helper comes from ImportInterface under an empty key. The checkout list is
            // loaded before any AuthorizationJudge call.
            IEAPDocmentHelper docHelper = ImportInterface.Instance[string.Empty];
            //获取用户工作区的检出文档.一个用户只能获取这个函数一次.  后续不用调用了
            docHelper.GetCurrentUserCheckoutFiles();
            //遍历判断权限
            foreach (IEntityResult itemJudge in entities)
            {
                // Only entities with an ObjectID above zero are checked; entities with 0 or -1
                // pass without a check.
                if (itemJudge.ObjectID > 0)
                {
                    uint designStep = 0;
                    bool ifauthorization = true;
                    bool ifCheckoutByOther = false;
                    bool checkoutBySame = true;
                    // AuthorizationJudge returns false on refusal and reports its reasons through
                    // the ref flags. Each reason becomes a property with the value "False".
                    if (!docHelper.AuthorizationJudge(itemJudge.ClassID, itemJudge.ObjectID, isCheckin,
                          ref designStep,
                          ref ifauthorization,
                          ref ifCheckoutByOther,
                          ref checkoutBySame)
                        )
                    {
                        if (!ifCheckoutByOther && checkoutBySame)
                        {
                            itemJudge.PropertiesDic.Add("__IsLocalCheckout__", "False");
                        }
                        if (!ifCheckoutByOther && !checkoutBySame)
                        {
                            itemJudge.PropertiesDic.Add("__IsCheckout__", "False");
                        }
                        if (!ifauthorization)
                        {
                            itemJudge.PropertiesDic.Add("__IsAuthorization__", "False");
                        }
                        if (designStep > 1)
                        {
                            itemJudge.PropertiesDic.Add("__IsDesignState__", "False");
                        }
                        // lockEntities holds every refused entity and later serves as the starting
                        // points of the clearing walk.
                        if (!lockEntities.Contains(itemJudge))
                        {
                            lockEntities.Add(itemJudge);
                        }
                        // This marker stops GetAllChildEntityAndLinks(true, …) and causes refused
                        // deletions to be dropped from deleteArray below.
                        itemJudge.PropertiesDic.Add("__Authorization__", "False");
                        /////提示
                        string strHandle = string.Empty;
                        // The file path is preferred and "name" is the fallback, so the entity
                        // needs one of the two keys.
                        if (itemJudge.PropertiesDic.ContainsKey("__FilePath__"))
                        {
                            strHandle = itemJudge.PropertiesDic["__FilePath__"];
                        }
                        else
                        {
                            strHandle = itemJudge.PropertiesDic["name"];
                        }
                        // files receives the bare path or name before the localized text is
                        // wrapped around it.
                        files.Add(strHandle);
                        //-----
                        if (designStep > 1)
                        {
                            //提示：名称1图纸名称受控或已发放
                            strHandle = JsonConfig.Language.Instance[Englisname] + strHandle + JsonConfig.Language.Instance[Locked_or_released];
                        }
                        else
                        {
                            //提示：名称1图纸名称您无操作权限
                            strHandle = JsonConfig.Language.Instance[EngListname] + strHandle + JsonConfig.Language.Instance[No_operation_privilege];
                        }
                        // One message per refused entity, flagged for checkin, display and log at
                        // the same time.
                        MessageManager.SendMessageToWindow(JsonConfig.Language.Instance[Warning], strHandle, MessageManager.MessageType.DocCheckin | MessageManager.MessageType.Display | MessageManager.MessageType.Log);
                    }
                }
            }

            ///递归找图纸关联的实体
            foreach (IEntityResult firstItemJudge in lockEntities)
            {
                // Except for class 1002, every descendant of a refused entity is collected as
                // something to drop. The walk runs without authorization stops, so it goes through
                // the whole subtree.
                if (firstItemJudge.ClassID != 1002u)
                {
                    GetAllChildEntityAndLinks(false, firstItemJudge, entities, links, ref clearEntities, ref clearLinks);//需要检出的部分
                }
            }
            ///考虑两个或多个图纸之间有相关联关系时的处理情况
            foreach (var itemJudgeT in entities.Where(t => t.PropertiesDic.ContainsKey("__Root__") && t.PropertiesDic["__Root__"] == "yes").ToList())
            {
                // Each root is walked again with authorization stops, and whatever is reachable
                // without passing a refused entity is taken back out of the clear lists. For
                // R→D(refused)→X and R→Y→X, X is first cleared through D and then reclaimed
                // through Y.
                List<IEntityResult> secondClearEntities = new List<IEntityResult>();
                List<ILinkResult> secondClearLinks = new List<ILinkResult>();
                GetAllChildEntityAndLinks(true, itemJudgeT, entities, links, ref secondClearEntities, ref secondClearLinks);//不需要检出的部分
                foreach (IEntityResult item1 in secondClearEntities)
                {
                    if (clearEntities.Contains(item1))
                    {
                        clearEntities.Remove(item1);
                    }
                }
                foreach (ILinkResult item2 in secondClearLinks)
                {
                    if (clearLinks.Contains(item2))
                    {
                        clearLinks.Remove(item2);
                    }
                }
            }
            //考虑删除图纸之间关联关系的时候设计用户无权限进行入库操作，此时会提示
            //图纸与图纸之间关联关系将会解除。
            List<ILinkResult> errorDelArray = new List<ILinkResult>();
            // Decides which pending deletions may stay in deleteArray.
            foreach (ILinkResult itemDel in deleteArray)
            {
                // The role A entity is matched by ObjectID alone, without its class; the first
                // match is used.
                IEntityResult endbRoleEntity = entities.FirstOrDefault(t => t.ObjectID == itemDel.RoleAID);
                if (endbRoleEntity == null)
                {
                    // With no matching entity, a warning is shown and the deletion stays in
                    // deleteArray.
                    MessageManager.SendMessageToWindow(JsonConfig.Language.Instance[Warning], JsonConfig.Language.Instance[EnglisnameId] + itemDel.RoleAID + JsonConfig.Language.Instance[Data_has_the_same_name_file], MessageManager.MessageType.DocCheckin | MessageManager.MessageType.Display | MessageManager.MessageType.Log);
                    continue;
                }
                // A deletion is withdrawn when its role A entity was refused or sits in the
                // cleared subtree.
                if (endbRoleEntity.PropertiesDic.ContainsKey("__Authorization__") && endbRoleEntity.PropertiesDic["__Authorization__"].ToString() == "False")
                {
                    if (!errorDelArray.Contains(itemDel))
                    {
                        errorDelArray.Add(itemDel);
                    }
                }
                if (clearEntities.Contains(endbRoleEntity))
                {
                    if (!errorDelArray.Contains(itemDel))
                    {
                        errorDelArray.Add(itemDel);
                    }
                }
            }
            // Class 1002 entities are never removed by this loop, even when cleared.
            foreach (IEntityResult itemClearEntities in clearEntities)
            {
                if (itemClearEntities.ClassID != 1002u)
                {
                    // Every link pointing into a cleared entity is removed along with the entity.
                    List<ILinkResult> incomingLinks = links.Where(t => t.RoleBRawID == itemClearEntities.RawID).ToList();
                    foreach (ILinkResult itemLink in incomingLinks)
                    {
                        if (itemLink.RoleAClassID == 1002u)
                        {
                            //关联关系时考虑图纸只读时，必须将该实体的入库删除
                            IEntityResult doc = entities.FirstOrDefault(t => t.RawID == itemLink.RoleARawID);
                            // A null lookup fails the Contains check and is skipped.
                            if (entities.Contains(doc))
                            {
                                // A refused class 1002 entity linking into cleared content is
                                // removed from the import, along with its incoming links from
                                // class 1006.
                                if (doc.PropertiesDic.ContainsKey("__Authorization__") && doc.PropertiesDic["__Authorization__"] == "False")
                                {
                                    entities.Remove(doc);
                                    List<ILinkResult> flinks = links.Where(t => t.RoleBRawID == doc.RawID && t.RoleAClassID == 1006u).ToList();
                                    foreach (ILinkResult item in flinks)
                                    {
                                        clearLinks.Add(item);
                                    }
                                }
                            }
                        }
                    }
                    // The incoming links are queued even if they are already in clearLinks; the
                    // removal loop below tolerates repeats.
                    clearLinks.AddRange(incomingLinks);
                    if (entities.Contains(itemClearEntities))
                    {
                        entities.Remove(itemClearEntities);
                    }
                }
            }
            // links is pruned only after every cleared entity is handled, so the lookups above see
            // the full link set.
            foreach (ILinkResult item in clearLinks)
            {
                if (links.Contains(item))
                {
                    links.Remove(item);
                }
            }
            // Withdrawn deletions are removed from the caller's deleteArray in place.
            foreach (ILinkResult item in errorDelArray)
            {
                if (deleteArray.Contains(item))
                {
                    deleteArray.Remove(item);
                }
            }
            return files;
        }

        /// <summary>
        /// 零件入库的权限校验
        /// </summary>
        private static List<string> AuthorizationHandleForPart(bool isCheckin, ref List<IEntityResult> entities, ref List<ILinkResult> links, ref List<ILinkResult> deleteArray)
        {
            // Same language resource keys as the drawing handler, minus the keys for
            // duplicate-name warnings.
            string Englisname = "Englisname";
            string Locked_or_released = "Locked_or_released";
            string EngListname = "EngListname";
            string No_operation_privilege = "No_operation_privilege";
            string Warning = "Tips";
           
            List<string> files = new List<string>();
            // Null entities return an empty list and change nothing.
            if (entities == null)
            {
                return files;
            }
            List<IEntityResult> lockEntities = new List<IEntityResult>();
            //非编辑实体
            List<IEntityResult> lockNoEditEntities = new List<IEntityResult>();
            //需要权限校验的实体
            List<IEntityResult> clearEntities = new List<IEntityResult>();
            List<ILinkResult> clearLinks = new List<ILinkResult>();

            // As in the drawing handler, the checkout list is loaded before the judgments.
            var docHelper = ImportInterface.Instance[string.Empty];
            //获取用户工作区的检出文档.一个用户只能获取这个函数一次.  后续不用调用了
            docHelper.GetCurrentUserCheckoutFiles();
            //遍历判断权限
            foreach (var itemJudge in entities)
            {
                // Entities with an ObjectID of zero or less are skipped.
                if (itemJudge.ObjectID > 0)
                {
                    uint designStep = 0;
                    var ifauthorization = true;
                    var ifCheckoutByOther = false;
                    var checkoutBySame = true;
                    if (!docHelper.AuthorizationJudge(itemJudge.ClassID, itemJudge.ObjectID, isCheckin,
                          ref designStep,
                          ref ifauthorization,
                          ref ifCheckoutByOther,
                          ref checkoutBySame)
                        )
                    {
                        if (!ifCheckoutByOther && checkoutBySame)
                        {
                            itemJudge.PropertiesDic.Add("__IsLocalCheckout__", "False");
                        }
                        if (!ifCheckoutByOther && !checkoutBySame)
                        {
                            itemJudge.PropertiesDic.Add("__IsCheckout__", "False");
                        }
                        if (!ifauthorization)
                        {
                            itemJudge.PropertiesDic.Add("__IsAuthorization__", "False");
                        }
                        if (designStep > 1)
                        {
                            itemJudge.PropertiesDic.Add("__IsDesignState__", "False");
                        }
                        // Refused part-class entities go to lockEntities; other refused entities
                        // go to lockNoEditEntities and are walked differently below.
                        if (FileClassHelper.PartClassId().Contains(itemJudge.ClassID))
                        {
                            if (!lockEntities.Contains(itemJudge))
                            {
                                lockEntities.Add(itemJudge);
                            }
                        }
                        else 
                        { 
                            if (!lockNoEditEntities.Contains(itemJudge))
                            {
                                lockNoEditEntities.Add(itemJudge);
                            }
                        }
                       
                        itemJudge.PropertiesDic.Add("__Authorization__", "False");
                        /////提示
                        string strHandle = string.Empty;
                        // Unlike the drawing handler, an empty path also falls back to "name".
                        if (itemJudge.PropertiesDic.ContainsKey("__FilePath__") && !string.IsNullOrEmpty(itemJudge.PropertiesDic["__FilePath__"]))
                        {
                            strHandle = itemJudge.PropertiesDic["__FilePath__"];
                        }
                        else
                        {
                            strHandle = itemJudge.PropertiesDic["name"];
                        }
                        files.Add(strHandle);
                        //-----
                      
                        if (designStep > 1)
                        {
                            //提示：名称1图纸名称受控或已发放
                            strHandle = JsonConfig.Language.Instance[Englisname] + strHandle + JsonConfig.Language.Instance[Locked_or_released];
                        }
                        else
                        {
                            //提示：名称1图纸名称您无操作权限
                            strHandle = JsonConfig.Language.Instance[EngListname] + strHandle + JsonConfig.Language.Instance[No_operation_privilege];
                        }
                        // One message per refused entity, with the same flags as in the drawing
                        // handler.
                        MessageManager.SendMessageToWindow(JsonConfig.Language.Instance[Warning], strHandle, MessageManager.MessageType.DocCheckin | MessageManager.MessageType.Display | MessageManager.MessageType.Log);
                    }
                }
            }

            ///递归找零件关联的实体
            List<uint> partEntityClassIds = new List<uint>() { 1019u, 55150u };
            foreach (var firstItemJudge in lockEntities)
            {
                // Each locked part's walk starts from 1037 alone, since the walk widens its list.
                List<uint> partLinkClassIds = new List<uint>() { 1037u };
                // Starting from a locked part, only links of the listed classes into part entities
                // are followed; 1068 joins once a child is found.
                GetAllChiledEntityAndLinksForPart(false, firstItemJudge, partLinkClassIds, partEntityClassIds, entities, links, ref clearEntities, ref clearLinks);//需要检出的部分
            }
            foreach (var firstItemJudge in lockNoEditEntities)
            {
                if (firstItemJudge.ClassID != 1002u)
                {
                    // Non-part refused entities, except class 1002, are walked with no class
                    // filter on links or entities.
                    GetAllChiledEntityAndLinksForPart(false, firstItemJudge, null, null, entities, links, ref clearEntities, ref clearLinks);
                }
            }
            ///需要考虑两个零件之间传递的时候，
            ///需要将未检出权限加以处理。
            foreach (var itemJudgeT in entities.Where(t => t.PropertiesDic.ContainsKey("__Root__") && t.PropertiesDic["__Root__"] == "yes").ToList())
            {
                List<IEntityResult> secondClearEntities = new List<IEntityResult>();
                List<ILinkResult> secondClearLinks = new List<ILinkResult>();
                // As in the drawing handler, whatever a root still reaches without passing a
                // refused entity is reclaimed from the clear lists.
                GetAllChildEntityAndLinks(true, itemJudgeT, entities, links, ref secondClearEntities, ref secondClearLinks);//不需要检出的部分
                foreach (var item1 in secondClearEntities)
                {
                    if (clearEntities.Contains(item1))
                    {
                        clearEntities.Remove(item1);
                    }
                }
                foreach (var item2 in secondClearLinks)
                {
                    if (clearLinks.Contains(item2))
                    {
                        clearLinks.Remove(item2);
                    }
                }
            }
            //删除时零件的检出检查或者删除红色的Link
            var errorDelLinks = new List<ILinkResult>();
            foreach (var itemDel in deleteArray)
            {
                // The role A entity is found by ObjectID alone.
                IEntityResult endbRoleEntity = entities.FirstOrDefault(t => t.ObjectID == itemDel.RoleAID);
                if (endbRoleEntity == null)
                {
                    // Unlike the drawing handler, a missing role A entity is skipped without a
                    // message, and the deletion stays.
                    continue;
                }
                // A deletion is withdrawn when its role A entity is refused or cleared.
                if (endbRoleEntity.PropertiesDic.ContainsKey("__Authorization__") && endbRoleEntity.PropertiesDic["__Authorization__"].ToString() == "False")
                {
                    if (!errorDelLinks.Contains(itemDel))
                    {
                        errorDelLinks.Add(itemDel);
                    }
                }
                if (clearEntities.Contains(endbRoleEntity))
                {
                    if (!errorDelLinks.Contains(itemDel))
                    {
                        errorDelLinks.Add(itemDel);
                    }
                }
            }

            foreach (var itemClearEntities in clearEntities)
            {
                // Entities of class 1019 or 55150 are always removable. Any other entity stays
                // while some incoming link from such an entity is not itself cleared.
                bool removable = true;
                if (itemClearEntities.ClassID != 1019u && itemClearEntities.ClassID != 55150u)
                {
                    // For example, if X is linked from part P1, whose link is cleared, and from
                    // P2, whose link is not, X is kept.
                    foreach (ILinkResult dlk in links.Where(t => t.RoleBRawID == itemClearEntities.RawID && t.RoleAClassID == 1019u).ToList())
                    {
                        if (!clearLinks.Contains(dlk))
                        {
                            removable = false;
                        }
                    }
                    foreach (ILinkResult dlk in links.Where(t => t.RoleBRawID == itemClearEntities.RawID && t.RoleAClassID == 55150u).ToList())
                    {
                        if (!clearLinks.Contains(dlk))
                        {
                            removable = false;
                        }
                    }
                    if (removable)
                    {
                        // When a non-part entity is removed, every class 1002 entity linking into
                        // it is removed from the import as well, with no authorization check.
                        List<ILinkResult> drawingLinks = links.Where(t => t.RoleBRawID == itemClearEntities.RawID && t.RoleAClassID == 1002u).ToList();
                        foreach (ILinkResult itemLink in drawingLinks)
                        {
                            IEntityResult itemDoc = entities.FirstOrDefault(t => t.RawID == itemLink.RoleARawID);
                            if (entities.Contains(itemDoc))
                            {
                                entities.Remove(itemDoc);
                            }
                        }
                    }
                }
                // Only removable entities still in the list are removed. Entities that are kept
                // still have their cleared links removed below.
                if (removable && entities.Contains(itemClearEntities))
                {
                    entities.Remove(itemClearEntities);
                }
            }

            // Link removal runs after all entity decisions, because those decisions read
            // clearLinks.
            foreach (ILinkResult item in clearLinks)
            {
                if (links.Contains(item))
                {
                    links.Remove(item);
                }
            }
            // Withdrawn deletions are taken out of the caller's deleteArray.
            foreach (ILinkResult item in errorDelLinks)
            {
                if (deleteArray.Contains(item))
                {
                    deleteArray.Remove(item);
                }
            }

            return files;
        }

        /// <summary>
        /// 递归所有子实体
        /// </summary>
        private static void GetAllChiledEntityAndLinksForPart(bool ifAuthorization, IEntityResult entity, List<uint> linkClassID,List<uint> entityClassID, List<IEntityResult> entities, List<ILinkResult> links, ref List<IEntityResult> entityResults, ref List<ILinkResult> linkResults)
        {
            // A null linkClassID means no filtering at all. Otherwise both the links and the child
            // entities are filtered by class.
            List<ILinkResult> linkList = new List<ILinkResult>();
            if (linkClassID != null)
            {
                // Only outgoing links whose own ClassID is in the list are followed.
                linkList = links.Where(t => t.RoleARawID == entity.RawID && linkClassID.Contains(t.ClassID)).ToList();
            }
            else
            {
                linkList = links.Where(t => t.RoleARawID == entity.RawID).ToList();
            }
            foreach (ILinkResult itemILinkResult in linkList)
            {
                // A link is recorded even when its target is missing or filtered out, so it is
                // still cleared by the caller.
                if (!linkResults.Contains(itemILinkResult))
                {
                    linkResults.Add(itemILinkResult);
                }
                IEntityResult entityResult = null;
                if (linkClassID != null)
                {
                    // With a link filter present, entityClassID must also be non-null, since it is
                    // read here.
                    entityResult = entities.Where(t => t.RawID == itemILinkResult.RoleBRawID && entityClassID.Contains(t.ClassID)).FirstOrDefault();
                }
                else
                {
                    entityResult = entities.Where(t => t.RawID == itemILinkResult.RoleBRawID).FirstOrDefault();
                }
                if (entityResult != null)
                {
                    // Only newly found entities are expanded, which stops the walk on cycles.
                    if (!entityResults.Contains(entityResult))
                    {
                        if (linkClassID != null)
                        {
                            // This adds 1068 to the caller's list, so the rest of this walk
                            // follows 1068 links too.
                            if (!linkClassID.Contains(1068u))
                            {
                                linkClassID.Add(1068u);
                            }
                        }
                        entityResults.Add(entityResult);
                        // The same list objects are passed down, so additions made here are
                        // visible to siblings and to the caller.
                        GetAllChiledEntityAndLinksForPart(ifAuthorization, entityResult, linkClassID,entityClassID, entities, links, ref entityResults, ref linkResults);
                    }
                }
            }
        }
       
        /// <summary>
        /// 获取E9实体对象错误信息
        /// </summary>
        public static string GetEntityErrorMessage(IEntityResult entity)
        {
            string EmptyObject = "Empty_object";
            string strError = string.Empty;
            if (entity == null)
            {
                // A null entity yields the localized "Empty_object" text instead of an error code
                // message.
                return JsonConfig.Language.Instance[EmptyObject];
            }

            // No __ErrorInfo__ key, or a code missing from ErrorInfo, returns an empty string.
            if (entity.PropertiesDic.ContainsKey("__ErrorInfo__"))
            {
                strError = ResultHelper.GetErrorMessage(entity.PropertiesDic["__ErrorInfo__"]);
                if (!string.IsNullOrEmpty(strError))
                {
                    // A known code is prefixed with the entity label from GetEntityNameByClassID.
                    strError = GetEntityNameByClassID(entity) + strError;
                }
            }
            return strError;
        }

        /// <summary>
        /// 获取实体名称
        /// </summary>
        private static string GetEntityNameByClassID(IEntityResult entity)
        {
            //FoldcboDrawing
            string FoldcboDrawing = "FoldcboDrawing";
            //Filese
            string Filese = "Filese";
            //CFilese
            string CFilese = "CFilese";
            //ThreeFiles
            string ThreeFiles = "ThreeFiles";
            //FoldcboPart3DDocument
            string FoldcboPart3DDocument = "FoldcboPart3DDocument";
            // Builds a class label from a language key, followed by the name or RawID in braces. A
            // class 1002 entity named "A1" gives the FoldcboDrawing text followed by "{A1}".
            StringBuilder strbuilder = new StringBuilder();
            // Classes outside these cases get no label, only the braced name or RawID.
            switch (entity.ClassID)
            {
                case 1001u:
                    strbuilder.Append(JsonConfig.Language.Instance[Filese]);
                    break;
                case 1002u:
                    strbuilder.Append(JsonConfig.Language.Instance[FoldcboDrawing]);
                    break;
                case 1003u:
                    strbuilder.Append(JsonConfig.Language.Instance[CFilese]);
                    break;
                case 1004u:
                    strbuilder.Append(JsonConfig.Language.Instance[ThreeFiles]);
                    break;
                case 1019u:
                case 55150u:
                    strbuilder.Append(JsonConfig.Language.Instance[FoldcboPart3DDocument]);
                    break;
            }
            // The name is preferred; the RawID is the fallback when no "name" key exists.
            if (entity.PropertiesDic.ContainsKey("name"))
            {
                strbuilder.Append("{" + entity.PropertiesDic["name"] + "}");
            }
            else
            {
                strbuilder.Append("{" + entity.RawID + "}");
            }
            return strbuilder.ToString();
        }

        /// <summary>
        /// 获取E9关系错误信息
        /// </summary>
        public static string GetLinkErrorMessage(ILinkResult link, List<IEntityResult> entities, IEntityResult target)
        {
            string Relationship = "Relationship";
            string Import_goals_and = "Import_goals_and";
            string and = "and";

            string strError = string.Empty;
            try
            {
                // As for entities, an absent or unknown code gives an empty string.
                if (link.PropertiesDic.ContainsKey("__ErrorInfo__"))
                {
                    strError = ResultHelper.GetErrorMessage(link.PropertiesDic["__ErrorInfo__"]);
                    if (!string.IsNullOrEmpty(strError))
                    {
                        IEntityResult entity1 = entities.Where(t => t.RawID == link.RoleARawID).FirstOrDefault();
                        IEntityResult entity2 = entities.Where(t => t.RawID == link.RoleBRawID).FirstOrDefault();
                        // When both ends are found, the text names both entities. When only role B
                        // is found and role A is the target, the localized target phrase is used.
                        // Otherwise the bare error text is returned.
                        if (entity1 != null && entity2 != null)
                        {
                            strError = GetEntityNameByClassID(entity1) + JsonConfig.Language.Instance[and] + GetEntityNameByClassID(entity2) + JsonConfig.Language.Instance[Relationship] + strError;
                        }
                        else if (entity1 == null && entity2 != null && link.RoleARawID == target.RawID)
                        {
                            strError = JsonConfig.Language.Instance[Import_goals_and] + GetEntityNameByClassID(entity2) + JsonConfig.Language.Instance[Relationship] + strError;
                        }
                    }
                }
                return strError;
            }
            catch (Exception ex)
            {
                // Any exception's message becomes the returned text, so callers always receive a
                // string.
                strError = ex.Message;
                return strError;
            }
        }

        /// <summary>
        /// 错误信息返回
        /// 错误代码转换为对应的错误信息
        /// </summary>
        /// <param name="messageCode">错误代码</param>
        /// <returns>错误信息</returns>
        public static string GetErrorMessage(string messageCode)
        {
            long num;
            string hexCode = string.Empty;
            // The code is parsed as a decimal number and formatted as uppercase hex with at least
            // two digits. "31" becomes "0x1F", and "-1" becomes "0xFFFFFFFFFFFFFFFF".
            if (long.TryParse(messageCode, out num))
            {
                hexCode = string.Format("0x{0:X2}", num);
            }
            // This one code always yields an empty message, even if ErrorInfo lists it; the first
            // access to ErrorInfo loads the config.
            if (!hexCode.Equals("0x85040023") && ErrorInfo.ContainsKey(hexCode))
            {
                return ErrorInfo[hexCode];
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 获取返回的错误信息   记录实体错误信息和关系错误信息
        /// </summary>
        /// <param name="json">json字符串</param>
        public static string GetAllErrorMessage(string json)
        {
            // Works on fresh lists, so the caller's data is untouched. Items removed by ParseJson,
            // such as target duplicates and cyclic or self links, are not reported.
            StringBuilder strAllError = new StringBuilder();
            IEntityResult target = null;
            IEntityResult matchRange = null;
            List<IEntityResult> entities = new List<IEntityResult>();
            List<ILinkResult> links = new List<ILinkResult>();
            target = ParseJson(json, ref matchRange, ref entities, ref links);
            // A payload without Target reports nothing, even if its objects carry error codes.
            if (target == null)
            {
                return string.Empty;
            }

            string strError = string.Empty;
            // Entity messages come first and link messages follow, one per line.
            foreach (IEntityResult item in entities)
            {
                strError = GetEntityErrorMessage(item);
                if (!string.IsNullOrEmpty(strError))
                {
                    strAllError.AppendLine(strError);
                }
            }
            strError = string.Empty;
            foreach (ILinkResult link in links)
            {
                strError = GetLinkErrorMessage(link, entities, target);
                if (!string.IsNullOrEmpty(strError))
                {
                    strAllError.AppendLine(strError);
                }
            }
            return strAllError.ToString();
        }

        /// <summary>
        /// 获取返回的安全性错误信息
        /// </summary>
        /// <param name="json">json字符串</param>
        public static string GetSecurityMessage(string json)
        {
            // Same parse-and-collect pattern as GetAllErrorMessage, but it reads __Security__
            // flags instead of error codes.
            StringBuilder strAllError = new StringBuilder();
            IEntityResult target = null;
            IEntityResult matchRange = null;
            List<IEntityResult> entities = new List<IEntityResult>();
            List<ILinkResult> links = new List<ILinkResult>();
            target = ParseJson(json, ref matchRange, ref entities, ref links);
            if (target == null)
            {
                return string.Empty;
            }

            string strError = string.Empty;
            // Entities are reported before links, each message on its own line.
            foreach (IEntityResult item in entities)
            {
                strError = GetEntitySecurityMessage(item);
                if (!string.IsNullOrEmpty(strError))
                {
                    strAllError.AppendLine(strError);
                }
            }
            strError = string.Empty;
            foreach (ILinkResult link in links)
            {
                strError = GetLinkSecurityMessage(link, entities, target);
                if (!string.IsNullOrEmpty(strError))
                {
                    strAllError.AppendLine(strError);
                }
            }
            return strAllError.ToString();
        }

        /// <summary>
        /// 获取E9实体对象及其子实体和关系的安全性错误信息
        /// </summary>
        public static string GetEntitySecurityMessage(IEntityResult entity)
        {
            string Yes = "Yes";
            string No_authority = "No_authority";
            string strError = string.Empty;
            // The comparison ignores case, so "false" and "FALSE" count. Unlike
            // GetEntityErrorMessage, a null entity is not handled here.
            if (entity.PropertiesDic.ContainsKey("__Security__") && entity.PropertiesDic["__Security__"].Equals("False", StringComparison.OrdinalIgnoreCase))
            {
                // The text is the localized "Yes" prefix, then the entity label, then the
                // "No_authority" text.
                strError = JsonConfig.Language.Instance[Yes] + GetEntityNameByClassID(entity) + JsonConfig.Language.Instance[No_authority];
            }
            return strError;
        }

        /// <summary>
        /// 获取E9关系的安全性错误信息
        /// </summary>
        public static string GetLinkSecurityMessage(ILinkResult link, List<IEntityResult> entities, IEntityResult target)
        {
            string Check_authorization_exceptions = "Check_authorization_exceptions";
            string Relationshipsnot = "Relationshipsnot";
            string and = "and";
            string Import_goals_and = "Import_goals_and";
            try
            {
                string strError = string.Empty;
                // Only links flagged "False", in any case, produce text.
                if (link.PropertiesDic.ContainsKey("__Security__") && link.PropertiesDic["__Security__"].Equals("False", StringComparison.OrdinalIgnoreCase))
                {
                    IEntityResult entity1 = entities.Where(t => t.RawID == link.RoleARawID).FirstOrDefault();
                    IEntityResult entity2 = entities.Where(t => t.RawID == link.RoleBRawID).FirstOrDefault();
                    // Same endpoint rules as GetLinkErrorMessage: both ends named, or the target
                    // phrase when only role B is found and role A is the target.
                    if (entity1 != null && entity2 != null)
                    {
                        strError = GetEntityNameByClassID(entity1) + JsonConfig.Language.Instance[and] + GetEntityNameByClassID(entity2) + JsonConfig.Language.Instance[Relationshipsnot];
                    }
                    else if (entity1 == null && entity2 != null && link.RoleARawID == target.RawID)
                    {
                        strError = JsonConfig.Language.Instance[Import_goals_and] + GetEntityNameByClassID(entity2) + JsonConfig.Language.Instance[Relationshipsnot];
                    }
                }
                return strError;
            }
            catch (Exception)
            {
                // Any exception yields the localized "Check_authorization_exceptions" text instead
                // of a message.
                return JsonConfig.Language.Instance[Check_authorization_exceptions];
            }
        }
    }
}
