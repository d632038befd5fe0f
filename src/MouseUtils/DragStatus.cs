/*
 * Records a drag between two comparable values: Start sets both ends to the anchor, Update moves
 * the second end, and Finish or Reset clears On. Begin and End report the smaller and the larger
 * end, so callers get an ordered range whatever the direction of the drag.
 */
using System;

namespace MouseUtils
{
    internal class DragStatus<T> where T : IComparable
    {
        public enum UpdateMode
        {
            BeginValue,
            EndValue
        }

        private T mValue1;
        private T mValue2;

        public bool On { get; internal set; }

        /// <summary>
        /// Only CompareTo results of exactly -1 or 1 count as ordered; when the ends are equal,
        /// both Begin and End return mValue2.
        /// </summary>
        public T Begin { get { return (mValue1.CompareTo(mValue2) == -1) ? mValue1 : mValue2; } }

        public T End { get { return (mValue1.CompareTo(mValue2) == 1) ? mValue1 : mValue2; } }

        public void Start(T pos)
        {
            On = true;
            mValue1 = pos;
            mValue2 = pos;
        }

        public void Update(T pos)
        {
            mValue2 = pos;
        }

        public void Update(T pos, UpdateMode mode)
        {
            if (mode == UpdateMode.BeginValue) { mValue1 = pos; }
            else if (mode == UpdateMode.EndValue) { mValue2 = pos; }
        }

        public void Finish(T pos)
        {
            On = false;
            mValue2 = pos;
        }

        public void Finish()
        {
            On = false;
        }

        public void Reset(T pos)
        {
            On = false;
            mValue1 = pos;
            mValue2 = pos;
        }
    }
}
