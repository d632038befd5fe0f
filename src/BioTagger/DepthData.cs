/*
 * One depth sample at a timestamp, built either from a value or from a comma-separated line.
 */
using System;

namespace BioTagger
{
    class DepthData : DeviceData
    {
        public float d { get; internal set; }
        public DepthData(DateTime dt, float d)
            : base(dt)
        {
            this.d = d;
        }
        public DepthData(DateTime dt, string line)
            : base(dt)
        {
            string[] fields = line.Split(',');
            // The second field is the value; a missing or empty field gives 0.
            if (fields.Length >= 2 && fields[1] != "")
                d = float.Parse(fields[1]);
            else
                d = 0F;
        }
        public override string ToString()
        {
            return string.Format("depth={0}", d);
        }
    }
}
