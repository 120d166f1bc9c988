// Plays the host's part: hands the vault stand-in to the library, builds the run context and
// imports, validates and saves the files given on the command line.
using System;
using System.IO;
using System.Linq;
using SYDATO.Import.Common;
using SYDATO.Import.Stubs;

/// <summary>
/// Runs the whole import pipeline once from the command line and prints the JSON that comes out of
/// each step.
/// </summary>
class Program
{
    static void Main(string[] args)
    {
        // The data file vault.json is read from beside the running program.
        VaultStub vault = new VaultStub(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vault.json"));
        // The one VaultStub object fills all four helper roles, and it has to be handed in before
        // Import runs.
        ImportInterface.Instance.SetHelpers(vault, vault, vault, vault);

        ImportContextClass context = new ImportContextClass();
        context.SetMethodName("FolderLotInputDrawing");
        context.SetClassID(1012);
        context.SetObjectID(1);
        context.SetCheckOptions(new string[] { "结构化属性第二规则" });
        // ImportHelper and DisplayHelper both get the same context object, so a setting made
        // through one is seen by the other.
        ImportHelper.Instance._context = context;
        DisplayHelper.Instance.context = context;

        string[] files = args.Select(Path.GetFullPath).ToArray();
        // Each file's type is worked out from its file name alone.
        string[] types = files.Select(ImportHelper.MatchFileTypeByFileName).ToArray();
        string[] options = { "提取工程图", "提取三维图" };
        object back;
        // The template array has one null entry per file.
        string json = ImportHelper.Instance.Import(context, types, files, new string[files.Length], options, out back);
        Console.WriteLine("Imported:\n" + json);

        // rule is passed by ref, starting as "{}", so Validate can replace it; whatever Validate
        // leaves in rule is what Save receives.
        string rule = "{}";
        string error = string.Empty;
        string validated = ImportHelper.Instance.Validate(context, json, ref rule, ref error);
        Console.WriteLine("Validated:\n" + validated);
        // Save is given the validated JSON, not the JSON that Import returned.
        string saved = ImportHelper.Instance.Save(context, validated, rule, ref error);
        Console.WriteLine("Saved:\n" + saved);
        Console.WriteLine("Errors: " + ResultHelper.GetAllErrorMessage(saved));
    }
}
