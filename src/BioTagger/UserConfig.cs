/*
 * Holds capture settings: a time window given by a begin and an end, a camera delay, and two mode
 * flags.
 */
using System;

namespace BioTagger
{
    public class UserConfig
    {
        public DateTime CaptureBegin = DateTime.Now.AddHours(-1);
        public DateTime CaptureEnd = DateTime.Now;
        public bool EasyMode;
        public int CameraDelay;
        public bool OverlappedLabel;

        /// <summary>
        /// This overrides the field initializers, so the window starts one minute ago and ends ten
        /// minutes after that.
        /// </summary>
        public UserConfig()
        {

            CaptureBegin = DateTime.Now.AddMinutes(-1);
            CaptureEnd = CaptureBegin.AddMinutes(10);
        }
        /// <summary>
        /// Nothing checks that capEnd comes after capBeg.
        /// </summary>
        public UserConfig(DateTime capBeg, DateTime capEnd, bool easyMode, int camDelay, bool overlappedLabel)
        {
            CaptureBegin = capBeg;
            CaptureEnd = capEnd;
            EasyMode = easyMode;
            CameraDelay = camDelay;
            OverlappedLabel = overlappedLabel;
        }
    }
}
