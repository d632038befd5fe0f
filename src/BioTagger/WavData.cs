/*
 * Timestamped sample holding the file path given at construction; it carries nothing else besides
 * the time.
 */
using System;

namespace BioTagger
{
    class WavData : DeviceData
    {

        #region public propertites

        public String filepath { get; internal set; }

        #endregion

        #region constructor
        public WavData(DateTime dt, String filepath)
            : base(dt)
        {
            this.filepath = filepath;
        }
        #endregion

    }
}
