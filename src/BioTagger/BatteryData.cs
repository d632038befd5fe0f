/*
 * Holds one battery sample, built either from numeric current and voltage or by splitting a
 * comma-separated text line. A line with exactly eight fields is read as the Android layout, and
 * any other field count is read as the current-and-voltage layout. The string constructor also
 * builds the text that ToString returns, so that text shows the values as they were at
 * construction.
 */
using System;

namespace BioTagger
{
    /// <summary>
    /// 밧데리 데이터
    /// 
    /// for Android device
    /// UTC, health(GOOD), plugged(USB), status(DISCHARGING|NOT_CHARGING|CHARGING), 
    /// present(TRUE|FALSE), scale(100), level(90), voltage(3979), temperature(241)
    /// 
    /// 2017-03-07 20:40:08.630,2017-03-08T02:40:08Z,GOOD,USB,NOT_CHARGING,TRUE,100,92,4048,240
    /// 
    /// for BiologgerTag device
    /// UTC, current, voltage
    /// 
    /// 2017-03-07 20:13:49.300,2017-03-08T02:13:49Z,1419,3959
    /// </summary>
    class BatteryData : DeviceData
    {
        /// <summary>
        /// True only when the line had exactly eight fields. BatteryDataLoader checks it on the
        /// first visible sample to choose a drawing style.
        /// </summary>
        public bool isAndroidData { get; internal set; }
        public UInt16 current { get; internal set; }
        public UInt16 voltage { get; internal set; }

        public string health { get; internal set; }
        public string plugged { get; internal set; }
        public string status { get; internal set; }
        public bool present { get; internal set; }
        public UInt16 scale { get; internal set; }
        public UInt16 level { get; internal set; }
        public UInt16 temperature { get; internal set; }

        /// <summary>
        /// Filled once by the string constructor and returned by ToString. The numeric constructor
        /// leaves it empty.
        /// </summary>
        private string mHintValue = "";

        public BatteryData(DateTime dt, UInt16 current, UInt16 voltage)
            : base(dt)
        {
            this.current = current;
            this.voltage = voltage;
            isAndroidData = false;
        }

        public BatteryData(DateTime dt, string line)
            : base(dt)
        {
            // Fields are split on commas and are not trimmed before parsing. An empty or blank
            // field leaves its property at the default (null, false or 0). Non-numeric text,
            // negative numbers or values above 65535 make UInt16.Parse throw.
            string[] lis = line.Split(',');

            // Example: "GOOD,USB,NOT_CHARGING,TRUE,100,92,4048,240" has eight fields, so
            // health=GOOD, level=92, voltage=4048 and temperature=240.
            if (lis.Length == 8)
            {
                // android format
                if (lis.Length >= 1 && lis[0].Trim() != string.Empty)
                {
                    this.health = lis[0];
                }
                if (lis.Length >= 2 && lis[1].Trim() != string.Empty)
                {
                    this.plugged = lis[1];
                }
                if (lis.Length >= 3 && lis[2].Trim() != string.Empty)
                {
                    this.status = lis[2];
                }
                if (lis.Length >= 4 && lis[3].Trim() != string.Empty)
                {
                    // bool.Parse ignores case, so "TRUE" and "true" both give true.
                    this.present = bool.Parse(lis[3]);
                }
                if (lis.Length >= 5 && lis[4].Trim() != string.Empty)
                {
                    this.scale = UInt16.Parse(lis[4]);
                }
                if (lis.Length >= 6 && lis[5].Trim() != string.Empty)
                {
                    this.level = UInt16.Parse(lis[5]);
                }
                if (lis.Length >= 7 && lis[6].Trim() != string.Empty)
                {
                    this.voltage = UInt16.Parse(lis[6]);
                }
                if (lis.Length >= 8 && lis[7].Trim() != string.Empty)
                {
                    this.temperature = UInt16.Parse(lis[7]);
                }
                this.mHintValue = string.Format("health={0}\nplugged={1}\nstatus={2}\nscale={3}\nlevel={4}\nvoltage={5}\ntemperature={6}", health, plugged, status, scale, level, voltage, temperature);
                this.isAndroidData = true;
            }
            else
            {
                // biologgertag format
                if (lis.Length >= 1 && lis[0].Trim() != string.Empty)
                {
                    // Example: "1419,3959" gives current=1419, voltage=3959 and the hint "1419,
                    // 3959". Fields after the second are ignored.
                    this.current = UInt16.Parse(lis[0]);
                }
                if (lis.Length >= 2 && lis[1].Trim() != string.Empty)
                {
                    this.voltage = UInt16.Parse(lis[1]);
                }
                this.mHintValue = string.Format("{0}, {1}", current, voltage);
                this.isAndroidData = false;
            }
        }

        public override string ToString()
        {
            return this.mHintValue;
        }
    }
}
