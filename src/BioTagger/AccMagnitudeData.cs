/*
 * One accelerometer magnitude sample at a timestamp, built either from a value or from a
 * comma-separated line.
 */
using System;

namespace BioTagger
{
    class AccMagnitudeData : DeviceData
    {
        public float mag { get; internal set; }
        public AccMagnitudeData(DateTime dt, float mag)
            : base(dt)
        {
            this.mag = mag;
        }
        public AccMagnitudeData(DateTime dt, string line)
            : base(dt)
        {
            string[] fields = line.Split(',');
            // The value is the second field, so "t,0.98" yields 0.98; a missing or empty field
            // gives 1.0.
            if (fields.Length >= 2 && fields[1] != "")
                mag = float.Parse(fields[1]);
            else
                mag = 1.0F;
        }
        public override string ToString()
        {
            return string.Format("magnitude={0}", mag);
        }
    }
}
