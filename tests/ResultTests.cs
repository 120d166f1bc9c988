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
    static EntityResult Entity(string rawId, uint classId, int objectId, params string[] properties)
    {
        EntityResult e = (EntityResult)ResultHelper.CreateTempEntityResult(rawId, classId, objectId);
        for (int i = 0; i < properties.Length; i += 2)
        {
            e.PropertiesDic[properties[i]] = properties[i + 1];
        }
        return e;
    }

    static ILinkResult Link(IEntityResult a, IEntityResult b, uint classId = 1006)
    {
        return ResultHelper.NewLinkResult(a, b, classId);
    }

    static string Json(IEntityResult[] entities, ILinkResult[] links)
    {
        return ResultHelper.ConvertResult2Json("T", 1012, 1, entities, links, null, false);
    }

    [Fact]
    public void ConvertResult2JsonWritesCrcAndSizeAndParseJsonReadsItBack()
    {
        Host.Start();
        string file = Host.WriteFile(Host.NewDir(), "a.dwg", "123456789");
        EntityResult a = Entity("A", 1002, -1, "__FilePath__", file, "name", "a.dwg");
        a.KeyWord = new[] { "name", "CRC" };
        EntityResult b = Entity("B", 1004, 7, "name", "b.sldprt");

        string json = Json(new IEntityResult[] { a, b }, new[] { Link(a, b) });
        IEntityResult matchRange = null;
        List<IEntityResult> entities = new List<IEntityResult>();
        List<ILinkResult> links = new List<ILinkResult>();
        IEntityResult target = ResultHelper.ParseJson(json, ref matchRange, ref entities, ref links);

        JObject objA = (JObject)JObject.Parse(json)["Objs"][0];
        Assert.Equal("3421780262", (string)objA["CRC"]);
        Assert.Equal("9", (string)objA["File_Size"]);
        Assert.Equal(1012u, target.ClassID);
        EntityResult readA = (EntityResult)entities.Single(e => e.RawID == "A");
        Assert.Equal(new[] { "name", "CRC" }, readA.KeyWord);
        Assert.Equal("a.dwg3421780262", readA.Key);
        LinkResult link = (LinkResult)links.Single();
        Assert.Equal("A", link.RoleARawID);
        Assert.Equal(7, link.RoleBID);
    }

    [Fact]
    public void ParseJsonDropsTheTargetCopyHandsItsRootOnAndCutsCycles()
    {
        Host.Start();
        EntityResult copy = Entity("C0", 1012, 1, "__Root__", "yes");
        EntityResult b = Entity("B", 1002, -1);
        EntityResult c = Entity("C", 1002, -1);
        ILinkResult bc = Link(b, c), cb = Link(c, b);
        string json = Json(new IEntityResult[] { copy, b, c }, new[] { Link(copy, b), bc, cb });
        IEntityResult matchRange = null;
        List<IEntityResult> entities = new List<IEntityResult>();
        List<ILinkResult> links = new List<ILinkResult>();

        ResultHelper.ParseJson(json, ref matchRange, ref entities, ref links);

        Assert.Equal(new[] { "B", "C" }, entities.Select(e => e.RawID));
        Assert.Equal("yes", entities[0].PropertiesDic["__Root__"]);
        Assert.Equal(new[] { "T>B", "C>B" }, links.Select(l => l.RoleARawID + ">" + l.RoleBRawID));
    }
}
