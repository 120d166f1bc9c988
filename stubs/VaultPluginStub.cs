// Stand-in for the validate and save plug-ins, which run against the vault server: validate gives
// the entities the ObjectIDs of the vault's stored objects of the same name; save stores the new
// objects in the vault stand-in's data (in memory) and gives them ObjectIDs.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using SYDATO.Import.Common;

namespace SYDATO.Import.Stubs
{
    public class VaultPluginStub
    {
        public void Validate(string rule, string data, out string result, out string error)
        {
            result = Apply(data, false);
            error = string.Empty;
        }

        public void Save(string rule, string data, out string result, out string error)
        {
            result = Apply(data, true);
            error = string.Empty;
        }

        private static string Apply(string data, bool store)
        {
            VaultStub vault = (VaultStub)ImportInterface.Instance.get_EAPDocmentHelper("");
            IEntityResult matchRange = null;
            List<IEntityResult> entities = new List<IEntityResult>();
            List<ILinkResult> links = new List<ILinkResult>();
            IEntityResult target = ResultHelper.ParseJson(data, ref matchRange, ref entities, ref links);
            Dictionary<string, int> ids = new Dictionary<string, int>();
            foreach (IEntityResult entity in entities)
            {
                string name;
                entity.PropertiesDic.TryGetValue("name", out name);
                JObject stored = name == null ? null : vault.FindByName(name);
                if (stored != null)
                {
                    entity.ObjectID = (int)stored["ObjectID"];
                }
                else if (store && entity.ObjectID < 0)
                {
                    entity.ObjectID = vault.Store(entity.ClassID, name);
                }
                ids[entity.RawID] = entity.ObjectID;
            }
            foreach (ILinkResult link in links)
            {
                if (ids.ContainsKey(link.RoleARawID))
                {
                    link.RoleAID = ids[link.RoleARawID];
                }
                if (ids.ContainsKey(link.RoleBRawID))
                {
                    link.RoleBID = ids[link.RoleBRawID];
                }
                if (store && link.ObjectID < 0)
                {
                    link.ObjectID = vault.Store(link.ClassID, link.RawID);
                }
            }
            return ResultHelper.ConvertResult2Json(target.RawID, target.ClassID, target.ObjectID, entities.ToArray(), links.ToArray(), null, false);
        }
    }
}
