/*
 * Holds one orientation sample as three floats, built from values or from fields 1–3 of a
 * comma-separated line. Field 0 is not read, and missing or empty fields are set to 0. ToString
 * labels the three values azimuth, pitch and roll.
 */
using System;

namespace BioTagger
{
    /// <summary>
    /// UTC datetime with (x, y, z) orientation.
    /// </summary>
    class OrientationData : DeviceData
    {
        // x = azimuth
        public float x { get; internal set; }
        public float y { get; internal set; }
        public float z { get; internal set; }

        public OrientationData(DateTime dt, float x, float y, float z) : base(dt)
        {
            this.x = x; this.y = y; this.z = z;
        }

        public OrientationData(DateTime dt, string line) : base(dt)
        {
            string[] lis = line.Split(',');
            // A non-empty field that is not a number makes float.Parse throw.
            if (lis.Length >= 2 && lis[1] != string.Empty)
            {
                this.x = float.Parse(lis[1]);
            }
            else
            {
                this.x = 0;
            }
            if (lis.Length >= 3 && lis[2] != string.Empty)
            {
                this.y = float.Parse(lis[2]);
            }
            else
            {
                this.y = 0;
            }
            if (lis.Length >= 4 && lis[3] != string.Empty)
            {
                this.z = float.Parse(lis[3]);
            }
            else
            {
                this.z = 0;
            }
        }
        public override string ToString()
        {
            return string.Format("azimuth={0}, pitch={1}, roll={2}", this.x, this.y, this.z);
        }
    }
}
