/*
 * Holds one level reading with its timestamp; ToString shows only the value.
 */
using System;

namespace BioTagger
{
    class MicLevelData : DeviceData
    {

        #region public propertites
        public Single value { get; internal set; }
        #endregion

        #region constructor
        public MicLevelData(DateTime dt, Single value)
            : base(dt)
        {
            this.value = value;
        }
        #endregion

        public override String ToString()
        {
            return this.value.ToString();
        }
    }
}
