/*
 * An activity label for one animal tag, spanning a begin time and an end time. It carries an id,
 * the time it was made and a color chosen from a fixed palette. Labels sort by begin time and then
 * by end time, and ToString shows only the last dot-separated part of the activity.
 */
using System;
using System.Drawing;

namespace BioTagger
{
    public class ADLLabel : IComparable
    {
        public int LabelId { get; set; }
        public string AnimalTag { get; set; }

        public string Activity { get; set; }
        public DateTime Begin { get; set; }
        public DateTime End { get; set; }


        public DateTime LabeledTime { get; set; }

        /// <summary>
        /// Palette of 24 colors indexed by GetColor.
        /// </summary>
        private static readonly Color[] labelColors = new Color[] {
            Color.FromArgb(230, 0, 18), Color.FromArgb(235, 97, 0), Color.FromArgb(243, 152, 0), Color.FromArgb(252, 200, 0), Color.FromArgb(255, 251, 0),
            Color.FromArgb(207, 219, 0), Color.FromArgb(143, 195, 31), Color.FromArgb(34, 172, 56), Color.FromArgb(0, 153, 68), Color.FromArgb(0, 155, 107),
            Color.FromArgb(0, 158, 150), Color.FromArgb(0, 160, 193), Color.FromArgb(0, 160, 233), Color.FromArgb(0, 134, 209), Color.FromArgb(0, 104, 183),
            Color.FromArgb(0, 71, 157), Color.FromArgb(29, 32, 136), Color.FromArgb(96, 25, 134), Color.FromArgb(146, 7, 131), Color.FromArgb(190, 0, 129),
            Color.FromArgb(228, 0, 127), Color.FromArgb(229, 0, 106), Color.FromArgb(229, 0, 79), Color.FromArgb(230, 0, 51),
        };

        private ADLLabel()
        {
        }
        public ADLLabel(int label_id, string animal_tag, string act, DateTime s, DateTime e)
        {
            LabelId = label_id;
            Activity = act;
            AnimalTag = animal_tag;
            Begin = s;
            End = e;
            // LabeledTime is the local time of construction; the copy constructor keeps the
            // source's time instead.
            LabeledTime = DateTime.Now;
        }
        public ADLLabel(string animal_tag, string act, DateTime s, DateTime e)
        {
            // Labels made without an id get LabelId -1.
            LabelId = -1;
            Activity = act;
            AnimalTag = animal_tag;
            Begin = s;
            End = e;
            LabeledTime = DateTime.Now;
        }
        public ADLLabel(ADLLabel other)
        {
            LabelId = other.LabelId;
            Activity = other.Activity;
            AnimalTag = other.AnimalTag;
            Begin = other.Begin;
            End = other.End;
            LabeledTime = other.LabeledTime;
        }

        public Color GetColor()
        {
            int seed = 0;
            foreach (char c in Activity)
            {
                // The seed shifts left two bits per character and adds the character code, so "ab"
                // gives 97 and then 97*4+98 = 486; long activity strings wrap around int.
                seed <<= 2;
                seed += (int)c;
            }

            // A Random seeded this way yields the same first value for the same activity text, so
            // equal activities share a color.
            var random = new Random(seed);
            return labelColors[random.Next(labelColors.Length)];
        }

        public override string ToString()
        {
            // With no dot, LastIndexOf is -1 and the whole text is returned; "move.swim" gives
            // "swim".
            return Activity.Substring(Activity.LastIndexOf(".") + 1);
        }

        public int CompareTo(object obj)
        {
            ADLLabel other = (ADLLabel)obj;

            // Equal begin times fall back to comparing end times.
            if (Begin != other.Begin)
                return DateTime.Compare(Begin, other.Begin);
            else
                return DateTime.Compare(End, other.End);
        }
    }
}
