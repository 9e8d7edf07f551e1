using System.Runtime.CompilerServices;
using System.Text;

namespace WELLERO.Properties
{
    /// <summary>
    /// Makes code page 437 (the text of ASCII memory cells) available on .NET, once, when
    /// WELLERO is loaded, so every program and test that uses MemCellHelper has it.
    /// </summary>
    internal static class CodePages
    {
        [ModuleInitializer]
        internal static void Register()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }
    }
}
