/*
 * Checks how files are classified, the type chooser that a shared extension opens, the captioned
 * message box, and where feedback messages go. Each dialog is answered by a handler armed through
 * Host.OnDialog before the blocking call that shows it.
 */
using System.Linq;
using System.Windows.Forms;
using SYDATO.Import.Common;
using SYDATO.Import.Log;
using Xunit;

/// <summary>
/// Jobs 6 and 17: classifying files, with the type chooser for shared extensions, and the messages.
/// </summary>
public class FormsTests
{
    [Fact]
    public void GetMetanameReadsTheDocumentKindFromTheName()
    {
        Assert.Equal("Drawing", ImportHelper.GetMetaname("/x/a.SLDDRW"));
        // A "_dwg" ending makes a .prt a drawing, while plain shaft.prt stays a 3D document.
        Assert.Equal("Drawing", ImportHelper.GetMetaname("/x/a_dwg.prt"));
        Assert.Equal("3DDocument", ImportHelper.GetMetaname("/x/a.prt.3"));
        Assert.Equal("3DDocument", ImportHelper.GetMetaname("/x/shaft.prt"));
        Assert.Equal("3DDocument", ImportHelper.GetMetaname("/x/a.sldasm"));
        Assert.Equal("CappDocument", ImportHelper.GetMetaname("/x/a.cxp"));
        Assert.Equal("Document", ImportHelper.GetMetaname("/x/a.txt"));
    }

    [Fact]
    public void MatchFileTypeByFileNameTakesTheConfiguredTypeOrAsksWhichOne()
    {
        Host.Start();
        string[] offered = null;
        // Arms the handler before each call, since the call blocks in the modal chooser; the
        // handler records the labels, ticks the second radio button and clicks the first button.
        string PickUG(string file)
        {
            Host.OnDialog<FileTypeChooseWindow>(window =>
            {
                RadioButton[] radios = Host.AllControls(window).OfType<RadioButton>().ToArray();
                offered = radios.Select(r => r.Text).ToArray();
                radios[1].Checked = true;
                Host.AllControls(window).OfType<Button>().First().PerformClick();
            });
            return ImportHelper.MatchFileTypeByFileName(file);
        }

        Assert.Equal("20", PickUG("/x/a.prt"));
        Assert.Equal("20", PickUG("/x/cover.prt"));
        // offered holds the labels of the last chooser shown, in display order.
        Assert.Equal(new[] { "Pro/E", "UG" }, offered);
        // A single configured type comes back directly, ignoring case, with no dialog; an unknown
        // extension gives an empty string.
        Assert.Equal("8", ImportHelper.MatchFileTypeByFileName("/x/a.XLSX"));
        Assert.Equal("", ImportHelper.MatchFileTypeByFileName("/x/a.zzz"));
    }

    [Fact]
    public void CXMessageBoxAsksUnderTheCaptionedTitle()
    {
        string title = null;
        Host.OnDialog<Form>(box =>
        {
            title = box.Text;
            Host.AllControls(box).OfType<Button>().First(b => b.Text == "OK").PerformClick();
        });

        DialogResult answer = CXMessageBox.Question("继续？");

        Assert.Equal(DialogResult.OK, answer);
        Assert.Equal("导入工具", title);
    }

    [Fact]
    public void MessagesGoToTheHostsRowsAndTheLog()
    {
        Feedback.CleanContent();
        string log = System.IO.Path.Combine(JsonConfig.jsonbase.ConfigRoot, "Log", "log.log");

        Feedback.WriteFeedBack(new[] { "", "", "first" });
        MessageManager.SendMessageToWindow("提示", "shown only", MessageManager.MessageType.Display);
        // Display messages become feedback rows with the text in column 2; Log messages skip the
        // rows and are written to the log file as "caption: text".
        MessageManager.SendMessageToWindow("提示", "logged only", MessageManager.MessageType.Log);

        Assert.Equal(new[] { "first", "shown only" }, Feedback.Rows.Select(r => r[2]));
        Assert.Contains("提示: logged only", System.IO.File.ReadAllText(log));
        Feedback.CleanContent();
        Assert.Empty(Feedback.Rows);
    }
}
