using System.Windows.Forms;

namespace MelneRia
{
    /// <summary>The product's message boxes (WinForms), titled "MelneRia".</summary>
    public static class OtlMessageBox
    {
        private const string Title = "MelneRia";

        public static void ErrorMsg(string text)
        {
            MessageBox.Show(text, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void InfoMsg(string text)
        {
            MessageBox.Show(text, Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void WarnMsg(string text)
        {
            MessageBox.Show(text, Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// The buttons are Yes and No. Pass Button1 to default to Yes or Button2 to default to No.
        /// </summary>
        public static DialogResult QuestionMsg(string text, MessageBoxDefaultButton defaultButton)
        {
            return MessageBox.Show(text, Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question, defaultButton);
        }

        /// <summary>
        /// The result is Retry or Cancel.
        /// </summary>
        public static DialogResult RetryCancelMsg(string text)
        {
            return MessageBox.Show(text, Title, MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning);
        }
    }
}
