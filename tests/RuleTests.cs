/*
 * Checks the property merge and compare helpers, condition matching, the import context's lists,
 * link lookups and parameters, and a few small helpers. Most facts build plain dictionaries or
 * objects in place and assert on what the helpers return or change. The one fact that reads
 * configuration calls Host.Start first. It writes a temporary appname file and deletes it in a
 * finally block, so contexts made afterwards fall back to the default name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SYDATO.Import.Common;
using Xunit;

/// <summary>
/// Jobs 13, 16 and 18: property rules, the run context and the small rules.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// Qty and Mat carry strategy "1" in the map, and the fact shows both handling paths: numeric
    /// values are summed (2 + 3 = 5) and text values are joined with a comma ("A" and "B" give
    /// "A,B").
    /// </summary>
    [Fact]
    public void CombinePropertySumsStrategyValuesDropsSequencesAndFillsBothSides()
    {
        // dic1 holds a sequence key and an empty Name, while dic2 holds the Name value and a Note
        // that dic1 lacks.
        Dictionary<string, string> dic1 = new Dictionary<string, string> { { "Qty", "2" }, { "序号", "1" }, { "Name", "" }, { "Mat", "A" } };
        Dictionary<string, string> dic2 = new Dictionary<string, string> { { "Qty", "3" }, { "Name", "bolt" }, { "Note", "n" }, { "Mat", "B" } };
        MapItem[] map = { new MapItem { MetaName = "Qty", Strategy = "1" }, new MapItem { MetaName = "Mat", Strategy = "1" } };

        // CombineProperty writes into its inputs as well as returning a result, which is why the
        // last assert reads dic1 after the call.
        Dictionary<string, string> result = PropertyHelper.CombineProperty(dic1, dic2, map);

        Assert.Equal("5", result["Qty"]);
        Assert.Equal("A,B", result["Mat"]);
        // The lookup uses "NAME" although both inputs spell the key "Name"; the empty value from
        // dic1 gives way to "bolt" from dic2.
        Assert.Equal("bolt", result["NAME"]);
        Assert.False(result.ContainsKey("序号"));
        // Note existed only in dic2, so finding it in dic1 shows that the merge also fills the
        // first side.
        Assert.Equal("n", dic1["Note"]);
    }

    [Fact]
    public void SupplementFillsOnlyTheSecondSideAndCompareNamesRealDifferences()
    {
        Dictionary<string, string> dic1 = new Dictionary<string, string> { { "A", "1" }, { "B", "" }, { "Qty", "2" } };
        Dictionary<string, string> dic2 = new Dictionary<string, string> { { "A", "2" }, { "B", "x" }, { "Qty", "3" } };
        MapItem[] map = { new MapItem { MetaName = "Qty", Strategy = "1" } };

        // Only A is reported: an empty B against "x" is not a difference, and Qty falls under a
        // strategy, so its 2 against 3 is left out.
        Assert.Equal(new[] { "A" }, PropertyHelper.Compare(dic1, dic2, map));
        // When the second dictionary holds only the equal key A, Compare returns null rather than
        // an empty array, so keys present on one side only do not count.
        Assert.Null(PropertyHelper.Compare(dic1, new Dictionary<string, string> { { "A", "1" } }, map));
        // With a null map, the returned dictionary gets "y" for the empty B, but dic1's B stays
        // empty; this differs from CombineProperty, which wrote into the first dictionary.
        Dictionary<string, string> result = PropertyHelper.supplementProperty(dic1, new Dictionary<string, string> { { "B", "y" } }, null);
        Assert.Equal("y", result["B"]);
        Assert.Equal("", dic1["B"]);
    }

    [Fact]
    public void ConditionMatchLetsOnlyNegativeOperatorsPassOnAMissingProperty()
    {
        // "Blank" holds a single space, so it is present in the dictionary, unlike "Missing".
        Dictionary<string, string> props = new Dictionary<string, string> { { "Source", "Purchased" }, { "Blank", " " } };
        // Builds a fresh Condition for each call and matches it against the same props.
        Func<string, string, string, bool> match = (p, op, v) => new Condition { Property = p, Op = op, Value = v }.Match(props);

        // The first four calls use negative operators and pass on the missing property, while the
        // fifth uses a positive operator and fails.
        Assert.True(match("Missing", "不等于", "x"));
        Assert.True(match("Missing", "Does not contain", "x"));
        Assert.True(match("Missing", "前不包含", "x"));
        Assert.True(match("Missing", "後不包含", "x"));
        Assert.False(match("Missing", "等于", "x"));
        // A property holding only a space is present, so the not-equal operator that passed on a
        // missing key fails here.
        Assert.False(match("Blank", "不等于", "x"));
        // Equality ignores case, so "purchased" matches "Purchased".
        Assert.True(match("Source", "Be equal to", "purchased"));
        // "chas" appears in "Purchased", so this contains check fails only because it is
        // case-sensitive, unlike the equality above.
        Assert.False(match("Source", "包含", "Chas"));
        Assert.True(match("Source", "后包含", "ased"));
    }

    [Fact]
    public void ContextKeepsFilesFoldersLinkFilesAndParameters()
    {
        ImportContextClass context = new ImportContextClass();
        // The second call adds to the list without repeating "b", and DeleteFileName then removes
        // "a", which leaves b and c.
        context.SetFileNames(new[] { "a", "b" });
        context.SetFileNames(new[] { "b", "c" });
        context.DeleteFileName(new[] { "a" });
        // SetFolders replaces the earlier list, and the repeated "g" is stored once.
        context.SetFolders(new[] { "f" });
        context.SetFolders(new[] { "g", "g" });
        context.SetSelectFolders(new[] { "s" });
        context.SetLinkFilesInfo("/x/ba.prt", 7, 1019);
        // A second SetParameter for the same name overwrites the first value, so GetParameter
        // returns 2.
        context.SetParameter("p", 1);
        context.SetParameter("p", 2);
        // Entries put ";;" between the file and its flag; "b.xml" has no separator and does not
        // appear in StructuralFile.
        context.SetStructuralFileList(new[] { "a.xml;;true", "b.xml" });
        // The key made with true is returned unchanged by the later call with false.
        long key = context.GetRefreshkey(true);

        Assert.Equal(new[] { "b", "c" }, context.GetFileNames());
        Assert.Equal(new[] { "g" }, context.GetFolders());
        Assert.Equal(new[] { "s" }, context.GetSelectFolders());
        // The same-name lookup matches on the file name alone and ignores folder and case, so
        // /y/BA.PRT finds the entry stored for /x/ba.prt.
        Assert.Equal(7, context.GetLinkSameNameFileObjId("/y/BA.PRT"));
        // "a.prt" is only the tail of "ba.prt" and gets -1, so names must match whole.
        Assert.Equal(-1, context.GetLinkSameNameFileClassId("/y/A.PRT"));
        Assert.Equal(-1, context.GetLinkFileObjId("/y/a.prt"));
        Assert.Equal(2, context.GetParameter("p"));
        Assert.Equal(new Dictionary<string, string> { { "a.xml", "true" } }, context.StructuralFile);
        Assert.Equal(key, context.GetRefreshkey(false));
    }

    [Fact]
    public void ContextFindsItsAppNameFoldersAndOptions()
    {
        Host.Start();
        string appNameFile = JsonConfig.jsonbase.GetEapCommAppCfgDIR("Extract/Config", "appname.json", "addon");
        Directory.CreateDirectory(Path.GetDirectoryName(appNameFile));
        // The surrounding spaces and newline are trimmed when AppName reads the file.
        File.WriteAllText(appNameFile, " OtherVault \n");
        string appName;
        // Deleting in finally means contexts made afterwards fall back to the default name, even
        // if the read throws.
        try
        {
            appName = new ImportContextClass().AppName;
        }
        finally
        {
            File.Delete(appNameFile);
        }
        ImportContextClass context = new ImportContextClass();
        // Checking this one option turns ExtractSpeedpak to "1", while keys that were never set
        // read as "0".
        context.SetCheckOptions(new[] { "轻量化生成" });

        Assert.Equal("OtherVault", appName);
        Assert.Equal("SydatoVault", context.AppName);
        Assert.EndsWith("Users/Public/SYDATO/Extract", context.GetStructuralfileTemp());
        Assert.True(Directory.Exists(context.GetStructuralfileTemp()));
        Assert.True(Directory.Exists(CommonString.TempImportDir));
        // The JSON directory is built from the config root, the app name and "Extract/Config".
        Assert.Equal(Path.Combine(JsonConfig.jsonbase.ConfigRoot, "SydatoVault", "Extract/Config"), CommonString.JsonDirectory);
        Assert.Equal("1", context.GetExtractOPsbyKey("ExtractSpeedpak"));
        Assert.Equal("0", context.GetExtractOPsbyKey("NoSuchOption"));
    }

    [Fact]
    public void SmallRulesHoldForExceptionsClassesDrawingPairsAndMergeSettings()
    {
        Exception inner = new InvalidOperationException("inner");
        InputDrawingObj a = new InputDrawingObj { doc2dName = "a", doc2dFullName = "/a", doc3dName = "a3", partObjid = 1 };
        InputDrawingObj b = new InputDrawingObj { doc2dName = "a", doc2dFullName = "/a", doc3dName = "a3", partObjid = 1 };
        SynthesizeOptions merge = new SynthesizeOptions { MergeNodesType = "merge" };

        // GetInnerException follows the chain through the middle exception down to the innermost
        // one.
        Assert.Same(inner, ExceptionHelper.GetInnerException(new Exception("o", new Exception("m", inner))));
        Assert.True(FileClassHelper.isDocumentClass(1003));
        Assert.False(FileClassHelper.isDocumentClass(1012));
        Assert.Equal(new List<uint> { 1019, 55150 }, FileClassHelper.partclassids());
        // InputDrawingObj compares by value: a and b share every field, so they are equal and have
        // equal hash codes.
        Assert.Equal(a, b);
        Assert.Equal(a.GetHashCode(), b.GetHashCode());
        // Distinct relies on Equals and GetHashCode, so two objects with the same doc3dName and
        // documentObjid -1 collapse to one.
        Assert.Single(new[] { new InputDrawingObj { doc3dName = "p", documentObjid = -1 }, new InputDrawingObj { doc3dName = "p", documentObjid = -1 } }.Distinct());
        // Changing partObjid alone breaks equality, which shows that it takes part in the
        // comparison.
        b.partObjid = 2;
        Assert.NotEqual(a, b);
        Assert.Equal("merge", merge.MergeNodesType);
        // MergeToNodesType was never set, so "default" is its initial value.
        Assert.Equal("default", merge.MergeToNodesType);
    }
}
