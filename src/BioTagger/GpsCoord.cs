/*
 * A timestamped latitude and longitude point that carries the colors for its map marker and
 * connecting line, ordered by timestamp.
 */
using System;
using System.Drawing;

namespace BioTagger
{
    public class GpsCoord : IComparable
    {
        public double Lat { get; set; }
        public double Lon { get; set; }
        public DateTime Timestamp { get; set; }
        public Color MapPointColor { get; set; }
        public Color MapLineColor { get; set; }

        public GpsCoord(double la, double lo, DateTime t, Color pointCo, Color lineCo)
        {
            Lat = la;
            Lon = lo;
            Timestamp = t;
            MapPointColor = pointCo;
            MapLineColor = lineCo;
        }

        public int CompareTo(object obj)
        {
            // A null argument sorts before this point; any object that is not a GpsCoord throws
            // ArgumentException.
            if (obj == null) return 1;

            GpsCoord other = obj as GpsCoord;
            if (other != null)
                return this.Timestamp.CompareTo(other.Timestamp);
            else
                throw new ArgumentException("Object is not a GpsCoord");
        }
    }
}
