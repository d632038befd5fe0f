/*
 * Holds one three-axis sample with its timestamp. It is built either from three numbers or from
 * one comma-separated line.
 */
using System;

namespace BioTagger
{
    class AccData : DeviceData
    {

        #region public propertites
        public Single x { get; internal set; }
        public Single y { get; internal set; }
        public Single z { get; internal set; }
        #endregion

        #region constructor
        public AccData(DateTime dt, Single x, Single y, Single z) : base(dt)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// Field 0 of the line is skipped, and fields 1 to 3 give x, y and z. A missing or empty
        /// field leaves that axis at 0, so "t,1.5,,2" gives x 1.5, y 0 and z 2. Single.Parse throws
        /// on text that is not a number.
        /// </summary>
        public AccData(DateTime dt, String line) : base(dt)
        {
            String[] splits = line.Split(',');
            if (splits.Length >= 2 && splits[1] != "")
            {
                this.x = Single.Parse(splits[1]);
            }
            else
            {
                this.x = 0;
            }
            if (splits.Length >= 3 && splits[2] != "")
            {
                this.y = Single.Parse(splits[2]);
            }
            else
            {
                this.y = 0;
            }
            if (splits.Length >= 4 && splits[3] != "")
            {
                this.z = Single.Parse(splits[3]);
            }
            else
            {
                this.z = 0;
            }
        }
        #endregion

        public override String ToString()
        {
            return String.Format("x={0}, y={1}, z={2}", this.x, this.y, this.z);
        }
    }
}
