namespace TELBEVIO_ENCRYPT
{
    /// <summary>
    /// A position in an array, standing for a C pointer: index 0 is the element at the position.
    /// </summary>
    public class ArrayPointer<T>
    {
        private readonly T[] array;
        private readonly int position;

        public ArrayPointer(T[] array, int position = 0)
        {
            this.array = array;
            this.position = position;
        }

        /// <summary>
        /// Elements left from the position to the end of the array.
        /// </summary>
        public int Length
        {
            get { return array.Length - position; }
        }

        public T this[int index]
        {
            get { return array[position + index]; }
        }

        public ArrayPointer<T> Add(int count)
        {
            return new ArrayPointer<T>(array, position + count);
        }
    }
}
