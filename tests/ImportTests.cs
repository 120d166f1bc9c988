/*
 * Drives ImportHelper's import, structure-merge, validate and save calls against the vault that
 * Host.Start builds from JSON, then inspects the returned JSON by object name. Import takes
 * parallel arrays of file types, paths and templates; Import2 also takes vault object IDs whose
 * stored files are structure XML to merge. Validate and Save consume JSON that an import produced,
 * so each of those tests imports first.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using SYDATO.Import.Common;
using SYDATO.Import.Stubs;
using Xunit;

/// <summary>
/// Jobs 1 to 5: import, import from the vault, validate, save and the configured synthesizer.
/// </summary>
public class ImportTests
{
    /// <summary>
    /// Returns the first entry of the "Objs" array whose name matches, or null when none does, so
    /// NotNull checks presence.
    /// </summary>
    static JObject Obj(string json, string name)
    {
        return JObject.Parse(json)["Objs"].Children<JObject>().FirstOrDefault(o => (string)o["name"] == name);
    }

    [Fact]
    public void ImportExtractsAndSynthesizesAnEntityPerFile()
    {
        ImportContextClass context = Host.Start();
        string dir = Host.NewDir();
        string[] files = { Host.WriteFile(dir, "bracket.dwg", "drawing"), Host.WriteFile(dir, "shaft.sldprt", "part") };
        // Types come from the extension table: "3" for .dwg and "5" for .sldprt, as asserted
        // below.
        string[] types = files.Select(ImportHelper.MatchFileTypeByFileName).ToArray();
        object back;

        // The "提取工程图" option makes Import record each drawing under its path plus ".xml" in
        // StructuralFile with "true".
        string json = ImportHelper.Instance.Import(context, types, files, new string[2], new string[] { "提取工程图" }, out back);

        Assert.Equal(new[] { "3", "5" }, types);
        // Class IDs follow the Classes map in vault.json: 1002 for Drawing and 1004 for
        // 3DDocument.
        Assert.Equal(1002, (int)Obj(json, "bracket.dwg")["ClassID"]);
        Assert.Equal(1004, (int)Obj(json, "shaft.sldprt")["ClassID"]);
        Assert.Equal("true", context.StructuralFile[files[0] + ".xml"]);
    }

    [Fact]
    public void Import2MergesAStructureFileAndTheChildFileItNames()
    {
        string dir = Host.NewDir();
        string child = Host.WriteFile(dir, "child.xml", "<Nodes><Node FileName=\"gear.sldprt\" DocumentType=\"3DDocument\" ConfigName=\"\" ChildFile=\"\"><Properties><P n=\"name\" v=\"gear.sldprt\"/></Properties></Node></Nodes>");
        Host.WriteFile(dir, "top.xml", "<Nodes><Node FileName=\"box.sldasm\" DocumentType=\"3DDocument\" ConfigName=\"\" ChildFile=\"" + child + "\"><Properties><P n=\"name\" v=\"box.sldasm\"/></Properties></Node></Nodes>");
        // Object 201's File points at top.xml, whose node names child.xml by absolute path in
        // ChildFile.
        ImportContextClass context = Host.Start("[{ \"ObjectID\": 201, \"ClassID\": 1001, \"Name\": \"top.xml\", \"File\": \"" + Path.Combine(dir, "top.xml") + "\" }]");
        object back;

        // No files are passed, only object ID 201, so both nodes reach the JSON solely through the
        // stored file and its child reference.
        string json = ImportHelper.Instance.Import2(context, new List<string>(), new List<string>(), new List<string>(), new List<object> { 201 }, new string[0], out back);

        Assert.NotNull(Obj(json, "box.sldasm"));
        Assert.NotNull(Obj(json, "gear.sldprt"));
    }

    [Fact]
    public void Import2InStructureOnlyModeFindsChildFilesBesideTheParent()
    {
        string dir = Host.NewDir();
        Host.WriteFile(dir, "wheel2.xml", "<Nodes><Node FileName=\"hub.sldprt\" DocumentType=\"3DDocument\" ConfigName=\"\" ChildFile=\"\"><Properties><P n=\"name\" v=\"hub.sldprt\"/></Properties></Node></Nodes>");
        // Here ChildFile names are bare file names, found in the parent's folder in structure-only
        // mode; top2 lists two children joined by "||".
        Host.WriteFile(dir, "child2.xml", "<Nodes><Node FileName=\"pin.sldprt\" DocumentType=\"3DDocument\" ConfigName=\"\" ChildFile=\"wheel2.xml\"><Properties><P n=\"name\" v=\"pin.sldprt\"/></Properties><Relations><Node FileName=\"hub.sldprt\" DocumentType=\"3DDocument\" ConfigName=\"\" ChildFile=\"\"><Properties><P n=\"name\" v=\"hub.sldprt\"/></Properties></Node></Relations></Node></Nodes>");
        Host.WriteFile(dir, "side2.xml", "<Nodes><Node FileName=\"side.sldasm\" DocumentType=\"3DDocument\" ConfigName=\"\" ChildFile=\"wheel2.xml\"><Properties><P n=\"name\" v=\"side.sldasm\"/></Properties><Relations><Node FileName=\"hub.sldprt\" DocumentType=\"3DDocument\" ConfigName=\"\" ChildFile=\"\"><Properties><P n=\"name\" v=\"hub.sldprt\"/></Properties></Node></Relations></Node></Nodes>");
        Host.WriteFile(dir, "top2.xml", "<Nodes><Node FileName=\"frame.sldasm\" DocumentType=\"3DDocument\" ConfigName=\"\" ChildFile=\"child2.xml||side2.xml\"><Properties><P n=\"name\" v=\"frame.sldasm\"/></Properties></Node></Nodes>");
        ImportContextClass context = Host.Start("[{ \"ObjectID\": 202, \"ClassID\": 1001, \"Name\": \"top2.xml\", \"File\": \"" + Path.Combine(dir, "top2.xml") + "\" }, " +
            "{ \"ObjectID\": 203, \"ClassID\": 1001, \"Name\": \"child2.xml\", \"File\": \"" + Path.Combine(dir, "child2.xml") + "\" }, " +
            "{ \"ObjectID\": 204, \"ClassID\": 1001, \"Name\": \"wheel2.xml\", \"File\": \"" + Path.Combine(dir, "wheel2.xml") + "\" }, " +
            "{ \"ObjectID\": 205, \"ClassID\": 1001, \"Name\": \"side2.xml\", \"File\": \"" + Path.Combine(dir, "side2.xml") + "\" }]");
        context.SetIfOnlyStructFile(true);
        object back;

        string json = ImportHelper.Instance.Import2(context, new List<string>(), new List<string>(), new List<string>(), new List<object> { 202 }, new string[0], out back);

        Assert.NotNull(Obj(json, "frame.sldasm"));
        Assert.NotNull(Obj(json, "pin.sldprt"));
        Assert.NotNull(Obj(json, "hub.sldprt"));
        string hub = (string)Obj(json, "hub.sldprt")["__RawID__"];
        // Collects the RoleA ends of every link whose RoleB is hub: pin and side each link it
        // through their Relations, and one more link starts at the context's RawId.
        string[] parents = JObject.Parse(json)["Objs"].Where(o => (string)o["__RoleBRawID__"] == hub).Select(o => (string)o["__RoleARawID__"]).ToArray();
        // Both sides are sorted since link order is not part of the check.
        Assert.Equal(new[] { (string)Obj(json, "pin.sldprt")["__RawID__"], (string)Obj(json, "side.sldasm")["__RawID__"], context.RawId }.OrderBy(r => r), parents.OrderBy(r => r));
    }

    [Fact]
    public void Import2TakesAStructureFileOutOfTheListWithItsTypeAndTemplateAndStopsWhenExtractionFails()
    {
        ImportContextClass context = Host.Start();
        string dir = Host.NewDir();
        string xml = Host.WriteFile(dir, "s.xml", "<Nodes><Node FileName=\"gear.sldprt\" DocumentType=\"3DDocument\" ConfigName=\"\" ChildFile=\"\"><Properties><P n=\"name\" v=\"gear.sldprt\"/></Properties></Node></Nodes>");
        List<string> files = new List<string> { Host.WriteFile(dir, "a.dwg", "drawing"), xml, Host.WriteFile(dir, "b.sldprt", "part") };
        List<string> missing = new List<string> { xml, Path.Combine(dir, "gone.dwg") };
        object back;

        // The structure file sits at index 1; b.sldprt still receives type "5" and template "A3"
        // from index 2, so the lists stay aligned once the xml is taken out.
        string json = ImportHelper.Instance.Import2(context, files.Select(ImportHelper.MatchFileTypeByFileName).ToList(), files, new List<string> { "", "", "A3" }, new List<object>(), new string[0], out back);
        // gone.dwg does not exist, so extraction fails and Import2 returns an empty string instead
        // of JSON.
        string failed = ImportHelper.Instance.Import2(context, new List<string> { "", "3" }, missing, new List<string> { "", "" }, new List<object>(), new string[0], out back);

        Assert.Equal("5", (string)Obj(json, "b.sldprt")["FileType"]);
        Assert.Equal("A3", (string)Obj(json, "b.sldprt")["TemplateName"]);
        Assert.NotNull(Obj(json, "gear.sldprt"));
        Assert.Equal("", failed);
    }

    static string ImportOne(ImportContextClass context, string name)
    {
        // Writes the file into a fresh folder and imports it alone, with one empty template slot
        // and no options.
        string file = Host.WriteFile(Host.NewDir(), name, "content");
        object back;
        return ImportHelper.Instance.Import(context, new[] { ImportHelper.MatchFileTypeByFileName(file) }, new[] { file }, new string[1], new string[0], out back);
    }

    [Fact]
    public void ValidateWritesTheCheckOptionsIntoTheRuleAndFindsStoredObjects()
    {
        // The second-rule check option is what later appears as "2" in the rewritten rule.
        ImportContextClass context = Host.Start("[{ \"ObjectID\": 101, \"ClassID\": 1002, \"Name\": \"bracket.dwg\" }]", "结构化属性第二规则");
        string json = ImportOne(context, "bracket.dwg");
        string rule = "{\"Strategy\":\"name\"}";
        string error = null;

        // rule is passed by ref and comes back rewritten, keeping its Strategy key and gaining
        // StructureOpRule and MatchedOpRuleType; bracket.dwg picks up the stored object's ID 101.
        string validated = ImportHelper.Instance.Validate(context, json, ref rule, ref error);

        Assert.Equal(101, (int)Obj(validated, "bracket.dwg")["ObjectID"]);
        JObject written = JObject.Parse(rule);
        Assert.Equal("2", (string)written["StructureOpRule"]);
        Assert.Equal("2", (string)written["MatchedOpRuleType"]);
        Assert.Equal("name", (string)written["Strategy"]);
    }

    [Fact]
    public void SaveStoresNewObjectsAndGivesThemObjectIDs()
    {
        ImportContextClass context = Host.Start("[{ \"ObjectID\": 101, \"ClassID\": 1002, \"Name\": \"bracket.dwg\" }]");
        string json = ImportOne(context, "cover.dwg");
        string error = null;

        // With 101 already stored, the new object gets 102, and the vault can then find it by name
        // with that same ID.
        string saved = ImportHelper.Instance.Save(context, json, "{}", ref error);

        Assert.Equal(102, (int)Obj(saved, "cover.dwg")["ObjectID"]);
        Assert.Equal(102, (int)Host.Vault.FindByName("cover.dwg")["ObjectID"]);
    }

    [Fact]
    public void ReadSynthesizerCreatesTheConfiguredSynthesizerWithItsNames()
    {
        ImportContextClass context = Host.Start();

        // Reads the synthesizer class and its entity and link class names for the SydatoVault app
        // and method FolderLotInputDrawing.
        SynthesizeParam param = ImportHelper.Instance.ReadSynthesizer("SydatoVault", "FolderLotInputDrawing");
        string json = param.Synthesizer.Work(context, new[] { "<Nodes><Node FileName=\"a.dwg\" DocumentType=\"Drawing\" ConfigName=\"\"><Properties><P n=\"name\" v=\"a.dwg\"/></Properties></Node></Nodes>" }, param.Entity, param.Link);

        Assert.IsType<SynthesizerStub>(param.Synthesizer);
        Assert.Equal(new[] { "Drawing", "3DDocument", "Document" }, param.Entity);
        Assert.Equal(new[] { "DocumentLink" }, param.Link);
        Assert.Equal(1002, (int)Obj(json, "a.dwg")["ClassID"]);
        context.SetAppFileType("5");
        // With app file type "5", a target whose IDs are -1 and whose doc3dName ends in .slddrw
        // yields exactly one object, of Drawing class 1002; Single would throw on any other count.
        string simple = param.Synthesizer.WorkSimpleJson(context, "{\"targets\":[{\"partObjid\":-1,\"documentObjid\":-1,\"doc3dName\":\"/x/q.slddrw\"}]}", param.Entity, param.Link);
        Assert.Equal(1002, (int)JObject.Parse(simple)["Objs"].Single()["ClassID"]);
    }
}
