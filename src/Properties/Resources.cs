/*
 * Reads the embedded PNG by its manifest name into a new Bitmap on every access, so each caller
 * owns its own copy and disposes it.
 */
using System.Drawing;

namespace QrDisplayAndroidFileTray.Properties
{
    /// <summary>
    /// Reads the pictures embedded in the executable.
    /// </summary>
    internal class Resources
    {
        internal static Bitmap pc_with_qr_code_concept_colored_icon_vector__1_
        {
            get
            {
                return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("QrDisplayAndroidFileTray.Properties.pc_with_qr_code_concept_colored_icon_vector__1_.png"));
            }
        }
    }
}
