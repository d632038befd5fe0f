/*
 * Loader for the camera device type with no draw options. It keeps the base Draw, which draws
 * nothing, and its CreateDataList leaves dataList as it is.
 */
using System;

namespace BioTagger
{
    class VideoDataLoader : AsyncDataLoader
    {
        #region public properties

        #endregion

        #region constructor
        public VideoDataLoader(String type, String animalTag, Int32 loggerId, String loggerTag, Boolean duplicateAnimalTags)
            : base(DeviceConfig.DeviceType.CAM, type, animalTag, loggerId, loggerTag, duplicateAnimalTags)
        {
        }
        #endregion

        protected override void CreateDataList() { }

    }
}
