// Stand-in for the synthesizer plug-in: turns the structure XML into an entity per node (ClassID from
// the vault by DocumentType) and a link per Node2Node, as result JSON.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using SYDATO.Import.Common;
using SYDATO.Import.Interface;

namespace SYDATO.Import.Stubs
{
    public class SynthesizerStub : ICxSynthesize
    {
        public void Synthesize(string parameter, out string json)
        {
            JObject jo = JObject.Parse(parameter);
            ImportContextClass context = jo["Context"].ToObject<ImportContextClass>();
            string idDir = JsonConfig.jsonbase.GetEapCommAppCfgDIR("Extract/Config/" + context.GetMethodName(), context.GetMethodName() + "Config.json", context.GetAppName());
            json = Work(context, new string[] { (string)jo["XmlResult"] },
                JsonHelper.ReadFromFile<string[]>(idDir, context.GetAppName(), context.GetMethodName(), "entity"),
                JsonHelper.ReadFromFile<string[]>(idDir, context.GetAppName(), context.GetMethodName(), "link"));
        }

        public string Work(IImportContext context, string[] xmlNodes, string[] entityNames, string[] linkNames)
        {
            List<NodeResult> nodes = null;
            List<Node2Node> links = null;
            XmlHelper.SplitNodes(context, xmlNodes, ref nodes, ref links);
            return ToJson(context, nodes ?? new List<NodeResult>(), links ?? new List<Node2Node>(), entityNames, linkNames);
        }

        public string WorkSimpleJson(IImportContext context, string jsonStr, string[] entityNames, string[] linkNames)
        {
            List<NodeResult> nodes = new List<NodeResult>();
            List<Node2Node> links = new List<Node2Node>();
            XmlHelper.CreateSimpleNodes(context, jsonStr, ref nodes, ref links);
            return ToJson(context, nodes, links, entityNames, linkNames);
        }

        private static string ToJson(IImportContext context, List<NodeResult> nodes, List<Node2Node> n2ns, string[] entityNames, string[] linkNames)
        {
            ImportContextClass target = (ImportContextClass)context;
            IEAPDocmentHelper vault = ImportInterface.Instance.get_EAPDocmentHelper("");
            Dictionary<string, IEntityResult> entities = new Dictionary<string, IEntityResult>();
            foreach (NodeResult node in nodes.Where(n => entityNames.Contains(n.Properties["DocumentType"], StringComparer.OrdinalIgnoreCase)))
            {
                IEntityResult entity = ResultHelper.CreateTempEntityResult(node.GUID, vault.GetClassIDByClassName(node.Properties["DocumentType"]), -1);
                foreach (KeyValuePair<string, string> p in node.Properties)
                {
                    entity.PropertiesDic[p.Key] = p.Value;
                }
                entity.PropertiesDic["__FilePath__"] = node.Properties["FileName"];
                entities.Add(node.GUID, entity);
            }
            IEntityResult root = ResultHelper.CreateTempEntityResult(target.RawId, target.ClassID, target.ObjectID);
            List<ILinkResult> links = new List<ILinkResult>();
            foreach (Node2Node n2n in n2ns.Where(l => entities.ContainsKey(l.GUIDB) && (l.GUIDA == "0" || entities.ContainsKey(l.GUIDA))))
            {
                ILinkResult link = ResultHelper.NewLinkResult(n2n.GUIDA == "0" ? root : entities[n2n.GUIDA], entities[n2n.GUIDB], vault.GetClassIDByClassName(linkNames[0]));
                foreach (KeyValuePair<string, string> p in n2n.Properties)
                {
                    link.PropertiesDic[p.Key] = p.Value;
                }
                links.Add(link);
            }
            return ResultHelper.ConvertResult2Json(target.RawId, target.ClassID, target.ObjectID, entities.Values.ToArray(), links.ToArray(), null, false);
        }
    }
}
