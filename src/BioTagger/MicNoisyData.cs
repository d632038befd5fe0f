/*
 * Holds three values with a timestamp, built from numbers or from a comma-separated line. ToString
 * labels x, y and z with names and with the R, G and B colours their lines are drawn in.
 */
using System;

namespace BioTagger
{
    class MicNoisyData : DeviceData
    {

        #region public propertites
        public Single x { get; internal set; }
        public Single y { get; internal set; }
        public Single z { get; internal set; }
        #endregion

        #region constructor
        public MicNoisyData(DateTime dt, Single x, Single y, Single z)
            : base(dt)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public MicNoisyData(DateTime dt, String line)
            : base(dt)
        {
            // Field 0 is ignored and fields 1 to 3 fill x, y and z. Each one defaults to 0 when it
            // is missing or empty, and non-numeric text makes Single.Parse throw.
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
            return String.Format("NofPeaks[R]={0}, MaxPeaks[G]={1}, ZeroCross[B]={2}", this.x, this.y, this.z);
        }
    }
}
