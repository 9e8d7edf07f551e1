using System;
using System.Collections.Generic;
using System.Text;
using HEL;
using Utils.IO;
using VelviBex.Model;

namespace VelviBex.ViewModel
{
    /// <summary>
    /// Checks the element library after VectorElementsManager has loaded it.
    /// </summary>
    public class LibraryValidationViewModel
    {
        /// <summary>
        /// Compares the definition files under the library's Elements folder with the elements
        /// VectorElementsManager holds. Empty when every file was loaded; otherwise a report naming
        /// each file that was not (unreadable, or a class and protocol pair already taken).
        /// </summary>
        public string ValidateCurrentLibrary()
        {
            var loadedPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (VectorElementsManager.Key key in VectorElementsManager.AllVETypeNumbers)
            {
                loadedPaths.Add(VectorElementsManager.GetResourceDescriptorForTypeNumber(key).Path);
            }

            var notLoaded = new StringBuilder();
            foreach (ResourceDescriptor descriptor in LibraryDirectories.VectorElementsFlatListForResourcesOnly)
            {
                if (!loadedPaths.Contains(descriptor.Path))
                    notLoaded.AppendLine(descriptor.Path);
            }

            return notLoaded.Length == 0 ? string.Empty : string.Format(ViewModel_Res.LibraryValidtationNotLoaded, notLoaded);
        }
    }
}
