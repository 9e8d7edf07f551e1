namespace VelviBex.Tests.Editor
{
    using global::VelviBex.ViewModel.Tools;
    using Xunit;

    /// <summary>
    /// The home drawing editor is WPF through and through (view models hold Points, Rects and
    /// commands, the model holds visuals); what runs here is the pointer tools' cursors.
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
    }
}
