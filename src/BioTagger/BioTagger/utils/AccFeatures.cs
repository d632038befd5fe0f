/*
 * Holds one set of acceleration features: the same eight statistics for the magnitude and for each
 * of the X, Y and Z axes, plus the acc_extracted flag. The setters are internal, so only code in
 * this assembly can fill the values, while other code can only read them.
 */
namespace BioTagger.BioTagger.utils
{
    /// <summary>
    /// Every group lists its statistics in the same order: mean, 1c, mc, var, energy, kurtosis,
    /// crest, RMS. Keeping that order when adding a statistic keeps the four groups and the
    /// constructor aligned.
    /// </summary>
    public class AccFeatures
    {
        // Acceleration Features
        public bool acc_extracted { get; internal set; }
        /// <summary>
        /// Magnitude group, computed from all three axes together rather than from one axis.
        /// </summary>
        public float acc_mag_mean { get; internal set; }
        /// <summary>
        /// The 1c and mc values are bytes, so they hold only 0 to 255. Storing a larger int count
        /// needs a cast, which wraps the value in an unchecked context.
        /// </summary>
        public byte acc_mag_1c { get; internal set; }
        public byte acc_mag_mc { get; internal set; }
        public float acc_mag_var { get; internal set; }
        public float acc_mag_energy { get; internal set; }
        public float acc_mag_kurtosis { get; internal set; }
        public float acc_mag_crest { get; internal set; }
        public float acc_mag_RMS { get; internal set; }
        /// <summary>
        /// The X, Y and Z groups below repeat the magnitude group's eight statistics for a single
        /// axis.
        /// </summary>
        public float acc_X_mean { get; internal set; }
        public byte acc_X_1c { get; internal set; }
        public byte acc_X_mc { get; internal set; }
        public float acc_X_var { get; internal set; }
        public float acc_X_energy { get; internal set; }
        public float acc_X_kurtosis { get; internal set; }
        public float acc_X_crest { get; internal set; }
        public float acc_X_RMS { get; internal set; }
        public float acc_Y_mean { get; internal set; }
        public byte acc_Y_1c { get; internal set; }
        public byte acc_Y_mc { get; internal set; }
        public float acc_Y_var { get; internal set; }
        public float acc_Y_energy { get; internal set; }
        public float acc_Y_kurtosis { get; internal set; }
        public float acc_Y_crest { get; internal set; }
        public float acc_Y_RMS { get; internal set; }
        public float acc_Z_mean { get; internal set; }
        public byte acc_Z_1c { get; internal set; }
        public byte acc_Z_mc { get; internal set; }
        public float acc_Z_var { get; internal set; }
        public float acc_Z_energy { get; internal set; }
        public float acc_Z_kurtosis { get; internal set; }
        public float acc_Z_crest { get; internal set; }
        public float acc_Z_RMS { get; internal set; }

        /// <summary>
        /// Starts every statistic at zero and acc_extracted at false. A fresh instance therefore
        /// reads as not yet extracted, and its zeros are not mistaken for a real result.
        /// </summary>
        public AccFeatures()
        {
            acc_extracted = false;
            acc_mag_mean = 0;
            acc_mag_1c = 0;
            acc_mag_mc = 0;
            acc_mag_var = 0;
            acc_mag_energy = 0;
            acc_mag_kurtosis = 0;
            acc_mag_crest = 0;
            acc_mag_RMS = 0;
            acc_X_mean = 0;
            acc_X_1c = 0;
            acc_X_mc = 0;
            acc_X_var = 0;
            acc_X_energy = 0;
            acc_X_kurtosis = 0;
            acc_X_crest = 0;
            acc_X_RMS = 0;
            acc_Y_mean = 0;
            acc_Y_1c = 0;
            acc_Y_mc = 0;
            acc_Y_var = 0;
            acc_Y_energy = 0;
            acc_Y_kurtosis = 0;
            acc_Y_crest = 0;
            acc_Y_RMS = 0;
            acc_Z_mean = 0;
            acc_Z_1c = 0;
            acc_Z_mc = 0;
            acc_Z_var = 0;
            acc_Z_energy = 0;
            acc_Z_kurtosis = 0;
            acc_Z_crest = 0;
            acc_Z_RMS = 0;
        }
    }
}
