/*
 * Holds one tab-separated scan line with its timestamp. The trimmed text is kept whole, and
 * ToString shows every field after the first, one per line.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BioTagger
{
    class WifiData : DeviceData
    {

        #region public propertites
        public String value { get; internal set; }
        #endregion

        #region constructor
        public WifiData(DateTime dt, String value)
            : base(dt)
        {
            value = value.Trim();
            this.value = value;
            List<String> list = new List<string>();
            String[] splits = value.Split('\t');
            // Field 0 is left out of the hint: "t\tA\tB" gives "A\nB", and a line with no tab
            // gives an empty hint.
            for (Int32 i = 1; i < splits.Length; i++)
            {
                list.Add(splits[i]);
            }
            mHintValue = String.Join("\n", list.ToArray());
        }
        #endregion

        String mHintValue = "";
        public override String ToString()
        {
            return this.mHintValue;
        }
    }
}
