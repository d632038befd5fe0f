/*
 * Holds one current and voltage reading with its timestamp, built from two numbers or from a
 * comma-separated line.
 */
using System;

namespace BioTagger
{
    class EmfData : DeviceData
    {

        #region public propertites
        public ushort current { get; internal set; }
        public ushort voltage { get; internal set; }

        #endregion

        #region constructor
        public EmfData(DateTime dt, ushort current, ushort voltage)
            : base(dt)
        {
            this.current = current;
            this.voltage = voltage;
        }

        public EmfData(DateTime dt, String line)
            : base(dt)
        {
            String[] splits = line.Split(',');
            // Current is parsed as a double and cast to ushort, so "12.7" gives 12, while voltage
            // must be a whole number. Empty or missing fields give 0.
            this.current = (splits.Length >= 1 && splits[0].Trim() != String.Empty) ? (ushort)Double.Parse(splits[0]) : (ushort)0;
            this.voltage = (splits.Length >= 2 && splits[1].Trim() != String.Empty) ? ushort.Parse(splits[1]) : (ushort)0;
        }
        #endregion

        public override String ToString()
        {
            return String.Format("{0}, {1}", this.current, this.voltage);
        }
    }
}
