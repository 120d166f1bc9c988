/*
 * Checks how option display strings from the shipped extractor configuration become option keys
 * and numbers, and how default options follow from the file types held in the context. It also
 * checks how those defaults are copied into a CheckedListBox, and how DisplayHelper builds tab
 * pages, node appearances and operation rules. Each fact calls Host.Start before reading settings.
 * The context that Host.Start returns holds the file names that drive the defaults.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SYDATO.Import.Common;
using SYDATO.Import.Interface;
using Xunit;

/// <summary>
/// Jobs 7 and 8: the options and the display settings, as the shipped configuration gives them.
/// </summary>
public class SettingsTests
{
    [Fact]
    public void ExtractOptionsFollowTheirPrecedence()
    {
        Host.Start();
        OptionHelper helper = new OptionHelper();

        // The second option overrides the first: ExtractDrawing ends at "0", while 3D and
        // same-name 3D extraction are "1".
        Dictionary<string, string> drawingThen2d = helper.AnalyzeExtractOptions(new[] { "提取工程图", "从二维图提取同名三维图" });
        // Both structural rules are chosen, with the second listed first; the first rule still
        // wins and gives "1".
        Dictionary<string, string> bothRules = helper.AnalyzeExtractOptions(new[] { "结构化属性第二规则", "结构化属性第一规则", "按对象形态规则匹配" });
        // On its own, the second rule sets both keys to "2".
        Dictionary<string, string> secondRule = helper.AnalyzeValidateOptions(new[] { "结构化属性第二规则" });

        Assert.Equal("0", drawingThen2d["ExtractDrawing"]);
        Assert.Equal("1", drawingThen2d["Extract3DDocument"]);
        Assert.Equal("1", drawingThen2d["ExtractGet2dSamename3d"]);
        Assert.Equal("1", bothRules["StructureOpRule"]);
        Assert.Equal("1", bothRules["MatchedOpRuleType"]);
        Assert.Equal("2", secondRule["StructureOpRule"]);
        Assert.Equal("2", secondRule["MatchedOpRuleType"]);
        Assert.Equal(new[] { "Drawing", "3DDocument" }, helper.AnalyzeSynthesizeOptions(new[] { "从二维图提取同名三维图", "提取三维图" }));
    }

    [Fact]
    public void OptionNumbersComeFromTheDisplayValues()
    {
        Host.Start();
        // "nope" matches no display value.
        string[] chosen = { "仅抽取一层", "nope", "轻量化生成" };

        // Unknown values are skipped and the numbers follow the order of the chosen list;
        // ImportHelper.Instance gives the same result.
        Assert.Equal(new[] { "25", "13" }, new OptionHelper().GetOptionNO(chosen));
        Assert.Equal(new[] { "25", "13" }, ImportHelper.Instance.GetOptionNO(chosen));
        // IsContainsOptions is true when any given number is among the chosen options: "13" is,
        // but "4" alone is not.
        Assert.True(new OptionHelper().IsContainsOptions(chosen, "4", "13"));
        Assert.False(new OptionHelper().IsContainsOptions(chosen, "4"));
    }

    static OptionObject[] Shipped()
    {
        return JsonHelper.ReadFromFile<OptionObject[]>(System.IO.Path.Combine(CommonString.JsonDirectory, "ExtractorOptions.json"), "RetieveOption");
    }

    static string Checked(OptionObject[] options, string type)
    {
        // Single throws unless exactly one option has the given type.
        return options.Single(o => o.Type == type).Itemchecked;
    }

    [Fact]
    public void DefaultOptionsDependOnTheFilesAndSyncTheListBox()
    {
        // The context holds a dwg file and an exb file, and the defaults follow from these.
        Host.Start().SetFileNames(new[] { "/x/a.dwg", "/x/b.exb" });
        OptionObject[] drawings = Shipped();
        using (CheckedListBox box = new CheckedListBox())
        {
            box.Items.AddRange(drawings.Select(o => o.Value).ToArray());
            // Items 0 and 5 start checked, so the asserts can show the box being brought into line
            // with the options.
            box.SetItemChecked(0, true);
            box.SetItemChecked(5, true);

            // Afterwards type 4 is checked and types 3 and 6 are not, and the box shows indices 1
            // and 5 checked with index 0 cleared.
            OptionHelper.SetDefaultOptions(drawings, box);

            Assert.Equal(new[] { "false", "true", "false" }, new[] { "3", "4", "6" }.Select(t => Checked(drawings, t)));
            Assert.Equal(new[] { 1, 5 }, box.CheckedIndices.Cast<int>());
        }
        // A dwg with a sldprt gives different defaults; the first option is cleared beforehand so
        // that its final state comes from SetDefaultOptions1.
        Host.Start().SetFileNames(new[] { "/x/a.dwg", "/x/c.sldprt" });
        OptionObject[] mixed = Shipped();
        mixed[0].Itemchecked = "false";

        OptionHelper.SetDefaultOptions1(mixed);

        // After the call, type 3 is checked and type 4 is not.
        Assert.Equal(new[] { "true", "false" }, new[] { "3", "4" }.Select(t => Checked(mixed, t)));
    }

    [Fact]
    public void TabPagesComeFromTheMethodsDisplaySettings()
    {
        Host.Start();

        TabPageObject page = DisplayHelper.Instance.TabPagesDic["Drawing"];

        Assert.Equal("图纸入库", page.PageName);
        Assert.True(page.IfFileFilter);
        Assert.True(page.btnInputEnable);
        Assert.False(page.btnCancelEnable);
        // Each tree maps entity or link kinds to class id lists, and the order of the ids is part
        // of the assert.
        Assert.Equal(new List<uint> { 1002, 1004, 1001 }, page.Trees["DocTree"]["Entity"]);
        Assert.Equal(new List<uint> { 1037 }, page.Trees["PrdTree"]["Link"]);
        Assert.Equal(new List<uint> { 1002, 1004 }, DisplayHelper.Rarry);
    }

    [Fact]
    public void NodeIconTakesTheMatchingAppearanceThenTheDefault()
    {
        Host.Start();
        // ObjectID 5 and state "2" select a matching appearance: red text, a light yellow
        // background and two icons.
        IEntityResult stored = ResultHelper.CreateTempEntityResult("A", 1002, 5);
        stored.PropertiesDic["state"] = "2";
        NodeAppenrence look = new NodeAppenrence { NodeIcon = new List<Image>() };

        DisplayHelper.Instance.GetNodeIcon(stored, null, ref look);

        Assert.Equal(Color.FromArgb(255, 0, 0), look.FontColor);
        Assert.Equal(Color.FromArgb(255, 255, 224), look.BgColor);
        Assert.Equal(2, look.NodeIcon.Count);
        Assert.Equal("图纸", look.Illustration);
        // plain3D starts without a NodeIcon list, yet ends with exactly one icon, blue text and
        // the default illustration.
        NodeAppenrence plain3D = new NodeAppenrence();
        DisplayHelper.Instance.GetNodeIcon(ResultHelper.CreateTempEntityResult("C", 1004, -1), null, ref plain3D);
        Assert.Single(plain3D.NodeIcon);
        Assert.Equal(Color.Blue, plain3D.FontColor);
        Assert.Equal("三维文档", plain3D.Illustration);
        // For these classes with no object id, the call only has to finish without throwing.
        foreach (uint classId in new uint[] { 1001, 1012, 1019, 1006 })
        {
            NodeAppenrence plain = new NodeAppenrence { NodeIcon = new List<Image>() };
            Assert.Null(Record.Exception(() => DisplayHelper.Instance.GetNodeIcon(ResultHelper.CreateTempEntityResult("B", classId, -1), null, ref plain)));
        }
    }

    /// <summary>
    /// Takes name/value pairs; an odd count reads past the end of the array and throws
    /// IndexOutOfRangeException.
    /// </summary>
    static IEntityResult Entity(uint classId, params string[] properties)
    {
        IEntityResult e = ResultHelper.CreateTempEntityResult("E", classId, 5);
        for (int i = 0; i < properties.Length; i += 2)
        {
            e.PropertiesDic[properties[i]] = properties[i + 1];
        }
        return e;
    }

    [Fact]
    public void OperationRulesMatchByClassThenDefault()
    {
        Host.Start();
        // drawing has state "0" and a DocumentType but no FileExt, so no entity rule description
        // fits it.
        IEntityResult drawing = Entity(1002, "state", "0", "DocumentType", "Drawing");
        // The first link has class 1006, SequenceNumber "1" and ObjectID 3, which together select
        // "FirstLink".
        ILinkResult first = ResultHelper.NewLinkResult(drawing, drawing, 1006);
        first.PropertiesDic["SequenceNumber"] = "1";
        first.ObjectID = 3;
        ILinkResult other = ResultHelper.NewLinkResult(drawing, drawing, 1037);
        other.PropertiesDic["ConfigName"] = "default";
        // Entity rules are keyed by rule description with a "Default" fallback, and Link rules are
        // keyed by link class id written as text.
        OpRuleItem opRule = new OpRuleItem
        {
            Entity = new Dictionary<string, Dictionary<string, string>> { { "UpdateDrawing", new Dictionary<string, string> { { "Checkin", "1" } } }, { "Default", new Dictionary<string, string> { { "Checkin", "0" } } } },
            Link = new Dictionary<string, Dictionary<string, string>> { { "1006", new Dictionary<string, string> { { "Link", "keep" } } } }
        };
        Dictionary<string, string> entityOp = null, linkOp = null, defaultOp = null, classOp = null;
        ILinkResult unmatched = ResultHelper.NewLinkResult(drawing, drawing, 1006);
        unmatched.ObjectID = 4;

        // GetOPlist takes the entity, the link and the import mode cast to int; in entity mode,
        // state "1" picks the "UpdateDrawing" rule.
        DisplayHelper.Instance.GetOPlist(new List<object> { Entity(1002, "state", "1"), first, (int)EnumImportMode.EntityImport }, opRule, ref entityOp);
        // In link mode, the rules under "1006", the link's class, are chosen.
        DisplayHelper.Instance.GetOPlist(new List<object> { drawing, first, (int)EnumImportMode.LinkImport }, opRule, ref linkOp);
        // drawing matches no entity rule, so entity mode falls back to "Default" and gives Checkin
        // "0".
        DisplayHelper.Instance.GetOPlist(new List<object> { drawing, first, (int)EnumImportMode.EntityImport }, opRule, ref defaultOp);
        // The unmatched link has no sequence number, but the lookup keys on class 1006 and still
        // reaches the same rules.
        DisplayHelper.Instance.GetOPlist(new List<object> { drawing, unmatched, (int)EnumImportMode.LinkImport }, opRule, ref classOp);

        // FileExt "DWG" with state "0" gives "NewDrawing"; without FileExt, as the next line
        // shows, no rule matches.
        Assert.Equal("NewDrawing", DisplayHelper.Instance.GetEntityOpRuleValue(Entity(1002, "state", "0", "FileExt", "DWG"), null).Description);
        Assert.Null(DisplayHelper.Instance.GetEntityOpRuleValue(drawing, null));
        Assert.Equal("New3DDocument", DisplayHelper.Instance.GetEntityOpRuleValue(Entity(1004, "DocumentType", "3DDocument"), null).Description);
        Assert.Equal("FirstLink", DisplayHelper.Instance.GetLinkOpRuleValue(drawing, first).Description);
        // Class 1037 with ConfigName "default" gives "DrawingLink".
        Assert.Equal("DrawingLink", DisplayHelper.Instance.GetLinkOpRuleValue(drawing, other).Description);
        Assert.Equal("1", entityOp["Checkin"]);
        Assert.Equal("keep", linkOp["Link"]);
        Assert.Equal("0", defaultOp["Checkin"]);
        // Both outputs are the very same dictionary object, not two equal copies.
        Assert.Same(linkOp, classOp);
    }
}
