/*
 * Holds DisplayOnlyVisual items in the base VectorSubElement, built for a parent Visual, and
 * exposes them as a typed sequence. The typed enumerator reads each item through the indexer, and
 * the non-generic interface forwards to it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using WELLERO.Visuals.DisplayOnly;
using WELLERO.Visuals.Editable;

namespace WELLERO.VectorSubElements
{
    public class DisplayOnlyVectorSubElement : VectorSubElement<DisplayOnlyVisual>, IEnumerable<DisplayOnlyVisual>, IEnumerable
    {
        public DisplayOnlyVectorSubElement( Visual parent )
            : base( parent )
        {
        }

        // IEnumerable implementation.
        public new IEnumerator<DisplayOnlyVisual> GetEnumerator()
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
