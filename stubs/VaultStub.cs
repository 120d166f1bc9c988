// Stand-in for the PLM vault that the host hands in through ImportInterface: class names and IDs,
// stored objects with their files, design step, rights and check-outs, read from a JSON data file.
// Objects saved during a run are kept in memory only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Newtonsoft.Json.Linq;
using SYDATO.Import.Common;
using SYDATO.Import.Interface;

namespace SYDATO.Import.Stubs
{
    public class VaultStub : IEAPDocmentHelper, IStructuralFileHelper, IEntityResultHelper, ILinkResultHelper
    {
        private readonly string dataFolder;
        private readonly string user;
        private readonly Dictionary<string, uint> classes;
        private readonly List<JObject> objects;
        private List<int> checkedOutByUser = new List<int>();

        public VaultStub(string dataFile)
        {
            JObject data = JObject.Parse(File.ReadAllText(dataFile));
            dataFolder = Path.GetDirectoryName(Path.GetFullPath(dataFile));
            user = (string)data["User"];
            classes = new Dictionary<string, uint>(data["Classes"].ToObject<Dictionary<string, uint>>(), StringComparer.OrdinalIgnoreCase);
            objects = data["Objects"].Children<JObject>().ToList();
        }

        public uint GetClassIDByClassName(string className)
        {
            uint id;
            return classes.TryGetValue(className, out id) ? id : 0;
        }

        public JObject FindByName(string name)
        {
            return objects.FirstOrDefault(o => string.Equals((string)o["Name"], name, StringComparison.OrdinalIgnoreCase));
        }

        private JObject Find(int objectId)
        {
            return objects.FirstOrDefault(o => (int)o["ObjectID"] == objectId);
        }

        /// <summary>
        /// Stores a new object and gives its ObjectID.
        /// </summary>
        public int Store(uint classId, string name)
        {
            int id = objects.Max(o => (int)o["ObjectID"]) + 1;
            objects.Add(new JObject { ["ObjectID"] = id, ["ClassID"] = classId, ["Name"] = name, ["DesignStep"] = 1 });
            return id;
        }

        private string CopyFile(JObject stored, string downDir)
        {
            string source = Path.Combine(dataFolder, (string)stored["File"]);
            string target = Path.Combine(downDir, Path.GetFileName(source));
            File.Copy(source, target, true);
            return target;
        }

        public void DownDocfile(int objid, uint classid, string downDir)
        {
            CopyFile(Find(objid), downDir);
        }

        public int GetFilesFromValutWithContext(IImportContext context, List<string> filetypes, List<string> filenames, List<string> templatenames, List<object> fileobjs, out string xmlResult)
        {
            List<string> fetched = new List<string>();
            foreach (object fileobj in fileobjs)
            {
                JObject stored = Find(Convert.ToInt32(fileobj));
                if (stored == null || stored["File"] == null)
                {
                    xmlResult = string.Empty;
                    return -1;
                }
                fetched.Add(CopyFile(stored, CommonString.TempImportDir));
            }
            AddFiles(fetched, filetypes, filenames, templatenames);
            xmlResult = string.Join("||", fetched);
            return 0;
        }

        /// <summary>
        /// Brings each object's structure file and the stored files its ChildFile attributes name,
        /// at every level; 1 when a named child is not in the vault.
        /// </summary>
        public int GetStructuralFilesFromValut(IImportContext context, List<string> filetypes, List<string> filenames, List<string> templatenames, List<object> fileobjs, out string xmlResult)
        {
            int ret = 0;
            List<string> fetched = new List<string>();
            foreach (object fileobj in fileobjs)
            {
                string xml = CopyFile(Find(Convert.ToInt32(fileobj)), CommonString.TempImportDir);
                fetched.Add(xml);
                WalkChildFiles(xml, child =>
                {
                    JObject stored = FindByName(Path.GetFileName(child));
                    if (stored == null)
                    {
                        ret = 1;
                        return null;
                    }
                    return CopyFile(stored, CommonString.TempImportDir);
                });
            }
            AddFiles(fetched, filetypes, filenames, templatenames);
            xmlResult = string.Join("||", fetched);
            return ret;
        }

        /// <summary>
        /// A structure file's type is its own path, so that Import2 drops it from the types with it.
        /// </summary>
        private static void AddFiles(List<string> fetched, List<string> filetypes, List<string> filenames, List<string> templatenames)
        {
            foreach (string file in fetched)
            {
                filenames.Add(file);
                filetypes.Add(Path.GetExtension(file).ToLower() == ".xml" ? file : ImportHelper.MatchFileTypeByFileName(file));
                templatenames.Add(string.Empty);
            }
        }

        private static IEnumerable<string> ChildFiles(string structureFile)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(structureFile);
            foreach (XmlElement node in doc.SelectNodes("//Node"))
            {
                foreach (string child in node.GetAttribute("ChildFile").Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    yield return child;
                }
            }
        }

        /// <summary>
        /// Follows the ChildFile names from the structure file through every level, each name once so
        /// that a cycle ends; open gives a child's path to read on, or null where it is missing.
        /// </summary>
        private static void WalkChildFiles(string structureFile, Func<string, string> open)
        {
            HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { Path.GetFileName(structureFile) };
            Queue<string> files = new Queue<string>(new[] { structureFile });
            while (files.Count > 0)
            {
                foreach (string child in ChildFiles(files.Dequeue()))
                {
                    string path = seen.Add(Path.GetFileName(child)) ? open(child) : null;
                    if (path != null)
                    {
                        files.Enqueue(path);
                    }
                }
            }
        }

        public bool CheckChildStructuralFileExist(string fileName, string rootFileName, ref List<string> missingFiles)
        {
            List<string> missing = new List<string>();
            WalkChildFiles(fileName, child =>
            {
                string path = Path.Combine(Path.GetDirectoryName(rootFileName), child);
                if (File.Exists(path))
                {
                    return path;
                }
                missing.Add(child);
                return null;
            });
            missingFiles.AddRange(missing);
            return missing.Count == 0;
        }

        public void GetCurrentUserCheckoutFiles()
        {
            checkedOutByUser = objects.Where(o => (string)o["CheckedOutBy"] == user).Select(o => (int)o["ObjectID"]).ToList();
        }

        public bool AuthorizationJudge(uint classId, int objectId, bool isCheckin, ref uint designStep, ref bool ifauthorization, ref bool ifCheckoutByOther, ref bool checkoutBySame)
        {
            JObject stored = Find(objectId);
            string checkedOutBy = (string)stored["CheckedOutBy"] ?? string.Empty;
            designStep = (uint)stored["DesignStep"];
            ifauthorization = stored["Rights"] != null && stored["Rights"].Values<string>().Contains(user);
            ifCheckoutByOther = checkedOutBy != string.Empty && checkedOutBy != user;
            checkoutBySame = checkedOutByUser.Contains(objectId);
            return ifauthorization && designStep <= 1 && !ifCheckoutByOther && (!isCheckin || checkoutBySame);
        }

        public Dictionary<string, object> GetProperties(uint classId, Dictionary<string, string> properties)
        {
            return properties == null ? new Dictionary<string, object>() : properties.ToDictionary(p => p.Key, p => (object)p.Value);
        }
    }
}
