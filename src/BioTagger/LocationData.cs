/*
 * Holds one position fix, built either from values or from a comma-separated line. In the line,
 * fields 1, 2 and 3 are latitude, longitude and status, and field 0 is not read. ToString gives a
 * three-line summary.
 */
using System;

namespace BioTagger
{
    class LocationData : DeviceData
    {
        public float latitude { get; internal set; }
        public float longitude { get; internal set; }

        public string status { get; internal set; }

        public LocationData(DateTime dt, float lat, float lon, string status)
            : base(dt)
        {
            this.latitude = lat;
            this.longitude = lon;
            this.status = status;
        }

        public LocationData(DateTime dt, string line)
            : base(dt)
        {
            string[] lis = line.Split(',');
            // A missing or empty field gives 0 for a coordinate and "UN" for the status. Any other
            // text goes to float.Parse, which throws if it is not a number.
            if (lis.Length >= 2 && lis[1] != string.Empty)
            {
                this.latitude = float.Parse(lis[1]);
            }
            else
            {
                this.latitude = 0;
            }
            if (lis.Length >= 3 && lis[2] != string.Empty)
            {
                this.longitude = float.Parse(lis[2]);
            }
            else
            {
                this.longitude = 0;
            }
            if (lis.Length >= 4 && lis[3] != string.Empty)
            {
                this.status = lis[3];
            }
            else
            {
                this.status = "UN";
            }
        }
        public override string ToString()
        {
            return string.Format("latitude={0},\nlongitude={1},\nstatus={2}", latitude, longitude, status);
        }
    }
}
