/*
 * Holds EditableVisual items in the base VectorSubElement, built for a parent Visual, and exposes
 * them as a typed sequence. The typed enumerator reads each item through the indexer, and the
 * non-generic interface forwards to it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using WELLERO.Visuals.Editable;
using WELLERO.Visuals.DisplayOnly;

namespace WELLERO.VectorSubElements
{
    public class EditableVectorSubElement : VectorSubElement<EditableVisual>, IEnumerable<EditableVisual>, IEnumerable
    {
        public EditableVectorSubElement( Visual parent )
            : base( parent )
        {
        }

        // IEnumerable implementation.
        public new IEnumerator<EditableVisual> GetEnumerator()
        {
            // Count is read again on every step, so a change in length during enumeration changes
            // where the loop stops.
            for( int ctr = 0; ctr < this.Count; ctr++ )
                yield return this[ ctr ];
        }

        // IEnumerable implementation.
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ( GetEnumerator() );
        }
    }
}
