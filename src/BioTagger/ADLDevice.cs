/*
 * Describes one logger device and builds its display name from type, animal tag and, when animal
 * tags repeat, the logger tag.
 */
namespace BioTagger
{
    public class ADLDevice
    {
        public string AnimalTag { get; set; }
        public int LoggerId { get; set; }
        public string Type { get; set; }
        public string LoggerTag { get; set; }



        public string Option { get; set; }
        public bool Visible { get; set; }


        public bool DuplicateAnimalTags { get; set; }

        public string Name
        {
            get
            {
                // With duplicates flagged, the logger tag is appended in parentheses: Type "acc",
                // AnimalTag "A1" and LoggerTag "L2" give "acc.A1    (L2)"; without the flag the
                // result is "acc.A1".
                if (DuplicateAnimalTags)
                {
                    // An empty animal tag yields the type alone in both branches.
                    if (!AnimalTag.Equals(""))
                    {
                        return string.Format("{0}.{1}    ({2})", Type, AnimalTag, LoggerTag);
                    }
                    else
                    {
                        return Type;
                    }
                }
                else
                {
                    if (!AnimalTag.Equals(""))
                    {
                        return string.Format("{0}.{1}", Type, AnimalTag);
                    }
                    else
                    {
                        return Type;
                    }
                }
            }
        }

        /// <summary>
        /// Chains to the full constructor with empty strings, logger id -1, not visible and no
        /// duplicate flag.
        /// </summary>
        private ADLDevice()
            : this("", "", -1, "", false, "", false)
        {
        }
        public ADLDevice(string type, string animalTag, int loggerId, string loggerTag, bool visible, string option, bool duplicateAnimalTags)
        {
            Type = type;
            LoggerId = loggerId;
            AnimalTag = animalTag;
            LoggerTag = loggerTag;
            Visible = visible;
            Option = option;
            DuplicateAnimalTags = duplicateAnimalTags;
        }
    }
}
