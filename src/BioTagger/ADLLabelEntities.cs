/*
 * Holds the activity label names as an array, replaced as a whole each time LoadActivities copies
 * a list into it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;

namespace BioTagger
{
    public class ADLLabelEntities
    {

        #region properties

        public String[] LabelNames { get; internal set; }

        #endregion

        public void LoadActivities(List<String> activities)
        {
            LabelNames = activities.ToArray();
        }
    }
}
