/*
 * Checks how structure XML strings become a flat node list plus parent-child links. It also checks
 * how targets in a JSON drawing configuration become nodes, and how XML files are merged, fetched
 * from the stored object list and written. Node identity is shown through GUIDs: facts map GUIDs
 * back to file names and compare links as "parent>child" strings, with the root parent written as
 * "0". File cases work inside a fresh directory from Host.NewDir.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using SYDATO.Import.Common;
using Xunit;

/// <summary>
/// Jobs 11 and 12: structure XML to nodes and links, and the XML files.
/// </summary>
public class XmlTests
{
    [Fact]
    public void SplitNodesMergesOneFileUnderTwoParentsAndPassesTitleValuesDown()
    {
        ImportContextClass context = Host.Start();
        // part.sldprt is placed both directly under a.dwg and under sub.sldasm.
        string part = "<Node FileName=\"part.sldprt\" DocumentType=\"3DDocument\" ConfigName=\"\"><Properties><P n=\"name\" v=\"part\"/></Properties></Node>";
        string xml = "<Nodes><Node FileName=\"a.dwg\" DocumentType=\"Drawing\" ConfigName=\"\"><Properties><P n=\"项目名称\" v=\"泵\"/></Properties><Relations>" + part +
            "<Node FileName=\"sub.sldasm\" DocumentType=\"3DDocument\" ConfigName=\"\"><Relations>" + part + "</Relations></Node></Relations></Node></Nodes>";
        List<NodeResult> nodes = null;
        List<Node2Node> links = null;

        // nodes and links start null, and SplitNodes fills them through ref.
        XmlHelper.SplitNodes(context, new[] { xml }, ref nodes, ref links);

        Dictionary<string, string> byGuid = nodes.ToDictionary(n => n.GUID, n => n.Properties["FileName"]);
        NodeResult partNode = nodes.Single(n => n.Properties["FileName"] == "part.sldprt");
        // The repeated file becomes one node, which gives three nodes and four links: the root
        // link, a.dwg to sub.sldasm, and part.sldprt under both of its parents.
        Assert.Equal(3, nodes.Count);
        Assert.Equal(new[] { "0>a.dwg", "a.dwg>part.sldprt", "a.dwg>sub.sldasm", "sub.sldasm>part.sldprt" },
            links.Select(l => (l.GUIDA == "0" ? "0" : byGuid[l.GUIDA]) + ">" + byGuid[l.GUIDB]).OrderBy(s => s));
        // The value set on a.dwg reaches part.sldprt, carried down from the top node.
        Assert.Equal("泵", partNode.Properties["项目名称"]);
        Assert.Equal("I0000L0001", partNode.Properties["iLEVEL"]);
    }

    [Fact]
    public void SplitNodesLinksAModelFirstMadeUnderADrawingUnderTheNextDrawingToo()
    {
        ImportContextClass context = Host.Start();
        // The model carries ParentIs2D "true" and is placed under each of two drawings.
        string model = "<Relations><Node FileName=\"p3.sldprt\" DocumentType=\"3DDocument\" ConfigName=\"\"><Properties><P n=\"ParentIs2D\" v=\"true\"/></Properties></Node></Relations>";
        string xml = "<Nodes><Node FileName=\"d1.dwg\" DocumentType=\"Drawing\" ConfigName=\"\">" + model + "</Node><Node FileName=\"d2.dwg\" DocumentType=\"Drawing\" ConfigName=\"\">" + model + "</Node></Nodes>";
        List<NodeResult> nodes = null;
        List<Node2Node> links = null;

        XmlHelper.SplitNodes(context, new[] { xml }, ref nodes, ref links);

        Dictionary<string, string> byGuid = nodes.ToDictionary(n => n.GUID, n => n.Properties["FileName"]);
        // Apart from the root links, p3 is linked under d1 and d2, not only under the drawing
        // where it first appears.
        Assert.Equal(new[] { "d1.dwg>p3.sldprt", "d2.dwg>p3.sldprt" }, links.Where(l => l.GUIDA != "0").Select(l => byGuid[l.GUIDA] + ">" + byGuid[l.GUIDB]).OrderBy(s => s));
    }

    [Fact]
    public void CreateSimpleNodesTypesTargetsFromTheDrawingConfig()
    {
        ImportContextClass context = Host.Start();
        // App file type "5" selects the drawing configuration that types the targets.
        context.SetAppFileType("5");
        // The third target repeats the first target's 3D path and has no 2D names.
        string json = "{\"targets\":[" +
            "{\"partObjid\":-1,\"documentObjid\":-1,\"doc3dName\":\"/x/a.sldprt\",\"doc2dName\":\"a.slddrw\",\"doc2dFullName\":\"/x/a.slddrw\"}," +
            "{\"partObjid\":3,\"partClassid\":1019,\"documentObjid\":4,\"documentClassid\":1004,\"doc3dName\":\"/x/b.slddrw\",\"doc2dName\":\"b\",\"doc2dFullName\":\"/x/b\"}," +
            "{\"partObjid\":-1,\"documentObjid\":-1,\"doc3dName\":\"/x/a.sldprt\"}]}";
        List<NodeResult> nodes = new List<NodeResult>();
        List<Node2Node> links = new List<Node2Node>();

        XmlHelper.CreateSimpleNodes(context, json, ref nodes, ref links);

        // Three targets give two nodes, typed "3DDocument" and "drawing" in that order, and the
        // repeated third target adds none.
        Assert.Equal(new[] { "3DDocument", "drawing" }, nodes.Select(n => n.Properties["DocumentType"]));
        // partobjid is written only when a part object id is given; -1 leaves the key out.
        Assert.False(nodes[0].Properties.ContainsKey("partobjid"));
        Assert.Equal("3", nodes[1].Properties["partobjid"]);
    }

    static string NodeFile(string dir, string name, string config, string revision)
    {
        // A null config leaves out the *ConfigName property entirely.
        string props = (config == null ? "" : "<P n=\"*ConfigName\" v=\"" + config + "\"/>") + "<P n=\"Revision\" v=\"" + revision + "\"/>";
        return Host.WriteFile(dir, name, "<Nodes><Node FileName=\"a.prt\"><Properties>" + props + "</Properties></Node></Nodes>");
    }

    [Fact]
    public void CombineXmlNodeReplacesOnlyNodesWhoseConfigurationAndKeysAgree()
    {
        Host.Start();
        string dir = Host.NewDir();
        string target = NodeFile(dir, "t.xml", "Default", "A");

        // CombineXmlNode takes the path by ref and may replace it, so each case starts from its
        // own copy of the target path.
        string same = target, otherConfig = target, noConfig = target, otherRevision = target;
        bool replaced = XmlTool.CombineXmlNode(ref same, NodeFile(dir, "n1.xml", "Default", "A"));

        // With the same config and revision the node is replaced, and the ref string now holds XML
        // containing "<Nodes>".
        Assert.True(replaced);
        Assert.Contains("<Nodes>", same);
        // A different config, a missing config and a different revision each prevent the
        // replacement.
        Assert.False(XmlTool.CombineXmlNode(ref otherConfig, NodeFile(dir, "n2.xml", "Large", "A")));
        Assert.False(XmlTool.CombineXmlNode(ref noConfig, NodeFile(dir, "n3.xml", null, "A")));
        Assert.False(XmlTool.CombineXmlNode(ref otherRevision, NodeFile(dir, "n4.xml", "Default", "B")));
    }

    [Fact]
    public void ExtractXmlIsFetchedFromTheVaultAndWritten()
    {
        string dir = Host.NewDir();
        Host.WriteFile(dir, "stored.xml", "<Nodes/>");
        // Host.Start receives a JSON list of stored objects, here a single object 301 of class
        // 1001 whose file is stored.xml.
        Host.Start("[{ \"ObjectID\": 301, \"ClassID\": 1001, \"Name\": \"stored.xml\", \"File\": \"" + Path.Combine(dir, "stored.xml") + "\" }]");
        string written = Path.Combine(dir, "out.xml");

        // GetExtractXml copies the stored file into TempImportDir under its own name.
        XmlTool.GetExtractXml(1001, 301);
        XmlTool.WriteExtractXml(written, "<Nodes><Node/></Nodes>");

        Assert.Equal("<Nodes/>", File.ReadAllText(Path.Combine(CommonString.TempImportDir, "stored.xml")));
        Assert.Equal("<Nodes><Node/></Nodes>", File.ReadAllText(written));
    }

    [Fact]
    public void ExtractResultToElementWritesTheTreeAndANullValueAsEmpty()
    {
        ExtractResult root = new ExtractResult("/x/a.sldasm", "Default", "5", "Assembly", "3DDocument");
        root.Properties = new Dictionary<string, string> { { "name", "a" } };
        ExtractResult unset = new ExtractResult("/x/b.sldprt", "", "5", "Part", "3DDocument") { Properties = new Dictionary<string, string> { { "v", null } } };
        root.Children = new List<ExtractResult> { new ExtractResult("/x/c.sldprt", "", "5", "Part", "3DDocument"), unset };

        // ToElement writes properties as Property elements with name and value attributes, and
        // writes children as Node elements under Relations in list order.
        XmlElement element = root.ToElement(new XmlDocument());

        Assert.Equal("a", element.SelectSingleNode("Properties/Property[@name='name']/@value").Value);
        Assert.Equal(new[] { "/x/c.sldprt", "/x/b.sldprt" }, element.SelectNodes("Relations/Node/@FileName").Cast<XmlNode>().Select(n => n.Value));
        // The null value of v is written as an empty value attribute.
        Assert.Equal("", element.SelectSingleNode("Relations/Node/Properties/Property[@name='v']/@value").Value);
    }
}
