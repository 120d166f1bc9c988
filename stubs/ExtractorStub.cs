// Stand-in for a CAD extractor plug-in (the real ones drive a CAD system): for each file of the
// ExtractPatameter it writes a Node with the type and template it was given and what it reads from
// the file itself (name, extension, size), saves that XML beside the file and reports it as "path;true".
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Newtonsoft.Json.Linq;
using SYDATO.Import.Common;

namespace SYDATO.Import.Stubs
{
    public class ExtractorStub
    {
        public void Extract(string parameter, out string xml, out string structuralFiles)
        {
            XmlDocument all = new XmlDocument();
            all.AppendChild(all.CreateElement("Nodes"));
            List<string> saved = new List<string>();
            foreach (JToken file in JObject.Parse(parameter)["Files"])
            {
                XmlDocument one = new XmlDocument();
                one.AppendChild(one.CreateElement("Nodes"));
                one.DocumentElement.AppendChild(CreateNode(one, file));
                string xmlFile = (string)file["FileName"] + ".xml";
                one.Save(xmlFile);
                saved.Add(xmlFile + ";true");
                all.DocumentElement.AppendChild(all.ImportNode(one.DocumentElement.FirstChild, true));
            }
            xml = all.OuterXml;
            structuralFiles = string.Join("||", saved);
        }

        private static XmlElement CreateNode(XmlDocument doc, JToken file)
        {
            string fileName = (string)file["FileName"];
            FileInfo fi = new FileInfo(fileName);
            XmlElement node = doc.CreateElement("Node");
            node.SetAttribute("FileName", fileName);
            node.SetAttribute("DocumentType", ImportHelper.GetMetaname(fileName));
            node.SetAttribute("ConfigName", string.Empty);
            node.SetAttribute("ChildFile", string.Empty);
            node.SetAttribute("FileType", (string)file["FileType"]);
            node.SetAttribute("TemplateName", (string)file["TemplateName"]);
            XmlElement properties = doc.CreateElement("Properties");
            node.AppendChild(properties);
            string[,] values = { { "name", fi.Name }, { "FileExt", fi.Extension.TrimStart('.') }, { "Size", fi.Length.ToString() } };
            for (int i = 0; i < values.GetLength(0); i++)
            {
                XmlElement p = doc.CreateElement("P");
                p.SetAttribute("n", values[i, 0]);
                p.SetAttribute("v", values[i, 1]);
                properties.AppendChild(p);
            }
            return node;
        }
    }
}
