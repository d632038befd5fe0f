/*
 * Holds one row of float values with its timestamp, taken from an array or from a comma-separated
 * line.
 */
using System;
using System.Linq;

namespace BioTagger
{
    class MicData : DeviceData
    {

        #region public propertites
        public Single[] values { get; internal set; }
        #endregion

        #region constructor
        public MicData(DateTime dt, Single[] values) : base(dt)
        {
            this.values = values;
        }

        public MicData(DateTime dt, String line) : base(dt)
        {
            // Every field must parse as a number, or Single.Parse throws. The line must give 12 or
            // 13 values; any other count throws a FormatException.
            Single[] values = Array.ConvertAll<String, Single>(line.Split(','), x => Single.Parse(x));
            if (values.Length == 12 || values.Length == 13)
            {
                this.values = values;
            }
            else
            {
                throw new FormatException("Parameter Length must be 12.");
            }
        }
        #endregion

        public override String ToString()
        {
            return String.Join("\n", Array.ConvertAll<Single, String>(values, x => x.ToString()));
        }
    }
}
