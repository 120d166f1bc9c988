/*
 * Exercises ReflectHelper's creation of managed classes by full name and assembly, its calls into
 * exports of libNativePlugin.so beside the test binaries, and the error text when loading fails.
 * The last test writes a NativeExtractConfig.json so that Import, Validate and Save go through
 * that library (Type 2) while synthesis stays a managed class (Type 1).
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using SYDATO.Import.Common;
using SYDATO.Import.Common.helper;
using Xunit;

/// <summary>
/// Jobs 14 and 15 (plug-in loading and native calls), and the Type 2 routes of jobs 1, 3 and 4, through the native stand-ins.
/// </summary>
public class NativeTests
{
    static readonly string Plugin = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "libNativePlugin.so");

    [Fact]
    public void PluginLoadingFindsClassesByNameAndReportsWhatIsMissing()
    {
        ImportContextClass context = Host.Start();
        // Both creation helpers take the full class name and the assembly name separately.
        ICxSynthesize synthesizer = ReflectHelper.CreateInstanceClass<ICxSynthesize>("SYDATO.Import.Stubs.SynthesizerStub", "SYDATO.Import.Stubs");
        Type type = ReflectHelper.CreateType("SYDATO.Import.Stubs.SynthesizerStub", "SYDATO.Import.Stubs");
        object[] args = { context, new[] { "<Nodes><Node FileName=\"a.dwg\" DocumentType=\"Drawing\" ConfigName=\"\"/></Nodes>" }, new[] { "Drawing" }, new[] { "DocumentLink" } };

        // Work is called through the Type with the four arguments in order.
        string json = ReflectHelper.InvokeMethod<string>(type, "Work", args);

        Assert.Equal("SynthesizerStub", synthesizer.GetType().Name);
        Assert.Equal(1002, (int)JObject.Parse(json)["Objs"][0]["ClassID"]);
        Assert.Throws<MissingMethodException>(() => ReflectHelper.InvokeMethod<string>(type, "NoSuchMethod", new object[0]));
        Assert.Throws<MissingMethodException>(() => ReflectHelper.InvokeMethod(type, "NoSuchMethod", new object[0]));
        // A type that cannot be found becomes a plain Exception whose message starts with the
        // fixed prefix and the requested name.
        Assert.StartsWith("加载类型失败：SYDATO.Import.Stubs.Missing", Assert.Throws<Exception>(() => ReflectHelper.CreateType("SYDATO.Import.Stubs.Missing", "SYDATO.Import.Stubs")).Message);
    }

    [Fact]
    public void QueryEngineAnswersForTheStartObjectAndTheStrategy()
    {
        // The second argument becomes Start.ObjectID and the third the Role; the first is not
        // checked here.
        JObject rq = JObject.Parse(TreeNodesHelper.ExternalFunctionCall4NodeTreeRQ(12, 345, "设计者"));
        // -1 passes through unchanged as the start object ID, beside Behavior and Method.
        JObject pq = JObject.Parse(TreeNodesHelper.ExternalFunctionCall4NodeTreePQ(1019, -1, "BOM", "down"));

        Assert.Equal("设计者", (string)rq["Role"]);
        Assert.Equal(345, (int)rq["Start"]["ObjectID"]);
        Assert.Equal("BOM", (string)pq["Behavior"]);
        Assert.Equal("down", (string)pq["Method"]);
        Assert.Equal(-1, (int)pq["Start"]["ObjectID"]);
    }

    [Fact]
    public void ReflectHelperCallsEachNativeShape()
    {
        Assert.Contains("DocumentType=\"Drawing\"", ReflectHelper.ExternalFunctionCall(Plugin, "ExtractXml", "{\"Files\":[{\"FileName\":\"/x/a.dwg\"}]}"));
        // The ASCII letters are upper-cased and the Chinese text survives the round trip
        // unchanged.
        Assert.Equal("ABC中文", ReflectHelper.ExternalFunctionCall4(Plugin, "ToUpper", "abc中文"));
        Assert.Equal("{\"Rule\":{},\"Data\":[1]}", ReflectHelper.ExternalFunctionCallP2(Plugin, "RuleAndData", "{}", "[1]"));
        // Four strings go in but only the first three appear in the joined result.
        Assert.Equal("a|b|c", ReflectHelper.ExternalFunctionCallP3(Plugin, "Join3", "a", "b", "c", "d"));
    }

    [Fact]
    public void AMissingLibraryOrExportCarriesTheLoadersReason()
    {
        // Each message pairs a fixed prefix and the requested name with the loader's own reason,
        // for a missing file and for a missing symbol.
        Exception library = Assert.Throws<Exception>(() => ReflectHelper.ExternalFunctionCall("/nowhere/libNone.so", "F", ""));
        Exception export = Assert.Throws<Exception>(() => ReflectHelper.ExternalFunctionCall(Plugin, "NoSuchExport", ""));

        Assert.Contains("加载动态链接库失败：/nowhere/libNone.so:", library.Message);
        Assert.Contains("No such file or directory", library.Message);
        Assert.Contains("加载方法失败：NoSuchExport:", export.Message);
        Assert.Contains("undefined symbol", export.Message);
    }

    [Fact]
    public void ImportValidateAndSaveGoThroughNativePluginsOfType2()
    {
        // The config lives in the app config folder for the NativeExtract method under
        // SydatoVault.
        string dir = JsonConfig.jsonbase.GetEAPAppConfigPath("Extract/Config/NativeExtract", "SydatoVault");
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "NativeExtractConfig.json"), new JObject
        {
            ["Extract"] = new JObject { ["Type"] = 2, ["FilePath"] = Plugin, ["MethodName"] = "ExtractXml" },
            ["Synthesize"] = new JObject { ["Type"] = 1, ["ClassName"] = "SYDATO.Import.Stubs.SynthesizerStub", ["FilePath"] = "SYDATO.Import.Stubs", ["MethodName"] = "Synthesize" },
            ["Validate"] = new JObject { ["Type"] = 2, ["FilePath"] = Plugin, ["MethodName"] = "RuleAndData" },
            ["Save"] = new JObject { ["Type"] = 2, ["FilePath"] = Plugin, ["MethodName"] = "RuleAndData" },
            ["SydatoVault"] = JObject.Parse("{\"NativeExtract\":{\"entity\":[\"Drawing\"],\"link\":[\"DocumentLink\"]}}")
        }.ToString());
        ImportContextClass context = Host.Start();
        // The method name matches the NativeExtract key under SydatoVault in that config.
        context.SetMethodName("NativeExtract");
        string file = Host.WriteFile(Host.NewDir(), "plate.dwg", "drawing");
        object back;
        string error = null;

        string json = ImportHelper.Instance.Import(context, new[] { "3" }, new[] { file }, new string[1], new string[0], out back);
        string rule = "{\"Strategy\":1}";
        // RuleAndData echoes its two inputs as {"Rule":..., "Data":...}, so Rule.Strategy shows
        // which rule text each call passed.
        JObject validated = JObject.Parse(ImportHelper.Instance.Validate(context, json, ref rule, ref error));
        JObject saved = JObject.Parse(ImportHelper.Instance.Save(context, json, "{\"Strategy\":2}", ref error));

        Assert.Equal(1002, (int)JObject.Parse(json)["Objs"].First(o => (string)o["name"] == "plate.dwg")["ClassID"]);
        Assert.Equal(1, (int)validated["Rule"]["Strategy"]);
        Assert.Equal(2, (int)saved["Rule"]["Strategy"]);
        // Save hands the import JSON to the export unchanged, since its compact Data form equals
        // json.
        Assert.Equal(json, saved["Data"].ToString(Newtonsoft.Json.Formatting.None));
    }
}
