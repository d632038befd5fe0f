/*
 * One activity class sample at a timestamp, built either from an integer or from a comma-separated
 * line.
 */
using System;

namespace BioTagger
{
    class OnboardClassificationData : DeviceData
    {
        public int acty { get; internal set; }
        public OnboardClassificationData(DateTime dt, int acty)
            : base(dt)
        {
            this.acty = acty;
        }
        public OnboardClassificationData(DateTime dt, string line)
            : base(dt)
        {
            string[] fields = line.Split(',');
            // The second field is parsed as an integer; a missing or empty field gives -1.
            if (fields.Length >= 2 && fields[1] != "")
                acty = Int32.Parse(fields[1]);
            else
                acty = -1;
        }
        public override string ToString()
        {
            return string.Format("activity class={0}", acty);
        }
    }
}
