/*
 * One light illumination sample at a timestamp, built either from a value or from a
 * comma-separated line.
 */
using System;

namespace BioTagger
{
    class LightData : DeviceData
    {
        public float illum { get; internal set; }
        public LightData(DateTime dt, float i)
            : base(dt)
        {
            illum = i; 
        } 
        public LightData(DateTime dt, string line)
            : base(dt)
        {
            string[] fields = line.Split(',');
            // The second field is the value; a missing or empty field gives 0.
            if (fields.Length >= 2 && fields[1] != "")
                illum = float.Parse(fields[1]);
            else
                illum = 0F;
        }
        public override string ToString()
        {
            return string.Format("illum={0}", illum);
        }
    }
}
