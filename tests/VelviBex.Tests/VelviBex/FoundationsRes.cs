namespace VelviBex.Tests.Foundations
{
    using System.Resources;

    /// <summary>
    /// A Res class as the resource designer writes it: FoundationsRes.resx (neutral) and
    /// FoundationsRes.de.resx are embedded under this class's full name.
    /// </summary>
    internal class FoundationsRes
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                return resourceManager ?? (resourceManager = new ResourceManager(typeof(FoundationsRes).FullName, typeof(FoundationsRes).Assembly));
            }
        }
    }
}
