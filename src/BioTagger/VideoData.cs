/*
 * Timestamped sample that carries a file path property; the constructor takes only the time.
 */
using System;

namespace BioTagger
{
    class VideoData : DeviceData
    {

        #region public propertites

        public String filepath { get; internal set; }

        #endregion

        #region constructor
        public VideoData(DateTime dt)
            : base(dt)
        {
            this.filepath = this.filepath;
        }
        #endregion

    }
}
