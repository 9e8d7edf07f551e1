/*
 * Emulates a C-style pointer into a managed array. The struct pairs an array reference with a
 * 64-bit element offset, and pointer arithmetic returns new values that share the same array
 * instead of copying it. Reads and writes through Value and the indexer go straight to that array
 * at the offset. All offset arithmetic is checked, so overflow throws OverflowException rather
 * than wrapping. Equality needs the same array instance and the same offset.
 */
namespace VelviBex.Model
{
    public struct ArrayPointer<T>
    {
        private T[] array;
        /// <summary>
        /// Offset in elements, not bytes; it may be negative or past the end, and only a
        /// dereference checks it, through the array's own bounds check.
        /// </summary>
        private long address;

        public ArrayPointer(T[] array)
        {
            // A new pointer starts at element 0; default(ArrayPointer<T>) has a null array, so
            // dereferencing it throws NullReferenceException.
            this.array = array;
            this.address = 0;
        }


        public int Address
        {
            // The checked cast throws OverflowException once the offset leaves int range, for
            // example at 3,000,000,000.
            get { return checked((int)this.address); }
            set { this.address = value; }
        }

        public long LongAddress
        {
            get { return this.address; }
            set { this.address = value; }
        }
        /// <summary>
        /// Pokazuje vrijednost pokazivača
        /// </summary>
        public T Value
        {
            // The array is indexed with the long offset directly, so an out-of-range offset throws
            // IndexOutOfRangeException here, not when the pointer moved.
            get { return this.array[this.address]; }
            set { this.array[this.address] = value; }
        }
        /// <summary>
        /// Pokazuje veličinu niza (konstanta)
        /// </summary>
        public int ArrayLength
        {
            get { return this.array.Length; }
        }
        /// <summary>
        /// Pokazuje veličinu niza (konstanta)
        /// </summary>
        public long ArrayLongLength
        {
            get { return this.array.LongLength; }
        }

        public T[] SourceArray
        {
            get { return this.array; }
        }

        public T this[int index]
        {
            // The index is relative to the offset: with the pointer at 5, p[2] reads element 7 and
            // p[-1] reads element 4.
            get { return this.array[checked(this.address + index)]; }
            set { this.array[checked(this.address + index)] = value; }
        }

        public override bool Equals(object obj)
        {
            if (!(obj is ArrayPointer<T>))
                return false;
            ArrayPointer<T> p = (ArrayPointer<T>)obj;
            // Uses the == operator below, so two pointers into different arrays with equal
            // contents are still unequal.
            return this == p;
        }

        public override int GetHashCode()
        {
            // The hash uses only the offset; pointers into different arrays at the same offset
            // share a hash, which Equals then separates.
            return checked((int)this.address);
        }

        public static ArrayPointer<T> operator +(ArrayPointer<T> ap, int offset)
        {
            // Each + builds a new struct over the same array, leaving the operand unchanged.
            return new ArrayPointer<T>(ap.array) { address = checked(ap.address + offset) };
        }

        public static ArrayPointer<T> operator +(ArrayPointer<T> ap, long offset)
        {
            return new ArrayPointer<T>(ap.array) { address = checked(ap.address + offset) };
        }

        public static ArrayPointer<T> operator +(int offset, ArrayPointer<T> ap)
        {
            return new ArrayPointer<T>(ap.array) { address = checked(ap.address + offset) };
        }

        public static ArrayPointer<T> operator +(long offset, ArrayPointer<T> ap)
        {
            return new ArrayPointer<T>(ap.array) { address = checked(ap.address + offset) };
        }

        public static ArrayPointer<T> operator ++(ArrayPointer<T> ap)
        {
            // Returns a new value; p++ on a variable replaces it with this result under the
            // language's rules for ++.
            return new ArrayPointer<T>(ap.array) { address = checked(ap.address + 1) };
        }

        public static ArrayPointer<T> operator --(ArrayPointer<T> ap)
        {
            return new ArrayPointer<T>(ap.array) { address = checked(ap.address - 1) };
        }

        public static bool operator ==(ArrayPointer<T> ap1, ArrayPointer<T> ap2)
        {
            return ap1.array == ap2.array && ap1.address == ap2.address;
        }
        public static bool operator !=(ArrayPointer<T> ap1, ArrayPointer<T> ap2)
        {
            return ap1.array != ap2.array || ap1.address != ap2.address;
        }
    }
}
