/*
 * Thin static wrappers that pass an owner window, text and, in the fuller forms, a caption,
 * buttons and icon straight to MessageBox.Show, returning whichever DialogResult the user picks.
 */
using System.Windows.Forms;

namespace Pro
{
    public class MyMessageBox
    {
        public static DialogResult Show(IWin32Window owner, string text)
        {
            return MessageBox.Show(owner, text);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption)
        {
            return MessageBox.Show(owner, text, caption);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption,
                                        MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }
    }
}
