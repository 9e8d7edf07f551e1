using VelviBex.Model;
using WELLERO.Model;

namespace VelviBex.ViewModel
{
    /// <summary>
    /// Finds the floor a drawn object is on, so a refresh batch can be split by floor.
    /// </summary>
    internal static class VisualRepresentationExtensions
    {
        /// <summary>
        /// A connection belongs to the floor of its source, a display attached to an element to the
        /// floor of that element, and any other object to the floor up its parent chain (a room or
        /// a mobile display in between). A floor is its own floor.
        /// </summary>
        internal static Floor GetParentFloor(this IVisualRepresentation vr, CorrelationsManager correlations)
        {
            MemCellsConnection connection = vr as MemCellsConnection;
            if (connection != null)
                return (Floor)correlations.IdsToReferences[connection.SourceFloorId];

            IRomObject obj = (IRomObject)vr;
            SpecialVEProperties special = obj as SpecialVEProperties;
            if (special != null && special.Parent != null)
                obj = special.Parent;

            while (!(obj is Floor))
                obj = correlations.IdsToReferences[obj.StandardROMObjectProperties.ParentId];
            return (Floor)obj;
        }
    }
}
