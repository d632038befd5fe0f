
/*
 * Holds feature values for several sensors as plain containers: GPS track statistics split into
 * basic, Manhattan and Euclidean groups, depth and illumination summary statistics with the same
 * layout, and two dead-reckoning values. None of these classes computes anything. Each property
 * has an internal setter, so code outside this assembly can read the values but only code inside
 * it can assign them. Every constructor starts an instance with all flags false and all numbers
 * zero.
 */
namespace BioTagger.BioTagger.utils
{
    /// <summary>
    /// The GPS features come in three groups, each with its own extracted flag, so one group can be
    /// filled while the others still hold the constructor's zeros.
    /// </summary>
    public class GpsFeatures
    {
        /// <summary>
        /// Only the flag tells a new instance apart from one whose computed values happen to be
        /// zero, since both hold zeros in the numeric fields.
        /// </summary>
        public bool gps_extracted { get; internal set; }

        public bool gps_manh_extracted { get; internal set; }
        public bool gps_eucl_extracted { get; internal set; }
        // GPS basic features
        public float gps_lat_var { get; internal set; }
        public float gps_lon_var { get; internal set; }
        /// <summary>
        /// Stored as a byte, so the count can only be 0 to 255; a larger int count must be cast
        /// down before it can be assigned.
        /// </summary>
        public byte gps_lat_zc { get; internal set; } // zc  = zero crossing (below the mean)
        public byte gps_lon_zc { get; internal set; } // zc  = zero crossing (below the mean)

        public float gps_avg_angle { get; internal set; }
        public float gps_var_angle { get; internal set; }
        public float gps_avg_displacement_angle { get; internal set; }

        // GPS manhattan features
        public uint gps_manh_fpt { get; internal set; }

        public float gps_avg_manh_speed { get; internal set; }
        public float gps_var_manh_speed { get; internal set; }
        public float gps_avg_manh_displacement { get; internal set; }
        public float gps_var_manh_displacement { get; internal set; }
        public float gps_max_manh_displacement { get; internal set; }

        public float gps_manh_displacement { get; internal set; }
        public float gps_manh_distance { get; internal set; }

        // GPS euclidean features
        public uint gps_eucl_fpt { get; internal set; }

        public float gps_avg_eucl_speed { get; internal set; }
        public float gps_var_eucl_speed { get; internal set; }
        public float gps_avg_eucl_displacement { get; internal set; }
        public float gps_var_eucl_displacement { get; internal set; }
        public float gps_max_eucl_displacement { get; internal set; }

        public float gps_eucl_displacement { get; internal set; }
        public float gps_eucl_distance { get; internal set; }


        /// <summary>
        /// Every assignment here matches the C# default for its type, so a new instance would hold
        /// the same values without them. The three blocks follow the three flag groups.
        /// </summary>
        public GpsFeatures()
        {
            gps_extracted = false;
            gps_lat_var = 0;
            gps_lon_var = 0;
            gps_lat_zc = 0;
            gps_lon_zc = 0;
            gps_avg_angle = 0;
            gps_var_angle = 0;
            gps_avg_displacement_angle = 0;

            gps_manh_extracted = false;
            gps_manh_fpt = 0;
            gps_avg_manh_speed = 0;
            gps_var_manh_speed = 0;
            gps_avg_manh_displacement = 0;
            gps_var_manh_displacement = 0;
            gps_max_manh_displacement = 0;
            gps_manh_displacement = 0;
            gps_manh_distance = 0;

            gps_eucl_extracted = false;
            gps_eucl_fpt = 0;
            gps_avg_eucl_speed = 0;
            gps_var_eucl_speed = 0;
            gps_avg_eucl_displacement = 0;
            gps_var_eucl_displacement = 0;
            gps_max_eucl_displacement = 0;
            gps_eucl_displacement = 0;
            gps_eucl_distance = 0;
        }
    }

    /// <summary>
    /// The depth and illumination classes match each other field for field. A statistic added to
    /// one has no counterpart in the other unless it is added there as well.
    /// </summary>
    public class DepthFeatures
    {
        public bool depth_extracted { get; internal set; }
        public float depth_mean { get; internal set; }
        public float depth_mean_diff { get; internal set; } // mean difference
        public float depth_min { get; internal set; }
        public float depth_max { get; internal set; }
        /// <summary>
        /// Like the GPS crossing counts, this is a byte, so it can hold at most 255 crossings.
        /// </summary>
        public byte depth_mc { get; internal set; }         // mc  = mean crossing (above the mean)
        public float depth_var { get; internal set; }
        public float depth_range { get; internal set; }     // max - min
        public float depth_energy { get; internal set; }
        public float depth_kurtosis { get; internal set; }
        public float depth_crest { get; internal set; }     // max / RMS
        public float depth_RMS { get; internal set; }       // Root Mean Square

        public DepthFeatures()
        {
            depth_extracted = false;
            depth_mean = 0f;
            depth_mean_diff = 0f;
            depth_min = 0f;
            depth_max = 0f;
            depth_mc = 0;
            depth_var = 0f;
            depth_range = 0f;
            depth_energy = 0f;
            depth_kurtosis = 0f;
            depth_crest = 0f;
            depth_RMS = 0f;
        }
    }

    /// <summary>
    /// Has the same fields, types and starting values as DepthFeatures, under the illum_ prefix.
    /// </summary>
    public class IllumFeatures
    {
        public bool illum_extracted { get; internal set; }
        public float illum_mean { get; internal set; }
        public float illum_mean_diff { get; internal set; } // mean difference
        public float illum_min { get; internal set; }
        public float illum_max { get; internal set; }
        /// <summary>
        /// This is a byte as well, so it is also limited to 255.
        /// </summary>
        public byte illum_mc { get; internal set; }         // mc  = mean crossing (above the mean)
        public float illum_var { get; internal set; }
        public float illum_range { get; internal set; }     // max - min
        public float illum_energy { get; internal set; }
        public float illum_kurtosis { get; internal set; }
        public float illum_crest { get; internal set; }     // max / RMS
        public float illum_RMS { get; internal set; }       // Root Mean Square

        public IllumFeatures()
        {
            illum_extracted = false;
            illum_mean = 0f;
            illum_mean_diff = 0f;
            illum_min = 0f;
            illum_max = 0f;
            illum_mc = 0;
            illum_var = 0f;
            illum_range = 0f;
            illum_energy = 0f;
            illum_kurtosis = 0f;
            illum_crest = 0f;
            illum_RMS = 0f;
        }
    }

    /// <summary>
    /// Holds one extracted flag and two float values, all starting false or zero.
    /// </summary>
    public class DeadReckoningFeatures
    {
        public bool dr_extracted { get; internal set; }
        public float dr_feature1 { get; internal set; }
        public float dr_feature2 { get; internal set; }

        public DeadReckoningFeatures()
        {
            dr_extracted = false;
            dr_feature1 = 0f;
            dr_feature2 = 0f;
        }
    }
}
