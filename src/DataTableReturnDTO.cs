/*
 * Declares a class with no fields and an empty parameterless constructor.
 */
using System.Runtime.CompilerServices;

namespace QrDisplayAndroidFileTray
{
    public class DataTableReturnDTO
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataTableReturnDTO()
        { }
    }
}
