using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SYDATO.Import.Common;
using SYDATO.Import.Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the host as the example does: a vault stand-in on data the test makes, and a run context.
/// </summary>
static class Host
{
    public static VaultStub Vault;

    /// <summary>
    /// A new empty folder for the test's files.
    /// </summary>
    public static string NewDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "sydato-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static string WriteFile(string dir, string name, string text)
    {
        string path = Path.Combine(dir, name);
        File.WriteAllText(path, text);
        return path;
    }

    /// <summary>
    /// Starts the vault on the given objects (JSON array text) and builds the context as the host does.
    /// </summary>
    public static ImportContextClass Start(string objects = "[]", string checkOptions = "结构化属性第一规则")
    {
        string dir = NewDir();
        WriteFile(dir, "vault.json", "{ \"User\": \"zhang\", \"Classes\": { \"Document\": 1001, \"Drawing\": 1002, \"3DDocument\": 1004, " +
            "\"Product\": 1012, \"Part\": 1019, \"StandardPart\": 55150, \"DocumentLink\": 1006, \"PartStructure\": 1037, \"PartDocument\": 1068 }, " +
            "\"Objects\": " + objects + " }");
        Vault = new VaultStub(Path.Combine(dir, "vault.json"));
        ImportInterface.Instance.SetHelpers(Vault, Vault, Vault, Vault);
        ImportContextClass context = new ImportContextClass();
        context.SetMethodName("FolderLotInputDrawing");
        context.SetClassID(1012);
        context.SetObjectID(1);
        context.SetCheckOptions(new string[] { checkOptions });
        ImportHelper.Instance._context = context;
        DisplayHelper.Instance.context = context;
        return context;
    }

    /// <summary>
    /// Acts on the next modal dialog once it shows, as a person would; the test never waits for one.
    /// </summary>
    public static void OnDialog<T>(Action<T> act) where T : Form
    {
        Timer timer = new Timer { Interval = 100 };
        timer.Tick += (sender, e) =>
        {
            T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
            if (form != null)
            {
                timer.Stop();
                act(form);
            }
        };
        timer.Start();
    }

    public static IEnumerable<Control> AllControls(Control parent)
    {
        return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c)));
    }
}
