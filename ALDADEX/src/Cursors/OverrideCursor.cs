/*
 * Sets the mouse override cursor for as long as an instance lives. A static stack shared by all
 * instances lets nested uses restore the previous cursor, or none, when each one is disposed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace ALDADEX.Cursors
{
    public class OverrideCursor : IDisposable
    {
        private static Stack<Cursor> s_Stack = new Stack<Cursor>();

        public OverrideCursor( Cursor changeToCursor )
        {
            s_Stack.Push( changeToCursor );

            if ( Mouse.OverrideCursor != changeToCursor )
                Mouse.OverrideCursor = changeToCursor;
        }

        public void Dispose()
        {
            s_Stack.Pop();

            Cursor cursor = s_Stack.Count > 0 ?
                cursor = s_Stack.Peek() : null;

            if ( cursor != Mouse.OverrideCursor )
                Mouse.OverrideCursor = cursor;
        }
    }
}
