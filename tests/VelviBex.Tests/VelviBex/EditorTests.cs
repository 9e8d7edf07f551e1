namespace VelviBex.Tests.Editor
{
    using System;
    using System.Globalization;
    using System.Resources;
    using global::VelviBex.ViewModel.Tools;
    using Xunit;

    /// <summary>
    /// The home drawing editor is WPF through and through (view models hold Points, Rects and
    /// commands, the model holds visuals); what runs here is the pointer tools' cursors and the
    /// messages the editor formats.
    /// </summary>
    public class EditorTests
    {
        [Fact]
        public void ThePointerToolsFindTheirPanCursorsInTheAssembly()
        {
            foreach (string name in new[] { "PanPossibleCursor", "PanningCursor" })
            {
                using (var stream = typeof(EditToolTypes).Assembly.GetManifestResourceStream("VelviBex.Resources.Cursors." + name + ".cur"))
                {
                    Assert.NotNull(stream);
                    var header = new byte[6];
                    stream.Read(header, 0, header.Length);
                    Assert.Equal(new byte[] { 0, 0, 2, 0, 1, 0 }, header);
                }
            }
        }

        [Theory]
        [InlineData("VelviBex.ViewModel.HomeDrawingViewModel_Res", "ProblemsWithProjectImport", 2)]
        [InlineData("VelviBex.ViewModel.HomeDrawingViewModel_Res", "Exception_UnableToCreateIRomObject", 2)]
        [InlineData("VelviBex.ViewModel.Tools.EditToolPointerForRemoteControl_Res", "ElementHasLowBatteryLevel", 2)]
        [InlineData("VelviBex.ViewModel.Tools.EditToolPointerForRemoteControl_Res", "ElementWithIdHasNoConnection", 2)]
        [InlineData("VelviBex.ViewModel.ValidationRules.TextMemCellValueValidationRule_Res", "ReachedMaximumAllowedCharacters", 1)]
        [InlineData("VelviBex.ViewModel.OptionViewModel_Res", "Exception_TypeIsNotAnEnum", 1)]
        public void EditorMessagesShowEveryValueTheirCallersPass(string resClass, string key, int argCount)
        {
            var resources = new ResourceManager(resClass, typeof(EditToolTypes).Assembly);
            string format = resources.GetString(key, CultureInfo.InvariantCulture);
            object[] args = { "first-arg", "second-arg" };

            string text = string.Format(format, args);

            for (int i = 0; i < args.Length; i++)
                Assert.Equal(i < argCount, text.Contains((string)args[i]));
        }
    }
}
