using System;
using System.Collections.Generic;
using System.Linq;

namespace BioTagger
{
    /// <summary>
    /// One Bluetooth scan result: the devices seen at a timestamp, with hint text for tooltips.
    /// </summary>
    class BluetoothData : DeviceData
    {
        /// <summary>
        /// Comma-separated values grouped as pairs [name, address]
        /// or, when the count is not even but divisible by three, as triples.
        /// </summary>
        public string[][] value { get; internal set; } = new string[0][];

        private string mHintValue = "";

        public BluetoothData(DateTime dt, string value) : base(dt)
        {
            List<string[]> list = new List<string[]>();
            List<string> hintList = new List<string>();
            string[] lis = value.Trim().Split(',');

            // An even count is always read as pairs first, so six fields become three pairs, not
            // two triples.
            if (lis.Length % 2 == 0)
            {
                for (int i = 0; i < lis.Length; i += 2)
                {
                    list.Add(new string[] { lis[i], lis[i + 1] });
                    hintList.Add(string.Format("{0} <{1}>", lis[i], lis[i + 1]));
                }
                // If the count is neither even nor a multiple of three, value stays empty and the
                // hint stays empty.
                this.value = list.ToArray();
                this.mHintValue = string.Join("\n", hintList.ToArray());
            }
            else if (lis.Length % 3 == 0)
            {
                for (int i = 0; i < lis.Length; i += 3)
                {
                    list.Add(new string[] { lis[i], lis[i + 1], lis[i + 2] });
                    hintList.Add(string.Format("{0} <{1}> {2}", lis[i], lis[i + 1], lis[i + 2]));
                }
                this.value = list.ToArray();
                this.mHintValue = string.Join("\n", hintList.ToArray());
            }
        }
        public override string ToString()
        {
            return this.mHintValue;
        }
    }
}
