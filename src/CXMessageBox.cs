/*
 * Shows modal Windows Forms message boxes that all take one title, looked up once through
 * Language.Instance when the class is first used. Each method passes the message, that title, a
 * fixed button set and an icon. Question is the only one with OK and Cancel and the only one that
 * returns the user's choice. Several methods show the same box: Information and Asterisk, Error,
 * Stop and Hand, and Warning and Exclamation.
 */
using JsonConfig;
using System.Windows.Forms;

namespace SYDATO.Import.Common
{
    /// <summary>
    /// Message boxes that all use the localized "SydaToName" caption as their title.
    /// </summary>
    public static class CXMessageBox
    {
        //title
        public static string SydaToName = "SydaToName";
        /// <summary>
        /// Static initializers run in text order, so SydaToName is already set here; assigning
        /// SydaToName later does not change the cached title.
        /// </summary>
        private static string Title = Language.Instance.get_Caption(SydaToName);
        public static void Information(string strMessage)
        {
            System.Windows.Forms.MessageBox.Show( strMessage, Title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
        public static void Error(string strMessage)
        {
            System.Windows.Forms.MessageBox.Show(strMessage, Title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
        public static void Warning(string strMessage)
        {
            System.Windows.Forms.MessageBox.Show(strMessage, Title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
        public static DialogResult Question(string strMessage)
        {
            // Returns DialogResult.OK or DialogResult.Cancel; dismissing the box with Escape also
            // gives Cancel.
            return System.Windows.Forms.MessageBox.Show(strMessage, Title, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
        }
        public static void Asterisk(string strMessage)
        {
            System.Windows.Forms.MessageBox.Show(strMessage, Title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
        public static void Stop(string strMessage)
        {
            System.Windows.Forms.MessageBox.Show(strMessage, Title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
        public static void Hand(string strMessage)
        {
            System.Windows.Forms.MessageBox.Show(strMessage, Title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
        public static void Exclamation(string strMessage)
        {
            System.Windows.Forms.MessageBox.Show(strMessage, Title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
    }
}
