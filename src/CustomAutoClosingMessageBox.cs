/*
 * Passes every argument unchanged to AutoClosingMessageBox.Show and exposes no return value, so
 * callers cannot read which button was chosen.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace QrDisplayAndroidFileTray
{
    public static class CustomAutoClosingMessageBox
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Show(string text, string caption = null, int timeout = 1000, MessageBoxButtons buttons = MessageBoxButtons.OK, DialogResult defaultResult = DialogResult.None)
        {
            // The empty catch discards any exception from showing the box, so this call never
            // throws.
            try
            {
                // Also using AutoClosingMessageBox instead of MessageBox.
                System.Windows.Forms.AutoClosingMessageBox.Show(text, caption, timeout, buttons, defaultResult);
            }
            catch
            {}
        }
    }
}
