/*
 * Base sample type carrying a timestamp. Ordering compares timestamps only, which is how List.Sort
 * puts samples in time order.
 */
using System;

namespace BioTagger
{
    public class DeviceData : IComparable
    {
        #region public properties

        public DateTime dt { get; internal set; }

        #endregion

        #region constructor
        public DeviceData(DateTime dt)
        {
            this.dt = dt;
        }

        #endregion

        public int CompareTo(Object obj)
        {
            return DateTime.Compare(this.dt, ((DeviceData)obj).dt);
        }
    }
}
