/*
 * Builds entities and links with ResultHelper, writes them into result JSON under a fixed target
 * "T" of class 1012 and ID 1, and checks how that JSON is read back, checked for integrity, turned
 * into messages and filtered by vault rights. The authorization tests start the vault with objects
 * carrying design steps, rights and check-out users, and read the messages collected in Feedback
 * rows.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using SYDATO.Import.Common;
using SYDATO.Import.Log;
using Xunit;

/// <summary>
/// Jobs 9 and 10: the result JSON and the authorization check.
/// </summary>
public class ResultTests
{
    /// <summary>
    /// Properties come as name/value pairs, so their count must be even.
    /// </summary>
    static EntityResult Entity(string rawId, uint classId, int objectId, params string[] properties)
    {
        EntityResult e = (EntityResult)ResultHelper.CreateTempEntityResult(rawId, classId, objectId);
        for (int i = 0; i < properties.Length; i += 2)
        {
            e.PropertiesDic[properties[i]] = properties[i + 1];
        }
        return e;
    }

    /// <summary>
    /// Link class defaults to 1006, the DocumentLink class in vault.json.
    /// </summary>
    static ILinkResult Link(IEntityResult a, IEntityResult b, uint classId = 1006)
    {
        return ResultHelper.NewLinkResult(a, b, classId);
    }

    static string Json(IEntityResult[] entities, ILinkResult[] links)
    {
        // Every JSON here has target raw ID "T", class 1012 and object ID 1; the last two
        // arguments stay null and false.
        return ResultHelper.ConvertResult2Json("T", 1012, 1, entities, links, null, false);
    }

    [Fact]
    public void ConvertResult2JsonWritesCrcAndSizeAndParseJsonReadsItBack()
    {
        Host.Start();
        string file = Host.WriteFile(Host.NewDir(), "a.dwg", "123456789");
        EntityResult a = Entity("A", 1002, -1, "__FilePath__", file, "name", "a.dwg");
        a.KeyWord = new[] { "name", "CRC" };
        EntityResult b = Entity("B", 1004, 7, "name", "b.sldprt", "Date", "2024-03-05T10:20:30");

        string json = Json(new IEntityResult[] { a, b }, new[] { Link(a, b) });
        IEntityResult matchRange = null;
        List<IEntityResult> entities = new List<IEntityResult>();
        List<ILinkResult> links = new List<ILinkResult>();
        IEntityResult target = ResultHelper.ParseJson(json, ref matchRange, ref entities, ref links);

        JObject objA = (JObject)JObject.Parse(json)["Objs"][0];
        // CRC and File_Size are computed from the file at __FilePath__; its nine characters give a
        // size of "9".
        Assert.Equal("3421780262", (string)objA["CRC"]);
        Assert.Equal("9", (string)objA["File_Size"]);
        Assert.Equal(1012u, target.ClassID);
        EntityResult readA = (EntityResult)entities.Single(e => e.RawID == "A");
        Assert.Equal(new[] { "name", "CRC" }, readA.KeyWord);
        // Key joins the keyword values in order with no separator: "a.dwg" then the CRC.
        Assert.Equal("a.dwg3421780262", readA.Key);
        Assert.Equal("2024-03-05T10:20:30", entities.Single(e => e.RawID == "B").PropertiesDic["Date"]);
        LinkResult link = (LinkResult)links.Single();
        Assert.Equal("A", link.RoleARawID);
        // RoleBID carries b's stored ID 7, while RoleA stays identified by its raw ID.
        Assert.Equal(7, link.RoleBID);
    }

    [Fact]
    public void ParseJsonDropsTheTargetCopyHandsItsRootOnAndCutsCycles()
    {
        Host.Start();
        // C0 has the target's class and ID, so ParseJson treats it as a copy of the target and
        // drops it.
        EntityResult copy = Entity("C0", 1012, 1, "__Root__", "yes");
        EntityResult b = Entity("B", 1002, -1);
        EntityResult c = Entity("C", 1002, -1);
        ILinkResult bc = Link(b, c), cb = Link(c, b);
        string json = Json(new IEntityResult[] { copy, b, c }, new[] { Link(copy, b), bc, cb });
        IEntityResult matchRange = null;
        List<IEntityResult> entities = new List<IEntityResult>();
        List<ILinkResult> links = new List<ILinkResult>();

        ResultHelper.ParseJson(json, ref matchRange, ref entities, ref links);

        // Only B and C remain; B, which the copy linked to, takes over its __Root__ value.
        Assert.Equal(new[] { "B", "C" }, entities.Select(e => e.RawID));
        Assert.Equal("yes", entities[0].PropertiesDic["__Root__"]);
        // The copy's link is rewritten to start at T, and of the cycle B>C, C>B only C>B is kept.
        Assert.Equal(new[] { "T>B", "C>B" }, links.Select(l => l.RoleARawID + ">" + l.RoleBRawID));
    }

    static int Integrity(string json)
    {
        IEntityResult target = null, matchRange = null;
        List<IEntityResult> entities = new List<IEntityResult>();
        List<ILinkResult> links = new List<ILinkResult>();
        List<object> result = new List<object>();
        string error = null;
        return ResultHelper.JsonIntegrityCheck(json, "FolderLotInputDrawing", ref target, ref matchRange, ref entities, ref links, ref result, ref error);
    }

    [Fact]
    public void JsonIntegrityCheckTellsNoTargetSelfLinkRemainderAndNothingLeft()
    {
        Host.Start();
        EntityResult target = Entity("T", 1012, 1), unstored = Entity("T", 1012, -1);
        EntityResult b = Entity("B", 1002, -1), d = Entity("D", 1002, -1);

        // Empty JSON and JSON without a Target both give 0.
        Assert.Equal(0, Integrity("{}"));
        JObject noTarget = JObject.Parse(Json(new IEntityResult[] { b, d }, new[] { Link(b, d) }));
        noTarget.Remove("Target");
        Assert.Equal(0, Integrity(noTarget.ToString()));
        // 1: the only link joins an unstored "T" to X, which has the target's class and ID, so it
        // links the target to itself.
        Assert.Equal(1, Integrity(Json(new IEntityResult[0], new[] { Link(unstored, Entity("X", 1012, 1)) })));
        // 2: d remains with no link to the target; 3: every entity hangs under the target.
        Assert.Equal(2, Integrity(Json(new IEntityResult[] { b, d }, new[] { Link(target, b) })));
        Assert.Equal(3, Integrity(Json(new IEntityResult[] { b }, new[] { Link(target, b) })));
    }

    [Fact]
    public void ErrorAndSecurityMessagesNameTheObjectsFromTheErrorCodes()
    {
        Host.Start();
        EntityResult a = Entity("A", 1002, -1, "name", "a.dwg", "__ErrorInfo__", "10");
        EntityResult b = Entity("B", 1019, -1, "name", "gear", "__Security__", "false");
        EntityResult c = Entity("C", 1004, -1, "name", "c.sldprt", "__ErrorInfo__", "2231631907");
        ILinkResult ab = Link(a, b);
        ab.PropertiesDic["__ErrorInfo__"] = "1";
        string json = Json(new IEntityResult[] { a, b, c }, new[] { ab });

        // Each entity or link code becomes one line naming the objects by class word and name in
        // braces; c's code adds none, as GetErrorMessage returns empty for it. \r is stripped so
        // either line ending passes.
        Assert.Equal("图纸{a.dwg}属性值无效\n图纸{a.dwg}与零件{gear}的关系对象已存在\n", ResultHelper.GetAllErrorMessage(json).Replace("\r", ""));
        Assert.Equal("对零件{gear}无权限", ResultHelper.GetSecurityMessage(json).Trim());
        Assert.Equal("", ResultHelper.GetErrorMessage("2231631907"));
        Assert.Equal("空对象", ResultHelper.GetEntityErrorMessage(null));
    }

    [Fact]
    public void ResultHelpersFindPartsDocumentsNodesAndChildren()
    {
        // std carries an __Authorization__ of False; sub hangs under std through structure class
        // 1037.
        EntityResult part = Entity("P", 1019, 5), doc = Entity("D", 1002, 6), std = Entity("S", 55150, 7, "__Authorization__", "False"), sub = Entity("U", 55150, 8);
        List<IEntityResult> entities = new List<IEntityResult> { part, doc, std, sub };
        List<Node2Entity> n2es = new List<Node2Entity> { new Node2Entity { NodeGuid = "n", EntityGuid = "D" }, new Node2Entity { NodeGuid = "n", EntityGuid = "P", Configname = "c" } };
        ILinkResult pd = Link(part, doc), ps = Link(part, std, 1037), su = Link(std, sub, 1037), sd = Link(std, doc);
        List<ILinkResult> links = new List<ILinkResult> { pd, ps, su, sd };
        List<IEntityResult> children = new List<IEntityResult>();
        List<ILinkResult> childLinks = new List<ILinkResult>();

        ResultHelper.GetAllChildEntityAndLinks(true, part, entities, links, ref children, ref childLinks);

        Assert.Same(part, ResultHelper.GetPart("n", n2es, entities, "c"));
        // The node maps to P only under config "c", so a null config finds no part.
        Assert.Null(ResultHelper.GetPart("n", n2es, entities, null));
        Assert.Same(doc, ResultHelper.GetDocument("n", n2es, entities));
        // Both 1019 and 55150 count as parts, whatever their authorization flag.
        Assert.Equal(new IEntityResult[] { part, std, sub }, ResultHelper.GetAllPart(entities));
        Assert.Equal(new IEntityResult[] { doc }, ResultHelper.GetAllDocument(entities));
        Assert.Equal(new[] { ps, su }, ResultHelper.GetClassLink(links, 1037));
        // Two nodes with the same GUID give null rather than the first.
        Assert.Null(ResultHelper.GetNodeItem("x", new[] { new NodeResult { GUID = "x" }, new NodeResult { GUID = "x" } }));
        // From part, doc and std are collected once each but sub is not; the links include sd,
        // from std to doc, but not su.
        Assert.Equal(new IEntityResult[] { doc, std }, children);
        Assert.Equal(new[] { pd, ps, sd }, childLinks);
    }

    [Fact]
    public void AuthorizationCheckForDrawingsDropsWhatHangsUnderALockedDrawing()
    {
        // zhang, the vault user, has bracket.dwg checked out at design step 1; housing.dwg is at
        // design step 3 with no check-out.
        Host.Start("[{ \"ObjectID\": 101, \"ClassID\": 1002, \"Name\": \"bracket.dwg\", \"DesignStep\": 1, \"Rights\": [\"zhang\"], \"CheckedOutBy\": \"zhang\" }," +
            "{ \"ObjectID\": 102, \"ClassID\": 1001, \"Name\": \"housing.dwg\", \"DesignStep\": 3, \"Rights\": [\"zhang\"] }]");
        Feedback.CleanContent();
        EntityResult free = Entity("F", 1002, 101), locked = Entity("L", 1001, 102, "__FilePath__", "/x/housing.dwg"), part = Entity("P", 1019, -1);
        List<IEntityResult> entities = new List<IEntityResult> { free, locked, part };
        List<ILinkResult> links = new List<ILinkResult> { Link(locked, part, 1068) };
        List<ILinkResult> deletes = new List<ILinkResult>();

        // Returns the __FilePath__ of each entity found locked.
        List<string> files = ResultHelper.AuthorizationCheck("FolderLotInputDrawing", true, ref entities, ref links, ref deletes);

        Assert.Equal(new[] { "/x/housing.dwg" }, files);
        // housing.dwg stays, but P, hanging under it by class 1068, is dropped with its link, and
        // housing.dwg is marked with __IsDesignState__ "False".
        Assert.Equal(new IEntityResult[] { free, locked }, entities);
        Assert.Empty(links);
        Assert.Equal("False", locked.PropertiesDic["__IsDesignState__"]);
        Assert.Equal("名称/x/housing.dwg受控或已发放", Feedback.Rows.Single()[2]);
    }

    [Fact]
    public void AuthorizationCheckForPartsNamesTheFileAndTheReason()
    {
        Host.Start("[{ \"ObjectID\": 102, \"ClassID\": 1002, \"Name\": \"housing.dwg\", \"DesignStep\": 3, \"Rights\": [\"zhang\"] }," +
            "{ \"ObjectID\": 103, \"ClassID\": 1019, \"Name\": \"gear\", \"DesignStep\": 1, \"Rights\": [\"li\"], \"CheckedOutBy\": \"li\" }]");
        Feedback.CleanContent();
        List<IEntityResult> entities = new List<IEntityResult> { Entity("L", 1002, 102, "__FilePath__", "/x/housing.dwg"), Entity("G", 1019, 103, "name", "gear") };
        List<ILinkResult> links = new List<ILinkResult>();
        List<ILinkResult> deletes = new List<ILinkResult>();

        ResultHelper.AuthorizationCheck("PrdStructureLotinputDrawing", false, ref entities, ref links, ref deletes);

        // gear is checked out by li and grants rights only to li, so the vault user zhang gets the
        // no-rights message after housing.dwg's locked message.
        Assert.Equal(new[] { "名称/x/housing.dwg受控或已发放", "名称gear您无操作权限" }, Feedback.Rows.Select(r => r[2]));
    }

    [Fact]
    public void AuthorizationCheckForPartsWalksEachLockedPartFromItsStructureLinksAlone()
    {
        Host.Start("[{ \"ObjectID\": 111, \"ClassID\": 1019, \"Name\": \"A1\", \"DesignStep\": 1 }, { \"ObjectID\": 112, \"ClassID\": 1019, \"Name\": \"A2\", \"DesignStep\": 1 }]");
        EntityResult a1 = Entity("A1", 1019, 111, "name", "A1"), a2 = Entity("A2", 1019, 112, "name", "A2");
        List<IEntityResult> entities = new List<IEntityResult> { a1, a2, Entity("S", 1019, -1), Entity("A1D", 1004, -1), Entity("A2D", 1004, -1) };
        // S hangs under A1 by structure class 1037; A1D and A2D hang under A1 and A2 by class
        // 1068.
        List<ILinkResult> links = new List<ILinkResult> { Link(a1, entities[2], 1037), Link(a1, entities[3], 1068), Link(a2, entities[4], 1068) };
        List<ILinkResult> deletes = new List<ILinkResult>();

        ResultHelper.AuthorizationCheck("PrdStructureLotinputDrawing", false, ref entities, ref links, ref deletes);

        // Only the structure link is removed; the 1068 links of both parts survive in order.
        Assert.Equal(new[] { "A1>A1D", "A2>A2D" }, links.Select(l => l.RoleARawID + ">" + l.RoleBRawID));
    }
}
