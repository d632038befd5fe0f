/*
 * Turns each logger's time-ordered raw SQLite rows into sliding-window accelerometer, depth,
 * illumination and GPS features, written to per-sensor feature tables with an activity label where
 * one overlaps the window. The constructor validates the window settings, sizes one ring buffer
 * per signal and loads the logger-to-animal map. ExtractFeatures runs a worker thread that, inside
 * one transaction, reads rows in passes of ACC_SAMPLES_PER_SEC, fills the ring buffers and, once a
 * buffer is full, calls the Extract*Features helpers with the oldest-sample index and inserts
 * their results. The calling thread waits in a modal progress dialog that the worker closes. A
 * cancel or any exception rolls everything back.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using System.Data.SQLite;
using System.Diagnostics.Contracts;
using System.Windows.Forms;

using OpenCvSharp;
using BioTagger;

namespace BioTagger.BioTagger.utils
{
    /// <summary>
    /// The ring buffers, their write positions and the current label list are instance fields. The
    /// worker thread in ExtractFeatures writes them and every feature helper reads them. The
    /// Test_Setup methods replace those buffers and their sizes with test values, so running the
    /// tests on an instance changes the window sizes its later extraction uses.
    /// </summary>
    public class FeatureExtraction
    {

        /// <summary>
        /// Per-sensor switches. Each one turns on the buffering of that signal and an insert into
        /// its feature table on every output pass, even on passes where that sensor's own window is
        /// not yet full.
        /// </summary>
        private bool EXTRACT_ACC;
        private bool EXTRACT_GPS;
        private bool EXTRACT_DEPTH;
        private bool EXTRACT_DEAD_RECKONING;
        private bool EXTRACT_ILLUM;

        private int GPS_SAMPLES_PER_MIN;      // Currently only supports 1
        /// <summary>
        /// Besides sizing the accelerometer window, ACC_SAMPLES_PER_SEC is the number of raw rows
        /// read per pass of the extraction loop. Depth, illumination and GPS take at most one
        /// reading from each such group of rows, so their buffers fill one slot per pass.
        /// </summary>
        private int ACC_SAMPLES_PER_SEC;
        private int DEPTH_SAMPLES_PER_SEC;
        private int DEAD_RECKONING_SAMPLES_PER_SEC;
        private int ILLUM_SAMPLES_PER_SEC;

        /// <summary>
        /// Accelerometer options, applied to each sample in this order by ExtractFeatures: a random
        /// per-pass gain, a random per-pass rotation, 8-bit quantisation using ACC_FULL_SCALE, then
        /// the device calibration when APPLY_CALIBRATION finds factors for the logger.
        /// </summary>
        private bool ACC_ADD_ROTATION;
        private bool ACC_ADD_VARIANCE;
        private bool ACC_SIM_8BIT;
        private bool APPLY_CALIBRATION;
        private int ACC_FULL_SCALE;
        
        /// <summary>
        /// Window lengths in the units their names give. Besides sizing the buffers they are
        /// written into each feature row, and the first enabled one (GPS first, converted from
        /// minutes to seconds) sets the span used to measure label overlap.
        /// </summary>
        private int GPS_WINDOW_SIZE_MIN;
        private int ACC_WINDOW_SIZE_SEC;
        private int DEPTH_WINDOW_SIZE_SEC;
        private int ILLUM_WINDOW_SIZE_SEC;
        private int DR_WINDOW_SIZE_SEC;

        /// <summary>
        /// Ring buffer lengths, each the samples per unit times the window length. For an enabled
        /// sensor the constructor keeps every product between 1 and 255, so it fits a byte, matches
        /// the byte loop counters in the statistic helpers and never makes a modulo divide by zero.
        /// </summary>
        private byte GPS_BUFFER_SIZE;
        private byte ACC_BUFFER_SIZE;
        private byte DEPTH_BUFFER_SIZE;
        private byte ILLUM_BUFFER_SIZE;
        private byte DEAD_RECKONING_BUFFER_SIZE;
        /// <summary>
        /// Distance in kilometres that a GPS point must exceed, measured from the window's oldest
        /// point, to end the first-passage time.
        /// </summary>
        private float GPS_FPT_KM;
        /// <summary>
        /// Seconds between consecutive kept timestamps beyond which buffered history counts as
        /// stale and the window fill counts restart. The same limit applies between stored GPS
        /// points.
        /// </summary>
        private int MAX_GAP_SEC;

        private int ACC_SAMPLE_RATE;
        private int ACC_G_SCALE;
        
        /// <summary>
        /// LIMIT_TO_LABELED_DATA narrows the raw query to animals that have labels and drops
        /// windows with no matching label. LABEL_OVERLAP_TYPE is either -1, meaning the label that
        /// contains the window's last timestamp, or a minimum overlap percentage of the window.
        /// </summary>
        private bool LIMIT_TO_LABELED_DATA;
        private int LABEL_OVERLAP_TYPE;

        /// <summary>
        /// Optional depth gate. Thresholds are kept in metres, for the feature rows, and as
        /// pressures in millibars, for comparison with the raw pressure column; a disabled limit
        /// stores 0 in both.
        /// </summary>
        private bool LIMIT_BY_MAX_DEPTH;
        private bool LIMIT_BY_MIN_DEPTH;
        private float PRESSURE_MAX_THRESHOLD_MILLIBARS;
        private float PRESSURE_MIN_THRESHOLD_MILLIBARS;
        private float DEPTH_MAX_THRESHOLD_METERS;
        private float DEPTH_MIN_THRESHOLD_METERS;

        /// <summary>
        /// Select which GPS distance families, taxicab or straight-line, are computed. Either, both
        /// or neither may be on, and a family that is off is written as nulls.
        /// </summary>
        private bool GPS_USE_EUCLIDEAN;
        private bool GPS_USE_MANHATTAN;

        /// <summary>
        /// Latitude and longitude ring buffers in degrees. The rotated pair holds centred
        /// coordinates produced by RotateLatLonMatrix, with longitude offsets scaled by the cosine
        /// of the mean latitude, and reflects only the most recent call.
        /// </summary>
        private float[] latitude_buffer;
        private float[] longitude_buffer;
        private float[] rotatedLatitude_buffer;
        private float[] rotatedLongitude_buffer;

        /// <summary>
        /// The four accelerometer buffers are written at the same index on every row, so they stay
        /// aligned sample by sample; the magnitude is the Euclidean norm of the processed X, Y and
        /// Z values.
        /// </summary>
        private float[] acc_mag_buffer;
        private float[] acc_X_buffer;
        private float[] acc_Y_buffer;
        private float[] acc_Z_buffer;
        /// <summary>
        /// Holds one truncated raw pressure reading per pass, so the depth features are in pressure
        /// units (millibars) rather than metres.
        /// </summary>
        private float[] depth_buffer;
        private float[] illum_buffer;

        private float[] dead_reckoning_buffer;
        /// <summary>
        /// Minute of the day of each stored GPS point, aligned with the latitude and longitude
        /// buffers by index. It provides the time spans between points and detects a second point
        /// in the same minute.
        /// </summary>
        private long[] minute_buffer;

        /// <summary>
        /// Sine and cosine of 0, 45, 90 and 135 degrees, indexed by the rotation step that
        /// RotateLatLonMatrix tries.
        /// </summary>
        private readonly float[] SIN_VALUES = { 0, 0.7071068f, 1, 0.7071068f };
        private readonly float[] COS_VALUES = { 1, 0.7071068f, 0, -0.7071068f };
        private readonly float PI = 3.141593f;
        /// <summary>
        /// Single-precision degree and radian factors used by the bearing, distance and rotation
        /// code.
        /// </summary>
        private readonly float DEG_TO_RAD = 0.0174533f;
        private readonly float RAD_TO_DEG = 57.29578f;
        private readonly float AdjustToKM = 111.1896f;        // Used in Manhattan distance
        /// <summary>
        /// DEG_LEN converts a degree difference into kilometres in both ManhattanDistance and
        /// EuclideanDistance; for example 0.01 degree of latitude gives 1.1025 km.
        /// </summary>
        private readonly float DEG_LEN = 110.25f;             // Used in Euclidean distance
        private readonly ushort R = 6371;                     // radius of Earth in kilometers
        private readonly float RANDOM_ROTATION_SCALE = 0.05f; // Adds +/- 0.05 degrees to each axis
        /// <summary>
        /// Both augmentations are drawn once per pass and shared by every row of that pass: the
        /// gain comes from 0.8 to 1.2 and each rotation angle from -0.05 to 0.05 degrees.
        /// </summary>
        private readonly float RANDOM_VARIANCE_SCALE = 0.2f;  // Adds +/- 20% change to each axis

        private ADLDataContainer adlDataContainer;
        private List<ADLLabel> currLabelList;
        private Dictionary<int, string> loggerIdToAnimalTag;
        /// <summary>
        /// The start form supplies the open dataset connection used by every query. The progress
        /// form supplies the cancel flag and the bar and label updated from the worker thread.
        /// </summary>
        private FormStart start_form;
        private FormProgressBar progress_form;

        /// <summary>
        /// Class used to extract features from raw accelerometer, GPS, and depth data.
        /// </summary>
        public FeatureExtraction(FormStart start_form, FormProgressBar progress_form, bool extractGpsFeatures, bool extractAccFeatures, bool extractDepthFeatures, bool extractIllumFeatures, bool extractDeadReckoningFeatures,
                                bool limitToLabeledData, int labelOverlapType, int gpsWindowSizeMin, int accWindowSizeSec, int depthWindowSizeSec, int illumWindowSizeSec, int drWindowSizeSec,
                                int gpsSamplesPerMin, int accSamplesPerSec, int depthSamplesPerSec, int illumSamplesPerSec, int drSamplesPerSec,
                                bool applyCalibration, int accFullScale, bool accSim8Bit,
                                bool accAddRandomRotations, bool accAddRandomVariance, bool limitByMaxDepth, float depthMaxLimitMeters,
                                bool limitByMinDepth, float depthMinLimitMeters, float gpsFptKm, int gpsMaxGapSec, bool gpsUseEuclidean, bool gpsUseManhattan)
        {
            this.start_form = start_form;
            this.progress_form = progress_form;

            EXTRACT_ACC = extractAccFeatures;
            EXTRACT_GPS = extractGpsFeatures;
            EXTRACT_DEPTH = extractDepthFeatures;
            EXTRACT_ILLUM = extractIllumFeatures;
            EXTRACT_DEAD_RECKONING = extractDeadReckoningFeatures;
            APPLY_CALIBRATION = applyCalibration;
            ACC_SIM_8BIT = accSim8Bit;
            ACC_ADD_VARIANCE = accAddRandomVariance;
            ACC_ADD_ROTATION = accAddRandomRotations;
            ACC_FULL_SCALE = accFullScale;
            GPS_SAMPLES_PER_MIN = gpsSamplesPerMin;
            ACC_SAMPLES_PER_SEC = accSamplesPerSec;
            DEPTH_SAMPLES_PER_SEC = depthSamplesPerSec;
            ILLUM_SAMPLES_PER_SEC = illumSamplesPerSec;
            DEAD_RECKONING_SAMPLES_PER_SEC = drSamplesPerSec;

            // Only one GPS point per minute is supported because the GPS intake detects duplicates
            // by comparing minutes of the day.
            if (GPS_SAMPLES_PER_MIN > 1) { throw new Exception("Currently limited to 1 GPS position per minute."); }

            // Number of GPS positions
            if (GPS_SAMPLES_PER_MIN * gpsWindowSizeMin > 255) { throw new Exception("Currently limited to 255 GPS positions per window."); }
            // The limit is checked before the byte cast, so an oversized product throws instead of
            // wrapping. For example, one point per minute over a 30-minute window gives a 30-point
            // buffer.
            GPS_BUFFER_SIZE = (byte)(GPS_SAMPLES_PER_MIN * gpsWindowSizeMin);
            if (EXTRACT_GPS && GPS_BUFFER_SIZE < 1) { throw new Exception("Please set a window size that includes at least 1 GPS data point when extracting GPS features"); }

            // Example: 25 samples per second over 10 seconds gives 250 and passes, while 11
            // seconds gives 275 and throws.
            if (ACC_SAMPLES_PER_SEC * accWindowSizeSec > 255) { throw new Exception("Currently limited to 255 ACC samples per window."); }
            ACC_BUFFER_SIZE = (byte)(ACC_SAMPLES_PER_SEC * accWindowSizeSec);
            if (EXTRACT_ACC && ACC_BUFFER_SIZE < 1) { throw new Exception("Please set a window size that includes at least 1 ACC data point when extracting ACC features"); }

            // Number of depth readings per window
            if (DEPTH_SAMPLES_PER_SEC * depthWindowSizeSec > 255) { throw new Exception("Currently limited to 255 depth samples per window."); }
            // Depth, illumination and dead reckoning follow the same rule: the product must fit a
            // byte, and it must be at least 1 when that sensor is enabled because the write index
            // is taken modulo this size.
            DEPTH_BUFFER_SIZE = (byte)(DEPTH_SAMPLES_PER_SEC * depthWindowSizeSec);
            if (EXTRACT_DEPTH && DEPTH_BUFFER_SIZE < 1) { throw new Exception("Please set a window size that includes at least 1 depth data point when extracting depth features"); }

            // Number of illumination readings per window
            if (ILLUM_SAMPLES_PER_SEC * illumWindowSizeSec > 255) { throw new Exception("Currently limited to 255 illumination samples per window."); }
            ILLUM_BUFFER_SIZE = (byte)(ILLUM_SAMPLES_PER_SEC * illumWindowSizeSec);
            if (EXTRACT_ILLUM && ILLUM_BUFFER_SIZE < 1) { throw new Exception("Please set a window size that includes at least 1 illumination data point when extracting illumination features"); }

            // Number of dead-reckoning readings per window
            if (DEAD_RECKONING_SAMPLES_PER_SEC * drWindowSizeSec > 255) { throw new Exception("Currently limited to 255 dead reckoning samples per window."); }
            DEAD_RECKONING_BUFFER_SIZE = (byte)(DEAD_RECKONING_SAMPLES_PER_SEC * drWindowSizeSec);
            if (EXTRACT_DEAD_RECKONING && DEAD_RECKONING_BUFFER_SIZE < 1) { throw new Exception("Please set a window size that includes at least 1 dead reckoning data point when extracting dead reckoning features"); }

            // The window lengths are kept alongside the buffer sizes because every feature row
            // records its window length and the label overlap uses one of them.
            GPS_WINDOW_SIZE_MIN = gpsWindowSizeMin;
            ACC_WINDOW_SIZE_SEC = accWindowSizeSec;
            DEPTH_WINDOW_SIZE_SEC = depthWindowSizeSec;
            ILLUM_WINDOW_SIZE_SEC = illumWindowSizeSec;
            DR_WINDOW_SIZE_SEC = drWindowSizeSec;
            MAX_GAP_SEC = gpsMaxGapSec;

            GPS_FPT_KM = gpsFptKm;
            LIMIT_TO_LABELED_DATA = limitToLabeledData;
            LABEL_OVERLAP_TYPE = labelOverlapType;
            LIMIT_BY_MAX_DEPTH = limitByMaxDepth;
            LIMIT_BY_MIN_DEPTH = limitByMinDepth;

            // Pressure limits assume 1000 millibars at the surface plus 100 per metre of depth, so
            // a 10 m limit becomes 2000 millibars and a 2.5 m limit becomes 1250.
            if (LIMIT_BY_MAX_DEPTH)
            {
                PRESSURE_MAX_THRESHOLD_MILLIBARS = depthMaxLimitMeters * 100 + 1000;
                DEPTH_MAX_THRESHOLD_METERS = depthMaxLimitMeters;
            }
            else
            {
                // With a limit off both thresholds are 0, and 0 is also the value the feature rows
                // record for that limit.
                PRESSURE_MAX_THRESHOLD_MILLIBARS = 0;
                DEPTH_MAX_THRESHOLD_METERS = 0;
            }

            if (LIMIT_BY_MIN_DEPTH)
            {
                PRESSURE_MIN_THRESHOLD_MILLIBARS = depthMinLimitMeters * 100 + 1000;
                DEPTH_MIN_THRESHOLD_METERS = depthMinLimitMeters;
            }
            else
            {
                PRESSURE_MIN_THRESHOLD_MILLIBARS = 0;
                DEPTH_MIN_THRESHOLD_METERS = 0;
            }

            GPS_USE_EUCLIDEAN = gpsUseEuclidean;
            GPS_USE_MANHATTAN = gpsUseManhattan;

            // The buffers are allocated once here and reused for every logger. A buffer of length
            // 0 makes the matching Extract*Features method report that nothing was extracted.
            minute_buffer = new long[(int)GPS_BUFFER_SIZE];
            dead_reckoning_buffer = new float[(int)DEAD_RECKONING_BUFFER_SIZE];
            acc_mag_buffer = new float[(int)ACC_BUFFER_SIZE];
            acc_X_buffer = new float[(int)ACC_BUFFER_SIZE];
            acc_Y_buffer = new float[(int)ACC_BUFFER_SIZE];
            acc_Z_buffer = new float[(int)ACC_BUFFER_SIZE];
            depth_buffer = new float[(int)DEPTH_BUFFER_SIZE];
            illum_buffer = new float[(int)ILLUM_BUFFER_SIZE];
            latitude_buffer = new float[(int)GPS_BUFFER_SIZE];
            longitude_buffer = new float[(int)GPS_BUFFER_SIZE];
            rotatedLatitude_buffer = new float[(int)GPS_BUFFER_SIZE];
            rotatedLongitude_buffer = new float[(int)GPS_BUFFER_SIZE];

            // The map is built now so ExtractFeatures knows which loggers to process and which
            // animal tag each feature row carries.
            loggerIdToAnimalTag = new Dictionary<int, string>();
            BuildLoggerIdDicts();
        }

        private void BuildLoggerIdDicts()
        {
            // Clearing first lets the map be rebuilt without keeping loggers that are no longer in
            // the table.
            loggerIdToAnimalTag.Clear();

            // Reads every device row over the start form's dataset connection, which must already
            // be open.
            using (SQLiteCommand cmd = new SQLiteCommand("SELECT logger_id, animal_tag FROM logging_devices", start_form.datasetConnection))
            using (SQLiteDataReader reader = cmd.ExecuteReader())
            {
                // Rows where either column is null are skipped. When one logger_id appears on
                // several rows, the last row read sets its tag.
                if (reader.HasRows)
                    while (reader.Read())
                        if (!reader.IsDBNull(reader.GetOrdinal("animal_tag")) && !reader.IsDBNull(reader.GetOrdinal("logger_id")))
                        {
                            string animal_tag = reader.GetString(reader.GetOrdinal("animal_tag"));
                            int logger_id = reader.GetInt32(reader.GetOrdinal("logger_id"));
                            loggerIdToAnimalTag[logger_id] = animal_tag;
                        }
            }
        }

        /// <summary>
        /// Returns the animal's labels sorted by start time, or an empty list when it has none. The
        /// label-matching loops in ExtractFeatures depend on this order to sweep forward and to
        /// stop at the first label that starts after the window.
        /// </summary>
        private List<ADLLabel> CreateLabelList(string animalTag)
        {
            List<ADLLabel> adlLabels = new List<ADLLabel>();

            using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM labels WHERE animal_tag = @animalTag ORDER BY stt_timestamp ASC", start_form.datasetConnection))
            {
                cmd.Parameters.AddWithValue("animalTag", animalTag);
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {

                    if (reader.HasRows)
                        while (reader.Read())
                        {
                            int labelId = reader.GetInt32(reader.GetOrdinal("label_id"));
                            // Label times are stored as UTC strings and parsed by DateTimeUtils,
                            // the same way as raw-row timestamps, so the two compare directly.
                            DateTime sttTimestamp = DateTimeUtils.UtcStringToUtcDatetime(reader.GetString(reader.GetOrdinal("stt_timestamp")));
                            DateTime stpTimestamp = DateTimeUtils.UtcStringToUtcDatetime(reader.GetString(reader.GetOrdinal("stp_timestamp")));
                            string activity = reader.GetString(reader.GetOrdinal("activity"));
                            adlLabels.Add(new ADLLabel(labelId, animalTag, activity, sttTimestamp, stpTimestamp));
                        }
                }
            }

            return adlLabels;
        }

        /// <summary>
        /// Computes the accelerometer features over the whole ring buffer. Mean, variance, energy,
        /// RMS, kurtosis and crest do not depend on sample order; the crossing counts follow time
        /// order from start_index, the oldest sample once the buffer has wrapped.
        /// </summary>
        public bool ExtractAccFeatures(AccFeatures acc, int start_index)
        {
            // All four accelerometer buffers share ACC_BUFFER_SIZE, so these four blocks run
            // together or not at all. The method returns acc_extracted, which they set to true.
            if (acc_mag_buffer.Length > 0)
            {
                acc.acc_mag_mean = Mean(acc_mag_buffer, ACC_BUFFER_SIZE);
                acc.acc_mag_var = Variance(acc_mag_buffer, ACC_BUFFER_SIZE);
                // The crossing counts pass start_index so consecutive pairs are compared in time
                // order, and the mean crossing uses the mean just computed for the same window.
                acc.acc_mag_1c = RollingOneCross(acc_mag_buffer, ACC_BUFFER_SIZE, start_index);
                acc.acc_mag_mc = RollingMeanCross(acc_mag_buffer, ACC_BUFFER_SIZE, acc.acc_mag_mean, start_index);
                acc.acc_mag_energy = Energy(acc_mag_buffer, ACC_BUFFER_SIZE);
                acc.acc_mag_kurtosis = Kurtosis(acc_mag_buffer, ACC_BUFFER_SIZE);
                acc.acc_mag_crest = Crest(acc_mag_buffer, ACC_BUFFER_SIZE);
                acc.acc_mag_RMS = RMS(acc_mag_buffer, ACC_BUFFER_SIZE);
                acc.acc_extracted = true;
            }

            if (acc_X_buffer.Length > 0)
            {
                acc.acc_X_mean = Mean(acc_X_buffer, ACC_BUFFER_SIZE);
                acc.acc_X_var = Variance(acc_X_buffer, ACC_BUFFER_SIZE);
                acc.acc_X_1c = RollingOneCross(acc_X_buffer, ACC_BUFFER_SIZE, start_index);
                acc.acc_X_mc = RollingMeanCross(acc_X_buffer, ACC_BUFFER_SIZE, acc.acc_X_mean, start_index);
                acc.acc_X_energy = Energy(acc_X_buffer, ACC_BUFFER_SIZE);
                acc.acc_X_kurtosis = Kurtosis(acc_X_buffer, ACC_BUFFER_SIZE);
                acc.acc_X_crest = Crest(acc_X_buffer, ACC_BUFFER_SIZE);
                acc.acc_X_RMS = RMS(acc_X_buffer, ACC_BUFFER_SIZE);
                acc.acc_extracted = true;
            }

            if (acc_Y_buffer.Length > 0)
            {
                acc.acc_Y_mean = Mean(acc_Y_buffer, ACC_BUFFER_SIZE);
                acc.acc_Y_var = Variance(acc_Y_buffer, ACC_BUFFER_SIZE);
                acc.acc_Y_1c = RollingOneCross(acc_Y_buffer, ACC_BUFFER_SIZE, start_index);
                acc.acc_Y_mc = RollingMeanCross(acc_Y_buffer, ACC_BUFFER_SIZE, acc.acc_Y_mean, start_index);
                acc.acc_Y_energy = Energy(acc_Y_buffer, ACC_BUFFER_SIZE);
                acc.acc_Y_kurtosis = Kurtosis(acc_Y_buffer, ACC_BUFFER_SIZE);
                acc.acc_Y_crest = Crest(acc_Y_buffer, ACC_BUFFER_SIZE);
                acc.acc_Y_RMS = RMS(acc_Y_buffer, ACC_BUFFER_SIZE);
                acc.acc_extracted = true;
            }

            if (acc_Z_buffer.Length > 0)
            {
                acc.acc_Z_mean = Mean(acc_Z_buffer, ACC_BUFFER_SIZE);
                acc.acc_Z_var = Variance(acc_Z_buffer, ACC_BUFFER_SIZE);
                acc.acc_Z_1c = RollingOneCross(acc_Z_buffer, ACC_BUFFER_SIZE, start_index);
                acc.acc_Z_mc = RollingMeanCross(acc_Z_buffer, ACC_BUFFER_SIZE, acc.acc_Z_mean, start_index);
                acc.acc_Z_energy = Energy(acc_Z_buffer, ACC_BUFFER_SIZE);
                acc.acc_Z_kurtosis = Kurtosis(acc_Z_buffer, ACC_BUFFER_SIZE);
                acc.acc_Z_crest = Crest(acc_Z_buffer, ACC_BUFFER_SIZE);
                acc.acc_Z_RMS = RMS(acc_Z_buffer, ACC_BUFFER_SIZE);
                acc.acc_extracted = true;
            }

            return acc.acc_extracted;
        }

        /// <summary>
        /// Depth values here are truncated pressures. MeanDiff reduces to (newest - oldest) / (n -
        /// 1), the average change per pass, and the range is max minus min; readings 1010, 1020 and
        /// 1040 in time order give a mean difference of 15 and a range of 30.
        /// </summary>
        public bool ExtractDepthFeatures(DepthFeatures depth, int start_index)
        {
            if (depth_buffer.Length > 0)
            {
                depth.depth_mean = Mean(depth_buffer, DEPTH_BUFFER_SIZE);
                depth.depth_mean_diff = MeanDiff(depth_buffer, DEPTH_BUFFER_SIZE, start_index);
                depth.depth_min = Min(depth_buffer, DEPTH_BUFFER_SIZE);
                depth.depth_max = Max(depth_buffer, DEPTH_BUFFER_SIZE);
                depth.depth_mc = RollingMeanCross(depth_buffer, DEPTH_BUFFER_SIZE, depth.depth_mean, start_index);
                depth.depth_var = Variance(depth_buffer, DEPTH_BUFFER_SIZE);
                depth.depth_range = depth.depth_max - depth.depth_min;
                depth.depth_energy = Energy(depth_buffer, DEPTH_BUFFER_SIZE);
                depth.depth_kurtosis = Kurtosis(depth_buffer, DEPTH_BUFFER_SIZE);
                depth.depth_crest = Crest(depth_buffer, DEPTH_BUFFER_SIZE);
                depth.depth_RMS = RMS(depth_buffer, DEPTH_BUFFER_SIZE);
                depth.depth_extracted = true;
            }

            return depth.depth_extracted;
        }

        /// <summary>
        /// Same statistics as the depth window, over one illumination reading per pass in whatever
        /// unit the illumination column holds.
        /// </summary>
        public bool ExtractIllumFeatures(IllumFeatures illum, int start_index)
        {
            if (illum_buffer.Length > 0)
            {
                illum.illum_mean = Mean(illum_buffer, ILLUM_BUFFER_SIZE);
                illum.illum_mean_diff = MeanDiff(illum_buffer, ILLUM_BUFFER_SIZE, start_index);
                illum.illum_min = Min(illum_buffer, ILLUM_BUFFER_SIZE);
                illum.illum_max = Max(illum_buffer, ILLUM_BUFFER_SIZE);
                illum.illum_mc = RollingMeanCross(illum_buffer, ILLUM_BUFFER_SIZE, illum.illum_mean, start_index);
                illum.illum_var = Variance(illum_buffer, ILLUM_BUFFER_SIZE);
                illum.illum_range = illum.illum_max - illum.illum_min;
                illum.illum_energy = Energy(illum_buffer, ILLUM_BUFFER_SIZE);
                illum.illum_kurtosis = Kurtosis(illum_buffer, ILLUM_BUFFER_SIZE);
                illum.illum_crest = Crest(illum_buffer, ILLUM_BUFFER_SIZE);
                illum.illum_RMS = RMS(illum_buffer, ILLUM_BUFFER_SIZE);
                illum.illum_extracted = true;
            }

            return illum.illum_extracted;
        }

        /// <summary>
        /// Every GPS helper indexes the latitude, longitude and minute buffers at the same ring
        /// positions, so features are computed only when all three have the same non-zero length.
        /// </summary>
        public bool ExtractGpsFeatures(GpsFeatures gps, int start_index)
        {
            // Extract features if all the needed buffers are the correct dimensions etc
            if (latitude_buffer.Length > 0 && latitude_buffer.Length == longitude_buffer.Length && latitude_buffer.Length == minute_buffer.Length)
            {
                // Two-element arrays carry latitude at index 0 and longitude at index 1 between
                // the rotation and crossing helpers.
                float[] lat_lon_mean_temp = new float[2];
                float[] lat_lon_var_temp = new float[2];
                byte[] lat_lon_zc = new byte[2];

                // RotateLatLonMatrix must run first. It fills the mean and variance arrays and the
                // rotated buffers that MeanCrossLatLon reads, which is why the crossing call
                // passes false to skip rotating again.
                RotateLatLonMatrix(lat_lon_mean_temp, lat_lon_var_temp);
                MeanCrossLatLon(lat_lon_zc, false, lat_lon_mean_temp, lat_lon_var_temp, start_index);

                // Index 1 is the rotated-longitude axis chosen by RotateLatLonMatrix and index 0
                // the perpendicular rotated-latitude axis; the crossing counts are taken on those
                // same rotated axes.
                gps.gps_lat_var = lat_lon_var_temp[0];
                gps.gps_lon_var = lat_lon_var_temp[1];
                gps.gps_lat_zc = lat_lon_zc[0];
                gps.gps_lon_zc = lat_lon_zc[1];
                // The angle features are computed whatever the distance-family flags are, and all
                // three take start_index so the point triples follow time order.
                gps.gps_avg_angle = MeanGPSAngle(start_index);
                gps.gps_var_angle = VarianceGPSAngle(start_index);
                gps.gps_avg_displacement_angle = MeanDisplacementAngle(start_index);

                // Every Manhattan feature uses ManhattanDistance in kilometres; the speeds convert
                // kilometres per minute into metres per second.
                if (GPS_USE_MANHATTAN)
                {
                    gps.gps_manh_fpt = FirstPassTime_ManhattanBased(start_index);
                    gps.gps_avg_manh_speed = MeanApproximateSpeed(start_index);
                    gps.gps_var_manh_speed = VarianceApproximateSpeed(start_index);
                    gps.gps_avg_manh_displacement = MeanDisplacement_ManhattanBased(start_index);
                    gps.gps_var_manh_displacement = VarianceDisplacement_ManhattanBased(start_index);
                    gps.gps_max_manh_displacement = MaxDisplacement_ManhattanBased(start_index);
                    gps.gps_manh_displacement = Displacement_ManhattanBased(start_index);
                    gps.gps_manh_distance = Distance_ManhattanBased(start_index);
                    gps.gps_manh_extracted = true;
                }

                // The Euclidean family mirrors the Manhattan one, with straight-line distances
                // that are never larger than the taxicab ones for the same pair of points.
                if (GPS_USE_EUCLIDEAN)
                {
                    gps.gps_eucl_fpt = FirstPassTime_EuclideanBased(start_index);
                    gps.gps_avg_eucl_speed = MeanExactSpeed(start_index);
                    gps.gps_var_eucl_speed = VarianceExactSpeed(start_index);
                    gps.gps_avg_eucl_displacement = MeanDisplacement_EuclideanBased(start_index);
                    gps.gps_var_eucl_displacement = VarianceDisplacement_EuclideanBased(start_index);
                    gps.gps_max_eucl_displacement = MaxDisplacement_EuclideanBased(start_index);
                    gps.gps_eucl_displacement = Displacement_EuclideanBased(start_index);
                    gps.gps_eucl_distance = Distance_EuclideanBased(start_index);
                    gps.gps_eucl_extracted = true;
                }

                // gps_extracted is set even when both distance families are off, so the row still
                // receives the variance, crossing and angle columns.
                gps.gps_extracted = true;
            }

            return gps.gps_extracted;
        }


        public bool ExtractDeadReckoningFeatures(DeadReckoningFeatures dr, float[] dead_reckoning_buffer, int start_index)
        {
            if (dead_reckoning_buffer.Length > 0)
            {
                dr.dr_feature1 = 0;
                dr.dr_feature2 = 0;
                dr.dr_extracted = true;
            }

            return dr.dr_extracted;
        }

        // Test method for Simulate8BitRaw
        public void Test_Simulate8BitRaw()
        {
            // Each value is quantised at a full scale of 8 and must come back within 0.0624 of the
            // input. One 8-bit step at that scale is 8 * 256 / 32767, about 0.0625, so the test
            // allows an error just under one step.
            float[] testcases = { -8.00f, -6.75f, -5.50f, -4.25f, -2.15f, -0.07f, -0.063f, -0.062f, 0.0f, 0.059f, 0.062f, 0.0623f, 0.063f, 0.07f, 5.51f, 6.751f, 8.00f };
            foreach (float test in testcases)
            {
                if (Math.Abs(Simulate8BitRaw(test, 8.0f) - test) > 0.0624)
                {
                    throw new Exception("Simulate8BitRaw returned an invalid value");
                }
            }
        }

        /// <summary>
        /// Maps a value in the range of plus or minus fullScale onto plus or minus 32767 and
        /// truncates toward zero; for example 4.0 at full scale 8 gives 16383.5, stored as 16383.
        /// </summary>
        public short ConvertAccFloatToShort(float AccValue, float fullScale)
        {
            // assumes raw data ranges +/- 32,768
            double maxScale = 32767.0;
            return (short)((AccValue / fullScale) * maxScale);
        }

        /// <summary>
        /// Inverse of ConvertAccFloatToShort: 16383 at full scale 8 gives about 3.99976, so a round
        /// trip loses less than one count.
        /// </summary>
        public float ConvertAccShortToFloat(short AccValue, float fullScale)
        {
            // assumes raw data ranges +/- 32,768
            double maxScale = 32767.0;
            return (float)(fullScale * AccValue / maxScale);
        }

        /// <summary>
        /// Quantises a reading to the resolution an 8-bit sensor would have at the same full scale
        /// by dropping the low byte of its 16-bit value.
        /// </summary>
        public float Simulate8BitRaw(float raw_value, float fullScale)
        {
            short value = ConvertAccFloatToShort(raw_value, fullScale);
            // The arithmetic right shift floors, so positive values move toward zero and negative
            // ones away from it. At full scale 8, 0.07 becomes 286, then 256, giving 0.0625, while
            // -0.07 becomes -286, then -512, giving -0.125.
            value = ((short)((int)(value >> 8) << 8));  // Emulates grabbing first 8 bits... Added parathesis for clarification
            return ConvertAccShortToFloat(value, fullScale);
        }

        // Method for running all tests.
        public bool RunTestCode()
        {
            // Both tests call Test_Setup1, which replaces this instance's buffers and buffer sizes
            // with test values.
            Test_MeanCrossLatLon();
            Test_LatLonAngles();
            return true;
        }

        /// <summary>
        /// Extract features for all loggers in the database, and insert into the tables titled "*_features" where the star is the sensor type.
        /// </summary>
        /// <returns>
        /// The value returned by this method is of type bool.
        /// Returns true if the extraction was aborted or failed.
        /// </returns>
        /// <remarks>
        /// If activity labels are available, then the associated activity will be labeled.
        /// </remarks>
        public bool ExtractFeatures()
        {
            // abort is captured by the worker lambda and set when the user cancels or an exception
            // is caught. This thread reads it only after Join, so the returned value is the final
            // outcome.
            bool abort = false;

            int progressCount = 0;
            // Each logger owns an equal share of the 0 to 100 progress range; with 4 loggers each
            // share is 25 percent.
            float increment = 100f / loggerIdToAnimalTag.Keys.Count;

            Thread worker = new Thread(() =>
            {
                // Every delete and insert for every logger runs in this one transaction, so a
                // cancel or a failure leaves all existing feature tables as they were.
                using (SQLiteTransaction transaction = start_form.datasetConnection.BeginTransaction())
                {
                    try
                    {
                        foreach (int loggerId in loggerIdToAnimalTag.Keys)
                        {
                            {
                                // Progress at the start of a logger is the total of the finished
                                // shares; the third of 4 loggers starts at 50 percent.
                                int progress_int = (int)(progressCount * increment);
                                try
                                {
                                    // The handle and disposal checks keep BeginInvoke from being
                                    // called on a form that is not yet shown or already closed.
                                    if (progress_form.IsHandleCreated && !progress_form.IsDisposed)
                                    {
                                        if (progress_form.abort_transaction)
                                        {
                                            abort = true;
                                        }
                                        else
                                        {
                                            // Controls belong to the UI thread, so the worker
                                            // posts the update with BeginInvoke and continues
                                            // without waiting for it.
                                            progress_form.progressBar1.BeginInvoke((MethodInvoker)delegate
                                            {
                                                progress_form.progressBar1.Value = progress_int;
                                                progress_form.progressLabel.Text = progress_int.ToString() + " %";
                                            });
                                        }
                                    }
                                }
                                catch (Exception) { }
                            }

                            // After a cancel, the remaining loggers are passed over without
                            // reading or deleting anything, and progressCount stops advancing.
                            if (abort)
                                continue;

                            // Set defaults for sensor resolutions
                            int sensor_acc_resolution = 8;
                            // Calibration defaults are identity (factor 1, bias 0), so samples
                            // pass through unchanged when the device has no values. A default
                            // resolution of 8 leaves 8-bit simulation off for devices that report
                            // none.
                            float sensor_calib_acc_x_factor = 1;
                            float sensor_calib_acc_y_factor = 1;
                            float sensor_calib_acc_z_factor = 1;
                            float sensor_calib_acc_x_bias = 0;
                            float sensor_calib_acc_y_bias = 0;
                            float sensor_calib_acc_z_bias = 0;

                            // The device row supplies this logger's sensor resolution and
                            // calibration; if no row matches, the defaults above stay.
                            using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM logging_devices WHERE logger_id = @loggerId", start_form.datasetConnection))
                            {
                                cmd.Parameters.AddWithValue("loggerId", loggerId);
                                using (SQLiteDataReader reader = cmd.ExecuteReader())
                                {
                                    if (reader.HasRows)
                                    {
                                        while (reader.Read())
                                        {
                                            if (!reader.IsDBNull(reader.GetOrdinal("acc_resolution")))
                                                sensor_acc_resolution = reader.GetInt32(reader.GetOrdinal("acc_resolution"));
                                            // Calibration is read only when requested and the X
                                            // factor is present. The other five columns are then
                                            // read without null checks, so a device row must fill
                                            // all six together.
                                            if (APPLY_CALIBRATION)
                                                if (!reader.IsDBNull(reader.GetOrdinal("acc_calib_factor_x")))
                                                {
                                                    sensor_calib_acc_x_factor = (float)reader.GetDouble(reader.GetOrdinal("acc_calib_factor_x"));
                                                    sensor_calib_acc_y_factor = (float)reader.GetDouble(reader.GetOrdinal("acc_calib_factor_y"));
                                                    sensor_calib_acc_z_factor = (float)reader.GetDouble(reader.GetOrdinal("acc_calib_factor_z"));
                                                    sensor_calib_acc_x_bias = (float)reader.GetDouble(reader.GetOrdinal("acc_calib_bias_x"));
                                                    sensor_calib_acc_y_bias = (float)reader.GetDouble(reader.GetOrdinal("acc_calib_bias_y"));
                                                    sensor_calib_acc_z_bias = (float)reader.GetDouble(reader.GetOrdinal("acc_calib_bias_z"));
                                                }
                                        }
                                    }
                                }
                            }

                            // Write positions and fill counts restart for each logger so that
                            // counting starts over; the buffer contents themselves are not
                            // cleared.
                            int acc_buffer_index = 0;
                            int depth_buffer_index = 0;
                            int illum_buffer_index = 0;
                            int gps_buffer_index = 0;
                            int dead_reckoning_buffer_index = 0;
                            int acc_raw_data_count = 0; // count of how many entries in the DataTable actually have a non-null value
                            int gps_raw_data_count = 0;
                            int depth_raw_data_count = 0;
                            int illum_raw_data_count = 0;
                            int dead_reckoning_raw_data_count = 0;
                            // MinValue makes the first kept pass of every logger count as a gap,
                            // which sets the fill counts to their restart values.
                            DateTime last_timestamp = DateTime.MinValue;
                            DateTime last_gps_timestamp = DateTime.MinValue;

                            // The label list is reloaded for each logger and swept forward by
                            // labelIndex as that logger's timestamps increase.
                            currLabelList = CreateLabelList(loggerIdToAnimalTag[loggerId]);

                            // Old features of this logger are deleted only for enabled sensors, so
                            // features of disabled sensors from earlier runs remain in their
                            // tables.
                            if (EXTRACT_ACC)
                                using (SQLiteCommand cmd = new SQLiteCommand("DELETE FROM acc_features WHERE logger_id = @loggerId", start_form.datasetConnection, transaction))
                                {
                                    cmd.Parameters.AddWithValue("loggerId", loggerId);
                                    cmd.ExecuteNonQuery();
                                }

                            if (EXTRACT_DEPTH)
                                using (SQLiteCommand cmd = new SQLiteCommand("DELETE FROM depth_features WHERE logger_id = @loggerId", start_form.datasetConnection, transaction))
                                {
                                    cmd.Parameters.AddWithValue("loggerId", loggerId);
                                    cmd.ExecuteNonQuery();
                                }

                            if (EXTRACT_GPS)
                                using (SQLiteCommand cmd = new SQLiteCommand("DELETE FROM gps_features WHERE logger_id = @loggerId", start_form.datasetConnection, transaction))
                                {
                                    cmd.Parameters.AddWithValue("loggerId", loggerId);
                                    cmd.ExecuteNonQuery();
                                }

                            if (EXTRACT_ILLUM)
                                using (SQLiteCommand cmd = new SQLiteCommand("DELETE FROM illumination_features WHERE logger_id = @loggerId", start_form.datasetConnection, transaction))
                                {
                                    cmd.Parameters.AddWithValue("loggerId", loggerId);
                                    cmd.ExecuteNonQuery();
                                }

                            if (EXTRACT_DEAD_RECKONING)
                                throw new Exception("Not implemented yet");

                            // Parameter names in these statements match those bound by the
                            // Insert*FeatureData methods. All four commands are built, but each is
                            // executed only for an enabled sensor.
                            string insert_acc_query = "INSERT INTO acc_features (logger_id, animal_tag, timestamp, window_size_sec, depth_min_threshold_meters, depth_max_threshold_meters, acc_random_rot_added, " +
                                "acc_random_var_added, acc_sim_8_bit, acc_mag_mean, acc_mag_1c, acc_mag_mc, acc_mag_var, acc_mag_energy, acc_mag_kurtosis, acc_mag_crest, acc_mag_RMS, acc_X_mean, " +
                                "acc_X_1c, acc_X_mc, acc_X_var, acc_X_energy, acc_X_kurtosis, acc_X_crest, acc_X_RMS, acc_Y_mean, acc_Y_1c, acc_Y_mc, acc_Y_var, acc_Y_energy, acc_Y_kurtosis, " +
                                "acc_Y_crest, acc_Y_RMS, acc_Z_mean, acc_Z_1c, acc_Z_mc, acc_Z_var, acc_Z_energy, acc_Z_kurtosis, acc_Z_crest, acc_Z_RMS, label) VALUES " +
                                "(@logger_id, @animal_tag, @timestamp, @window_size_sec, @depth_min_threshold_meters, @depth_max_threshold_meters, @acc_random_rot_added, @acc_random_var_added, " +
                                "@acc_sim_8_bit, @acc_mag_mean, @acc_mag_1c, @acc_mag_mc, @acc_mag_var, @acc_mag_energy, @acc_mag_kurtosis, @acc_mag_crest, @acc_mag_RMS, @acc_X_mean, @acc_X_1c, " +
                                "@acc_X_mc, @acc_X_var, @acc_X_energy, @acc_X_kurtosis, @acc_X_crest, @acc_X_RMS, @acc_Y_mean, @acc_Y_1c, @acc_Y_mc, @acc_Y_var, @acc_Y_energy, @acc_Y_kurtosis, " +
                                "@acc_Y_crest, @acc_Y_RMS, @acc_Z_mean, @acc_Z_1c, @acc_Z_mc, @acc_Z_var, @acc_Z_energy, @acc_Z_kurtosis, @acc_Z_crest, @acc_Z_RMS, @label)";

                            string insert_depth_query = "INSERT INTO depth_features (logger_id, animal_tag, timestamp, window_size_sec, depth_min_threshold_meters, depth_max_threshold_meters, depth_mean, depth_mean_diff, " +
                                "depth_min, depth_max, depth_mc, depth_var, depth_range, depth_energy, depth_kurtosis, depth_crest, depth_RMS, label) VALUES " +
                                "(@logger_id, @animal_tag, @timestamp, @window_size_sec, @depth_min_threshold_meters, @depth_max_threshold_meters, @depth_mean, @depth_mean_diff, @depth_min, @depth_max, @depth_mc, " +
                                "@depth_var, @depth_range, @depth_energy, @depth_kurtosis, @depth_crest, @depth_RMS, @label)";

                            string insert_illum_query = "INSERT INTO illumination_features (logger_id, animal_tag, timestamp, window_size_sec, depth_min_threshold_meters, depth_max_threshold_meters, illum_mean, " +
                                                            "illum_mean_diff, illum_min, illum_max, illum_mc, illum_var, illum_range, illum_energy, illum_kurtosis, illum_crest, illum_RMS, label) VALUES " +
                                                            "(@logger_id, @animal_tag, @timestamp, @window_size_sec, @depth_min_threshold_meters, @depth_max_threshold_meters, " +
                                                            "@illum_mean, @illum_mean_diff, @illum_min, @illum_max, @illum_mc, @illum_var, @illum_range, @illum_energy, @illum_kurtosis, " +
                                                            "@illum_crest, @illum_RMS, @label)";

                            string insert_gps_query = "INSERT INTO gps_features (logger_id, animal_tag, timestamp, window_size_min, " +
                                                        "gps_lat_var, gps_lon_var, gps_lat_zc, gps_lon_zc, gps_avg_angle, gps_var_angle, gps_avg_displacement_angle, gps_manh_fpt, " +
                                                        "gps_avg_manh_speed, gps_var_manh_speed, gps_avg_manh_displacement, gps_var_manh_displacement, gps_max_manh_displacement, " +
                                                        "gps_manh_displacement, gps_manh_distance, gps_eucl_fpt, gps_avg_eucl_speed, gps_var_eucl_speed, gps_avg_eucl_displacement, " +
                                                        "gps_var_eucl_displacement, gps_max_eucl_displacement, gps_eucl_displacement, gps_eucl_distance, label) VALUES " +
                                                        "(@logger_id, @animal_tag, @timestamp, @window_size_min, @gps_lat_var, @gps_lon_var, @gps_lat_zc, @gps_lon_zc, @gps_avg_angle, " +
                                                        "@gps_var_angle, @gps_avg_displacement_angle, @gps_manh_fpt, @gps_avg_manh_speed, @gps_var_manh_speed, " +
                                                        "@gps_avg_manh_displacement, @gps_var_manh_displacement, @gps_max_manh_displacement, @gps_manh_displacement, @gps_manh_distance, " +
                                                        "@gps_eucl_fpt, @gps_avg_eucl_speed, @gps_var_eucl_speed, @gps_avg_eucl_displacement, @gps_var_eucl_displacement, " +
                                                        "@gps_max_eucl_displacement, @gps_eucl_displacement, @gps_eucl_distance, @label)";

                            // Each insert command is built once per logger, bound to the
                            // transaction and reused for every row; the insert methods clear its
                            // parameters after each execution.
                            using (SQLiteCommand acc_insert_cmd = new SQLiteCommand(insert_acc_query, start_form.datasetConnection, transaction))
                            using (SQLiteCommand depth_insert_cmd = new SQLiteCommand(insert_depth_query, start_form.datasetConnection, transaction))
                            using (SQLiteCommand illum_insert_cmd = new SQLiteCommand(insert_illum_query, start_form.datasetConnection, transaction))
                            using (SQLiteCommand gps_insert_cmd = new SQLiteCommand(insert_gps_query, start_form.datasetConnection, transaction))
                            {
                                // The row count is used only as the progress denominator; it is a
                                // float so the progress ratio divides in floating point.
                                float raw_data_length = 0;
                                string raw_count_query = "SELECT COUNT(1) as count FROM raw_data WHERE logger_id = @loggerId";
                                using (SQLiteCommand cmd = new SQLiteCommand(raw_count_query, start_form.datasetConnection, transaction))
                                {
                                    cmd.Parameters.AddWithValue("loggerId", loggerId);
                                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                                    {
                                        while (reader.Read())
                                        {
                                            if (!reader.IsDBNull(reader.GetOrdinal("count")))
                                                raw_data_length = reader.GetInt32(reader.GetOrdinal("count"));
                                        }
                                    }
                                }

                                string query;
                                // With LIMIT_TO_LABELED_DATA only rows of animals that have any
                                // label are read; whether a particular window gets a label is
                                // decided later.
                                if (LIMIT_TO_LABELED_DATA)
                                    query = "SELECT * FROM raw_data WHERE logger_id = @loggerId AND raw_data.animal_tag IN (SELECT DISTINCT animal_tag FROM labels) ORDER BY timestamp ASC";
                                else
                                    query = "SELECT * FROM raw_data WHERE logger_id = @loggerId ORDER BY timestamp ASC";

                                using (SQLiteCommand cmd = new SQLiteCommand(query, start_form.datasetConnection, transaction))
                                {
                                    cmd.Parameters.AddWithValue("loggerId", loggerId);
                                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                                        if (reader.HasRows)
                                        {
                                            // labelIndex persists across passes because windows
                                            // and the sorted labels advance together through time.
                                            int raw_data_index = 0;
                                            int labelIndex = 0;
                                            // The unseeded generator makes the augmented features
                                            // differ between runs.
                                            Random random = new Random();
                                            float random_variance = 0f;
                                            float random_rotation_X = 0f;
                                            float random_rotation_Y = 0f;
                                            float random_rotation_Z = 0f;

                                            // Each iteration is one pass: this Read supplies the
                                            // first row, the inner loop reads the rest, and the
                                            // pass then yields at most one feature row per enabled
                                            // sensor.
                                            while (!abort && reader.Read())
                                            {
                                                // raw_data_index counts passes, not rows, which is
                                                // why the progress formula below multiplies it by
                                                // ACC_SAMPLES_PER_SEC.
                                                raw_data_index++;

                                                try
                                                {
                                                    if (progress_form.IsHandleCreated && !progress_form.IsDisposed)
                                                    {
                                                        if (progress_form.abort_transaction)
                                                        {
                                                            abort = true;
                                                        }
                                                        else if (raw_data_index % 1000 == 0)
                                                        {
                                                            // Within a logger, progress moves from its share
                                                            // start by the fraction of rows read (each pass
                                                            // reads ACC_SAMPLES_PER_SEC rows); for example the
                                                            // second of 4 loggers halfway through gives 25 +
                                                            // 12.5 = 37 %.
                                                            int progress_int = (int)(progressCount * increment + ((float)raw_data_index * ACC_SAMPLES_PER_SEC / raw_data_length * increment));

                                                            // Posted every 1000 passes only, which keeps the
                                                            // number of UI updates small on long recordings.
                                                            progress_form.progressBar1.BeginInvoke((MethodInvoker)delegate
                                                            {
                                                                progress_form.progressBar1.Value = progress_int;
                                                                progress_form.progressLabel.Text = progress_int.ToString() + " %";
                                                            });
                                                        }
                                                    }
                                                }
                                                catch (Exception) { }

                                                // Do not double-add data if the current (highest) index already contains acc data
                                                bool acc_data_added = false;
                                                // These flags limit GPS, depth and illumination to
                                                // their first usable reading in the pass, and the
                                                // accelerometer flag records whether any complete
                                                // row arrived. depthValue stays -1 when no pressure
                                                // was read.
                                                bool gps_data_added = false;
                                                bool depth_data_read = false;
                                                bool illum_data_read = false;
                                                bool dr_data_added = false;
                                                short depthValue = -1;
                                                DateTime timestamp = DateTime.MinValue;

                                                if (ACC_ADD_VARIANCE)
                                                {
                                                    // Drawn once per pass, so all rows of the pass get
                                                    // the same gain; a draw of 0.25 gives 0.25 * 0.4 +
                                                    // 0.8 = 0.9.
                                                    random_variance = (float)random.NextDouble() * (2 * RANDOM_VARIANCE_SCALE) + (1 - RANDOM_VARIANCE_SCALE);
                                                }

                                                if (ACC_ADD_ROTATION)
                                                {
                                                    // Each angle is drawn once per pass, in degrees; a
                                                    // draw of 0.75 gives 0.75 * 0.1 - 0.05 = 0.025.
                                                    random_rotation_X = (float)random.NextDouble() * (2 * RANDOM_ROTATION_SCALE) - RANDOM_ROTATION_SCALE;
                                                    random_rotation_Y = (float)random.NextDouble() * (2 * RANDOM_ROTATION_SCALE) - RANDOM_ROTATION_SCALE;
                                                    random_rotation_Z = (float)random.NextDouble() * (2 * RANDOM_ROTATION_SCALE) - RANDOM_ROTATION_SCALE;
                                                }

                                                // Read in up to ACC_SAMPLES_PER_SEC worth of accelerometer, depth, and GPS data (depending on what is non-null)
                                                for (int second = 0; second < ACC_SAMPLES_PER_SEC; second++)
                                                {
                                                    // The accelerometer index moves only under
                                                    // EXTRACT_ACC, which the constructor pairs with a
                                                    // non-zero ACC_BUFFER_SIZE, so the modulo below
                                                    // always has a non-zero divisor.
                                                    if (EXTRACT_ACC)
                                                    {
                                                        // Process accelerometer data
                                                        if (!reader.IsDBNull(reader.GetOrdinal("acc_x")) && !reader.IsDBNull(reader.GetOrdinal("acc_y")) && !reader.IsDBNull(reader.GetOrdinal("acc_z")))
                                                        {
                                                            // Marks that this pass had at least one complete
                                                            // accelerometer row; a window is emitted only after
                                                            // passes that did.
                                                            acc_data_added = true;

                                                            // raw acceleration in reference frame of tag
                                                            float rawX = (float)reader.GetDouble(reader.GetOrdinal("acc_x"));
                                                            float rawY = (float)reader.GetDouble(reader.GetOrdinal("acc_y"));
                                                            float rawZ = (float)reader.GetDouble(reader.GetOrdinal("acc_z"));

                                                            if (ACC_ADD_VARIANCE)
                                                            {
                                                                rawX *= random_variance;
                                                                rawY *= random_variance;
                                                                rawZ *= random_variance;
                                                            }

                                                            if (ACC_ADD_ROTATION)
                                                            {
                                                                float[] _rotated = { rawX, rawY, rawZ };
                                                                float[] _anglesInDegrees = { random_rotation_X, random_rotation_Y, random_rotation_Z };
                                                                // The angles are in degrees and RotateAxes applies
                                                                // them about X, then Y, then Z.
                                                                float[] _rot = RotateAxes(_rotated, _anglesInDegrees);
                                                                rawX = _rot[0];
                                                                rawY = _rot[1];
                                                                rawZ = _rot[2];
                                                            }

                                                            // Quantisation runs only when the device row reports
                                                            // a resolution other than 8 and ACC_SIM_8BIT is set,
                                                            // using the same ACC_FULL_SCALE for every logger.
                                                            if (sensor_acc_resolution != 8 && ACC_SIM_8BIT)
                                                            {
                                                                rawX = Simulate8BitRaw(rawX, ACC_FULL_SCALE);
                                                                rawY = Simulate8BitRaw(rawY, ACC_FULL_SCALE);
                                                                rawZ = Simulate8BitRaw(rawZ, ACC_FULL_SCALE);
                                                            }

                                                            // Calibration is applied after augmentation and
                                                            // quantisation; for example a raw 0.98 with factor
                                                            // 1.02 and bias 0.01 becomes 1.0096.
                                                            rawX = (rawX * sensor_calib_acc_x_factor) + sensor_calib_acc_x_bias;
                                                            rawY = (rawY * sensor_calib_acc_y_factor) + sensor_calib_acc_y_bias;
                                                            rawZ = (rawZ * sensor_calib_acc_z_factor) + sensor_calib_acc_z_bias;

                                                            // store buffer values
                                                            acc_X_buffer[acc_buffer_index] = rawX;
                                                            acc_Y_buffer[acc_buffer_index] = rawY;
                                                            acc_Z_buffer[acc_buffer_index] = rawZ;
                                                            // The magnitude is computed from the processed axes,
                                                            // so it carries any added gain, rotation,
                                                            // quantisation and calibration.
                                                            acc_mag_buffer[acc_buffer_index] = (float)Math.Sqrt(rawX * rawX + rawY * rawY + rawZ * rawZ);
                                                        }
                                                        else
                                                        {
                                                            // A row missing any axis still takes a slot, stored
                                                            // as zeros, so the window keeps one slot per row and
                                                            // those zeros enter every statistic.
                                                            acc_X_buffer[acc_buffer_index] = 0;
                                                            acc_Y_buffer[acc_buffer_index] = 0;
                                                            acc_Z_buffer[acc_buffer_index] = 0;
                                                            acc_mag_buffer[acc_buffer_index] = 0;
                                                        }

                                                        // The count grows for every row read while
                                                        // EXTRACT_ACC is set, complete or not, and is
                                                        // compared with ACC_BUFFER_SIZE after the pass.
                                                        acc_raw_data_count++;
                                                        acc_buffer_index = (acc_buffer_index + 1) % ACC_BUFFER_SIZE;
                                                    }

                                                    // Only rows with latitude, longitude and timestamp
                                                    // are considered, and only until one is stored in
                                                    // this pass; a candidate rejected for its minute
                                                    // does not block a later row of the same pass.
                                                    if (EXTRACT_GPS && !gps_data_added && !reader.IsDBNull(reader.GetOrdinal("latitude")) && !reader.IsDBNull(reader.GetOrdinal("longitude")) && !reader.IsDBNull(reader.GetOrdinal("timestamp")))
                                                    {
                                                        // Take only the first GPS reading in a minute
                                                        if (GPS_SAMPLES_PER_MIN != 1 || minute_buffer[RollingIndex((gps_buffer_index + GPS_BUFFER_SIZE - 1), GPS_BUFFER_SIZE)] != MinuteOfTheDay(DateTimeUtils.UtcStringToUtcDatetime(reader.GetString(reader.GetOrdinal("timestamp")))))
                                                        {
                                                            gps_data_added = true;
                                                            // Latitude, longitude and minute are written at the
                                                            // same slot so every GPS helper can read all three
                                                            // with one index.
                                                            latitude_buffer[gps_buffer_index] = (float)reader.GetDouble(reader.GetOrdinal("latitude"));
                                                            longitude_buffer[gps_buffer_index] = (float)reader.GetDouble(reader.GetOrdinal("longitude"));

                                                            minute_buffer[gps_buffer_index] = MinuteOfTheDay(DateTimeUtils.UtcStringToUtcDatetime(reader.GetString(reader.GetOrdinal("timestamp"))));

                                                            DateTime gpsTimestamp = DateTimeUtils.UtcStringToUtcDatetime(reader.GetString(reader.GetOrdinal("timestamp")));
                                                            // A gap longer than MAX_GAP_SEC since the last
                                                            // stored point resets the count, so it becomes 1
                                                            // after this point and GPS features wait for a full
                                                            // window of new points.
                                                            if ((gpsTimestamp - last_gps_timestamp).TotalSeconds > MAX_GAP_SEC)
                                                                gps_raw_data_count = 0;

                                                            last_gps_timestamp = gpsTimestamp;
                                                            gps_raw_data_count++;
                                                            gps_buffer_index = (gps_buffer_index + 1) % GPS_BUFFER_SIZE;
                                                        }
                                                    }

                                                    // Pressure is read whenever present, even with
                                                    // EXTRACT_DEPTH off, because the depth limits below
                                                    // test depthValue.
                                                    if (!depth_data_read && !reader.IsDBNull(reader.GetOrdinal("pressure")))
                                                    {
                                                        depth_data_read = true;
                                                        // Casting to short drops the fraction, so 1012.7
                                                        // millibars is stored as 1012.
                                                        depthValue = (short)reader.GetDouble(reader.GetOrdinal("pressure"));
                                                        if (EXTRACT_DEPTH)
                                                        {
                                                            depth_buffer[depth_buffer_index] = depthValue;
                                                            depth_raw_data_count++;
                                                            depth_buffer_index = (depth_buffer_index + 1) % DEPTH_BUFFER_SIZE;
                                                        }
                                                    }

                                                    // Illumination takes one reading per pass like
                                                    // depth, and its buffer index moves only when
                                                    // EXTRACT_ILLUM is set.
                                                    if (EXTRACT_ILLUM && !illum_data_read && !reader.IsDBNull(reader.GetOrdinal("illumination")))
                                                    {
                                                        illum_data_read = true;
                                                        illum_buffer[illum_buffer_index] = (float)reader.GetDouble(reader.GetOrdinal("illumination"));
                                                        illum_raw_data_count++;
                                                        illum_buffer_index = (illum_buffer_index + 1) % ILLUM_BUFFER_SIZE;
                                                    }

                                                    if (EXTRACT_DEAD_RECKONING && !dr_data_added && !reader.IsDBNull(reader.GetOrdinal("mag_x")) && !reader.IsDBNull(reader.GetOrdinal("mag_y")) && !reader.IsDBNull(reader.GetOrdinal("mag_z")))
                                                    {
                                                        dr_data_added = true;
                                                        float magX = (float)reader.GetDouble(reader.GetOrdinal("mag_x"));
                                                        float magY = (float)reader.GetDouble(reader.GetOrdinal("mag_y"));
                                                        float magZ = (float)reader.GetDouble(reader.GetOrdinal("mag_z"));
                                                        dead_reckoning_raw_data_count++;
                                                        dead_reckoning_buffer_index = (dead_reckoning_buffer_index + 1) % DEAD_RECKONING_BUFFER_SIZE;
                                                    }

                                                    // Store the timestamp in the buffer if it is present
                                                    if (!reader.IsDBNull(reader.GetOrdinal("timestamp")))
                                                        timestamp = DateTimeUtils.UtcStringToUtcDatetime(reader.GetString(reader.GetOrdinal("timestamp")));

                                                    // The next row is read except after the last slot,
                                                    // because the outer loop's Read starts the next
                                                    // pass. When rows run out mid-pass, the partial pass
                                                    // is still processed and the outer Read then ends
                                                    // the loop.
                                                    if (second < ACC_SAMPLES_PER_SEC - 1)
                                                        if (!reader.Read())
                                                            break;
                                                }

                                                // continueOnData true means this pass produces no
                                                // output and does not update last_timestamp,
                                                // although its samples are already in the buffers.
                                                bool continueOnData = false;

                                                if (LIMIT_BY_MAX_DEPTH || LIMIT_BY_MIN_DEPTH)
                                                {
                                                    // With either limit on, a pass with no pressure
                                                    // reading is skipped.
                                                    continueOnData = true;
                                                    if (depth_data_read)
                                                        if (LIMIT_BY_MAX_DEPTH && LIMIT_BY_MIN_DEPTH)
                                                        {
                                                            // Both bounds are exclusive: with limits of 2 m and
                                                            // 10 m (1200 and 2000 millibars) a reading of 1500
                                                            // is kept and a reading of 2000 is skipped.
                                                            if (depthValue < PRESSURE_MAX_THRESHOLD_MILLIBARS && depthValue > PRESSURE_MIN_THRESHOLD_MILLIBARS)
                                                                continueOnData = false;
                                                        }
                                                        else if (LIMIT_BY_MAX_DEPTH)
                                                        {
                                                            if (depthValue < PRESSURE_MAX_THRESHOLD_MILLIBARS)
                                                                continueOnData = false;
                                                        }
                                                        else if (LIMIT_BY_MIN_DEPTH)
                                                        {
                                                            if (depthValue > PRESSURE_MIN_THRESHOLD_MILLIBARS)
                                                                continueOnData = false;
                                                        }
                                                }

                                                // check depth limits
                                                if (!continueOnData)
                                                {
                                                    // The pass timestamp is the last non-null one read
                                                    // in the pass. Skipped passes never update
                                                    // last_timestamp, so a long stretch outside the
                                                    // depth limits also counts as a gap; the counts then
                                                    // restart at one second's worth of samples and must
                                                    // rise again to the buffer size before output
                                                    // resumes.
                                                    if ((timestamp - last_timestamp).TotalSeconds > MAX_GAP_SEC)
                                                    {
                                                        acc_raw_data_count = ACC_SAMPLES_PER_SEC;
                                                        depth_raw_data_count = DEPTH_SAMPLES_PER_SEC;
                                                        illum_raw_data_count = ILLUM_SAMPLES_PER_SEC;
                                                        dead_reckoning_raw_data_count = DEAD_RECKONING_SAMPLES_PER_SEC;
                                                    }

                                                    // Only kept passes update last_timestamp, so the gap
                                                    // test measures time between passes that were
                                                    // allowed to produce output.
                                                    last_timestamp = timestamp;

                                                    // Extract and insert accelerometer features if a a given window is filled with accelerometer data, and contains enough depth data
                                                    // Truncate to just date and time
                                                    DateTime truncated = new DateTime(timestamp.Year, timestamp.Month, timestamp.Day, timestamp.Hour, timestamp.Minute, timestamp.Second);

                                                    bool insertedFeatures = false;

                                                    // Fresh objects are created every pass. A sensor
                                                    // whose window is not ready this pass is inserted
                                                    // from its untouched object, and the insert methods
                                                    // write nulls when its extracted flag is not set.
                                                    AccFeatures temp_acc = new AccFeatures();
                                                    DepthFeatures temp_depth = new DepthFeatures();
                                                    IllumFeatures temp_illum = new IllumFeatures();
                                                    GpsFeatures temp_gps = new GpsFeatures();
                                                    DeadReckoningFeatures temp_dr = new DeadReckoningFeatures();

                                                    // The start index passed is the next write slot,
                                                    // which holds the oldest sample once the buffer is
                                                    // full.
                                                    if (EXTRACT_ACC && acc_data_added && acc_raw_data_count >= ACC_BUFFER_SIZE)
                                                    {
                                                        insertedFeatures = true;
                                                        ExtractAccFeatures(temp_acc, acc_buffer_index);
                                                        // Setting the count one pass short of full makes the
                                                        // next complete pass trigger again, so windows slide
                                                        // by one second. With 25 samples per second and 5 s
                                                        // windows the count drops from 125 to 100 and the
                                                        // next 25 rows bring it back to 125.
                                                        acc_raw_data_count = ACC_BUFFER_SIZE - ACC_SAMPLES_PER_SEC;
                                                    }

                                                    if (EXTRACT_DEPTH && depth_data_read && depth_raw_data_count >= DEPTH_BUFFER_SIZE)
                                                    {
                                                        insertedFeatures = true;
                                                        ExtractDepthFeatures(temp_depth, depth_buffer_index);
                                                        // Depth, illumination and GPS add at most one sample
                                                        // per pass, so decrementing keeps them emitting on
                                                        // every pass that adds a sample once the window has
                                                        // filled.
                                                        depth_raw_data_count--;
                                                    }

                                                    if (EXTRACT_ILLUM && illum_data_read && illum_raw_data_count >= ILLUM_BUFFER_SIZE)
                                                    {
                                                        insertedFeatures = true;
                                                        ExtractIllumFeatures(temp_illum, illum_buffer_index);
                                                        illum_raw_data_count--;
                                                    }

                                                    // gps_data_added is true only when a point from a
                                                    // new minute was stored, so GPS features come at
                                                    // most once per new point.
                                                    if (EXTRACT_GPS && gps_data_added && gps_raw_data_count >= GPS_BUFFER_SIZE)
                                                    {
                                                        insertedFeatures = true;
                                                        ExtractGpsFeatures(temp_gps, gps_buffer_index);
                                                        gps_raw_data_count--;
                                                    }

                                                    if (EXTRACT_DEAD_RECKONING && dr_data_added && dead_reckoning_raw_data_count >= DEAD_RECKONING_BUFFER_SIZE)
                                                    {
                                                        insertedFeatures = true;
                                                        ExtractDeadReckoningFeatures(temp_dr, dead_reckoning_buffer, dead_reckoning_buffer_index);
                                                        dead_reckoning_raw_data_count--;
                                                    }

                                                    if (insertedFeatures)
                                                    {
                                                        // With LIMIT_TO_LABELED_DATA the row is dropped
                                                        // unless the label search below finds a match and
                                                        // sets insertedFeatures again.
                                                        if (LIMIT_TO_LABELED_DATA)
                                                            insertedFeatures = false;

                                                        // The label stays empty when nothing matches and is
                                                        // then stored as null.
                                                        string label = "";

                                                        // defaults, using 50% overlap; features will be output at the rate of whichever window size is smallest
                                                        int windowEndseconds = 0;

                                                        // The first enabled sensor, in this fixed order,
                                                        // sets the window length used for label overlap; for
                                                        // example a 5-minute GPS window counts as 300 s even
                                                        // when the accelerometer window is 10 s.
                                                        if (EXTRACT_GPS)
                                                            windowEndseconds = GPS_WINDOW_SIZE_MIN * 60;
                                                        else if (EXTRACT_ACC)
                                                            windowEndseconds = ACC_WINDOW_SIZE_SEC;
                                                        else if (EXTRACT_DEPTH)
                                                            windowEndseconds = DEPTH_WINDOW_SIZE_SEC;
                                                        else if (EXTRACT_ILLUM)
                                                            windowEndseconds = ILLUM_WINDOW_SIZE_SEC;
                                                        else if (EXTRACT_DEAD_RECKONING)
                                                            windowEndseconds = DR_WINDOW_SIZE_SEC;

                                                        // timestampEnd is the earlier edge of the window and
                                                        // timestampStart the later one, the pass's own
                                                        // timestamp; the overlap arithmetic below uses them
                                                        // in that sense.
                                                        DateTime timestampEnd = timestamp.AddSeconds(-windowEndseconds);
                                                        DateTime timestampStart = timestamp;

                                                        // Labels that ended before the window's earlier edge
                                                        // are passed over for good. The loop stops on the
                                                        // last label so labelIndex stays a valid index, and
                                                        // an empty list leaves both loops without
                                                        // iterations.
                                                        for (;labelIndex < currLabelList.Count-1 && timestampEnd > currLabelList[labelIndex].End; ++labelIndex)
                                                        {
                                                        }

                                                        // The scan stops at the first label that starts
                                                        // after the pass timestamp; because labels are
                                                        // sorted by start, no later label can start any
                                                        // earlier.
                                                        for(int j=labelIndex;j < currLabelList.Count; ++j)
                                                        {
                                                            if (timestampStart < currLabelList[j].Begin)
                                                                break;

                                                            // In -1 mode the first label, in start order, whose
                                                            // interval contains the pass timestamp wins; both
                                                            // ends are inclusive.
                                                            if (LABEL_OVERLAP_TYPE == -1)
                                                            {
                                                                if (timestampStart >= currLabelList[j].Begin && timestampStart <= currLabelList[j].End)
                                                                {
                                                                    label = currLabelList[j].Activity;
                                                                    insertedFeatures = true;
                                                                    break;
                                                                }
                                                            }
                                                            else if (timestampEnd < currLabelList[j].End && timestampStart >= currLabelList[j].Begin)
                                                            {
                                                                // A label overlaps when it ends after the earlier
                                                                // edge and starts no later than the pass timestamp;
                                                                // the overlap is the intersection of the two
                                                                // intervals.
                                                                DateTime overlapStart = ((timestampEnd > currLabelList[j].Begin) ? timestampEnd : currLabelList[j].Begin);
                                                                DateTime overlapEnd = ((timestampStart < currLabelList[j].End) ? timestampStart : currLabelList[j].End);
                                                                // Overlap is a truncated percentage of the window: a
                                                                // 60 s window from 12:00:00 to 12:01:00 and a label
                                                                // from 12:00:20 to 12:05:00 share 40 s, giving 66.
                                                                int overlapPercent = (int)(100 * (overlapEnd - overlapStart).TotalMilliseconds / (timestampStart - timestampEnd).TotalMilliseconds);

                                                                // Below LABEL_OVERLAP_TYPE this label is ignored and
                                                                // the scan moves to the next one.
                                                                if (overlapPercent >= LABEL_OVERLAP_TYPE)
                                                                {
                                                                    label = currLabelList[j].Activity;
                                                                    insertedFeatures = true;

                                                                    // At 50 percent or more the label is kept without
                                                                    // checking any later labels.
                                                                    if (overlapPercent >= 50)
                                                                        break;
                                                                    // Otherwise the following labels are checked while
                                                                    // each keeps overlapping the window, and one with an
                                                                    // equal or larger share replaces the current one;
                                                                    // shares of 41 then 58 pick the second.
                                                                    for (int i = 1; i + j < currLabelList.Count; ++i)
                                                                    {
                                                                        if (timestampEnd < currLabelList[j+i].End && timestampStart >= currLabelList[j+i].Begin)
                                                                        {
                                                                            overlapStart = ((timestampEnd > currLabelList[j+i].Begin) ? timestampEnd : currLabelList[j+i].Begin);
                                                                            overlapEnd = ((timestampStart < currLabelList[j+i].End) ? timestampStart : currLabelList[j+i].End);
                                                                            int tmppercent = (int)(100 * (overlapEnd - overlapStart).TotalMilliseconds / (timestampStart - timestampEnd).TotalMilliseconds);

                                                                            if (tmppercent >= overlapPercent)
                                                                            {
                                                                                overlapPercent = tmppercent;
                                                                                // Because the comparison is greater-or-equal, a tie
                                                                                // goes to the later label.
                                                                                label = currLabelList[j + i].Activity;
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            break;
                                                                        }
                                                                    }
                                                                    // The outer scan ends once any label has met the
                                                                    // threshold.
                                                                    break;
                                                                }
                                                            }
                                                        }

                                                        // A row is written for every enabled sensor, all
                                                        // sharing the second-truncated timestamp and the
                                                        // same label.
                                                        if (insertedFeatures)
                                                        {
                                                            if (EXTRACT_ACC)
                                                                InsertAccFeatureData(truncated, loggerId, label, temp_acc, acc_insert_cmd, -1);

                                                            if (EXTRACT_DEPTH)
                                                                InsertDepthFeatureData(truncated, loggerId, label, temp_depth, depth_insert_cmd);

                                                            if (EXTRACT_ILLUM)
                                                                InsertIllumFeatureData(truncated, loggerId, label, temp_illum, illum_insert_cmd);

                                                            if (EXTRACT_GPS)
                                                                InsertGpsFeatureData(truncated, loggerId, label, temp_gps, gps_insert_cmd);
                                                        }
                                                    }
                                                }

                                            }
                                        }
                                }
                            }
                            // Counts finished loggers for the progress bar.
                            progressCount++;
                        }
                        // Reads the cancel flag once more, so a cancel pressed during the last
                        // logger still leads to a rollback.
                        abort = progress_form.abort_transaction;
                        try
                        {
                            if (progress_form.IsHandleCreated && !progress_form.IsDisposed)
                            {
                                // Closing the dialog lets ShowDialog return on the calling thread,
                                // which then waits for the commit or rollback below.
                                progress_form.BeginInvoke((MethodInvoker)delegate
                                {
                                    progress_form.Close();
                                });
                            }
                        }
                        catch (Exception) { }

                        if (abort)
                            transaction.Rollback();
                        else
                            transaction.Commit();
                    }
                    catch (Exception)
                    {
                        // An exception from any logger undoes the changes of every logger
                        // processed so far, not just the one that failed.
                        transaction.Rollback();
                        abort = true;
                        // The progress window is closed on failure too, so ShowDialog returns and
                        // the run is reported as aborted.
                        progress_form.BeginInvoke((MethodInvoker)delegate
                        {
                            progress_form.Close();
                        });
                    }
                }
            });
            // The worker starts before ShowDialog, which blocks this thread until the worker
            // closes the form.
            worker.Start();

            // ShowDialog blocks until the worker closes the form; the join waits for its commit or
            // rollback, so the return value reflects the finished run.
            progress_form.StartPosition = FormStartPosition.CenterParent;
            progress_form.ShowDialog();
            worker.Join();

            return abort;
        }

        /// <summary>
        /// This method transforms the UTC timestamp into a the difference in minutes from 00:00:00
        /// </summary>
        /// <remarks>
        /// Uses the DateTime.Hour and .Minute fields to convert into Time Of Day (TOD) in minutes
        /// </remarks>
        public long MinuteOfTheDay(DateTime timestamp)
        {
            // The date is ignored: 13:45 on any day gives 825, and midnight gives 0.
            return (timestamp.Hour * 60 + timestamp.Minute);
        }

        /// Method provided by the following forums regarding rotating axes by set values (shared in last couple of hours of lab meeting route matching project)
        ///     * https://social.msdn.microsoft.com/Forums/vstudio/en-US/6b6fcae1-de69-4527-8b7a-7c4c45a16593/rotating-3d-objects-on-3-axis-at-the-center-of-the-object-with-raw-xna-framework?forum=xnaframework
        ///     * http://www.gamedev.net/topic/535067-3d-rotation-on-3-axis/
        /// Examples:
        ///     * expected result [1, -1, 2] = RotateAxes([1, 1, 2], [0, 0, 90]);
        ///     * expected result [1.36603, 1.36603, 0.3660307] = RotateAxes([3, 1, 2], [30, -30, 60]);
        public float[] RotateAxes(float[] rawValues, float[] anglesInDegrees)
        {
            // The input array is copied, not changed. Rotations do not commute, so the fixed X, Y,
            // Z order is part of the result, and a zero angle skips its step.
            float[] rotatedValues = { rawValues[0], rawValues[1], rawValues[2] };

            if (anglesInDegrees[0] != 0)
                rotatedValues = RotateXAxis(rotatedValues, anglesInDegrees[0]);

            if (anglesInDegrees[1] != 0)
                rotatedValues = RotateYAxis(rotatedValues, anglesInDegrees[1]);

            if (anglesInDegrees[2] != 0)
                rotatedValues = RotateZAxis(rotatedValues, anglesInDegrees[2]);

            return rotatedValues;
        }

        /// <summary>
        /// Rotates a vector about the X axis by a right-handed angle in degrees, leaving X
        /// unchanged; for example [0, 1, 0] at 90 degrees gives about [0, 0, 1].
        /// </summary>
        public float[] RotateXAxis(float[] rawValues, float angleInDegrees)
        {
            //returns an array (type: float) of rotated X, Y, and Z values
            float[] rotatedValues = new float[3];

            // The trigonometry runs in double precision and results are narrowed to float only
            // when stored.
            double angleInRadians = (Math.PI / 180) * angleInDegrees;
            double cosAng, sinAng;
            cosAng = Math.Cos(angleInRadians);
            sinAng = Math.Sin(angleInRadians);

            rotatedValues[0] = rawValues[0];
            rotatedValues[1] = (float)((rawValues[1] * cosAng) - (rawValues[2] * sinAng));
            rotatedValues[2] = (float)((rawValues[1] * sinAng) + (rawValues[2] * cosAng));

            return rotatedValues;
        }

        /// <summary>
        /// Rotates about the Y axis, leaving Y unchanged; [1, 0, 0] at 90 degrees gives about [0,
        /// 0, -1].
        /// </summary>
        public float[] RotateYAxis(float[] rawValues, float angleInDegrees)
        {
            //returns an array (type: float) of rotated X, Y, and Z values
            float[] rotatedValues = new float[3];

            double angleInRadians = (Math.PI / 180) * angleInDegrees;
            double cosAng, sinAng;
            cosAng = Math.Cos(angleInRadians);
            sinAng = Math.Sin(angleInRadians);

            rotatedValues[0] = (float)((rawValues[2] * sinAng) + (rawValues[0] * cosAng));
            rotatedValues[1] = rawValues[1];
            rotatedValues[2] = (float)((rawValues[2] * cosAng) - (rawValues[0] * sinAng));

            return rotatedValues;
        }

        /// <summary>
        /// Rotates about the Z axis, leaving Z unchanged; [1, 0, 0] at 90 degrees gives about [0,
        /// 1, 0].
        /// </summary>
        public float[] RotateZAxis(float[] rawValues, float angleInDegrees)
        {
            //returns an array (type: float) of rotated X, Y, and Z values
            float[] rotatedValues = new float[3];

            double angleInRadians = (Math.PI / 180) * angleInDegrees;
            double cosAng, sinAng;
            cosAng = Math.Cos(angleInRadians);
            sinAng = Math.Sin(angleInRadians);

            rotatedValues[0] = (float)((rawValues[0] * cosAng) - (rawValues[1] * sinAng));
            rotatedValues[1] = (float)((rawValues[0] * sinAng) + (rawValues[1] * cosAng));
            rotatedValues[2] = rawValues[2];

            return rotatedValues;
        }

        /// <summary>
        /// Binds one accelerometer row and executes it on the reused command. When features were
        /// not extracted every feature column is passed as null while the settings columns are
        /// still filled, and the parameters are cleared afterwards so the next call can add the
        /// same names again.
        /// </summary>
        private bool InsertAccFeatureData(DateTime timestamp, int loggerId, string label, AccFeatures accF, SQLiteCommand cmd, int rotNoiseIndex)
        {
            cmd.Parameters.AddWithValue("logger_id", loggerId);
            // The logger is always a key of the map, because ExtractFeatures only iterates its
            // keys.
            cmd.Parameters.AddWithValue("animal_tag", loggerIdToAnimalTag[loggerId]);
            cmd.Parameters.AddWithValue("timestamp", DateTimeUtils.UtcDatetimeToString(timestamp));
            // The row records the settings that produced it: window length, depth thresholds in
            // metres (0 when a limit is off) and the augmentation flags.
            cmd.Parameters.AddWithValue("window_size_sec", ACC_WINDOW_SIZE_SEC);
            cmd.Parameters.AddWithValue("depth_min_threshold_meters", DEPTH_MIN_THRESHOLD_METERS);
            cmd.Parameters.AddWithValue("depth_max_threshold_meters", DEPTH_MAX_THRESHOLD_METERS);
            cmd.Parameters.AddWithValue("acc_random_rot_added", ACC_ADD_ROTATION);
            cmd.Parameters.AddWithValue("acc_random_var_added", ACC_ADD_VARIANCE);
            cmd.Parameters.AddWithValue("acc_sim_8_bit", ACC_SIM_8BIT);
            if (!accF.acc_extracted)
            {
                cmd.Parameters.AddWithValue("acc_mag_mean", null);
                cmd.Parameters.AddWithValue("acc_mag_1c", null);
                cmd.Parameters.AddWithValue("acc_mag_mc", null);
                cmd.Parameters.AddWithValue("acc_mag_var", null);
                cmd.Parameters.AddWithValue("acc_mag_energy", null);
                cmd.Parameters.AddWithValue("acc_mag_kurtosis", null);
                cmd.Parameters.AddWithValue("acc_mag_crest", null);
                cmd.Parameters.AddWithValue("acc_mag_RMS", null);
                cmd.Parameters.AddWithValue("acc_X_mean", null);
                cmd.Parameters.AddWithValue("acc_X_1c", null);
                cmd.Parameters.AddWithValue("acc_X_mc", null);
                cmd.Parameters.AddWithValue("acc_X_var", null);
                cmd.Parameters.AddWithValue("acc_X_energy", null);
                cmd.Parameters.AddWithValue("acc_X_kurtosis", null);
                cmd.Parameters.AddWithValue("acc_X_crest", null);
                cmd.Parameters.AddWithValue("acc_X_RMS", null);
                cmd.Parameters.AddWithValue("acc_Y_mean", null);
                cmd.Parameters.AddWithValue("acc_Y_1c", null);
                cmd.Parameters.AddWithValue("acc_Y_mc", null);
                cmd.Parameters.AddWithValue("acc_Y_var", null);
                cmd.Parameters.AddWithValue("acc_Y_energy", null);
                cmd.Parameters.AddWithValue("acc_Y_kurtosis", null);
                cmd.Parameters.AddWithValue("acc_Y_crest", null);
                cmd.Parameters.AddWithValue("acc_Y_RMS", null);
                cmd.Parameters.AddWithValue("acc_Z_mean", null);
                cmd.Parameters.AddWithValue("acc_Z_1c", null);
                cmd.Parameters.AddWithValue("acc_Z_mc", null);
                cmd.Parameters.AddWithValue("acc_Z_var", null);
                cmd.Parameters.AddWithValue("acc_Z_energy", null);
                cmd.Parameters.AddWithValue("acc_Z_kurtosis", null);
                cmd.Parameters.AddWithValue("acc_Z_crest", null);
                cmd.Parameters.AddWithValue("acc_Z_RMS", null);
            }
            else
            {
                cmd.Parameters.AddWithValue("acc_mag_mean", accF.acc_mag_mean);
                cmd.Parameters.AddWithValue("acc_mag_1c", accF.acc_mag_1c);
                cmd.Parameters.AddWithValue("acc_mag_mc", accF.acc_mag_mc);
                cmd.Parameters.AddWithValue("acc_mag_var", accF.acc_mag_var);
                cmd.Parameters.AddWithValue("acc_mag_energy", accF.acc_mag_energy);
                cmd.Parameters.AddWithValue("acc_mag_kurtosis", accF.acc_mag_kurtosis);
                cmd.Parameters.AddWithValue("acc_mag_crest", accF.acc_mag_crest);
                cmd.Parameters.AddWithValue("acc_mag_RMS", accF.acc_mag_RMS);
                cmd.Parameters.AddWithValue("acc_X_mean", accF.acc_X_mean);
                cmd.Parameters.AddWithValue("acc_X_1c", accF.acc_X_1c);
                cmd.Parameters.AddWithValue("acc_X_mc", accF.acc_X_mc);
                cmd.Parameters.AddWithValue("acc_X_var", accF.acc_X_var);
                cmd.Parameters.AddWithValue("acc_X_energy", accF.acc_X_energy);
                cmd.Parameters.AddWithValue("acc_X_kurtosis", accF.acc_X_kurtosis);
                cmd.Parameters.AddWithValue("acc_X_crest", accF.acc_X_crest);
                cmd.Parameters.AddWithValue("acc_X_RMS", accF.acc_X_RMS);
                cmd.Parameters.AddWithValue("acc_Y_mean", accF.acc_Y_mean);
                cmd.Parameters.AddWithValue("acc_Y_1c", accF.acc_Y_1c);
                cmd.Parameters.AddWithValue("acc_Y_mc", accF.acc_Y_mc);
                cmd.Parameters.AddWithValue("acc_Y_var", accF.acc_Y_var);
                cmd.Parameters.AddWithValue("acc_Y_energy", accF.acc_Y_energy);
                cmd.Parameters.AddWithValue("acc_Y_kurtosis", accF.acc_Y_kurtosis);
                cmd.Parameters.AddWithValue("acc_Y_crest", accF.acc_Y_crest);
                cmd.Parameters.AddWithValue("acc_Y_RMS", accF.acc_Y_RMS);
                cmd.Parameters.AddWithValue("acc_Z_mean", accF.acc_Z_mean);
                cmd.Parameters.AddWithValue("acc_Z_1c", accF.acc_Z_1c);
                cmd.Parameters.AddWithValue("acc_Z_mc", accF.acc_Z_mc);
                cmd.Parameters.AddWithValue("acc_Z_var", accF.acc_Z_var);
                cmd.Parameters.AddWithValue("acc_Z_energy", accF.acc_Z_energy);
                cmd.Parameters.AddWithValue("acc_Z_kurtosis", accF.acc_Z_kurtosis);
                cmd.Parameters.AddWithValue("acc_Z_crest", accF.acc_Z_crest);
                cmd.Parameters.AddWithValue("acc_Z_RMS", accF.acc_Z_RMS);
            }
            // An empty label, the default when nothing matched, is stored as null rather than an
            // empty string.
            if (string.IsNullOrEmpty(label))
            {
                cmd.Parameters.AddWithValue("label", null);
            }
            else
            {
                cmd.Parameters.AddWithValue("label", label);
            }
            cmd.ExecuteNonQuery();
            // Clearing is needed because the same command object serves the next row and would
            // otherwise hold duplicate parameter names.
            cmd.Parameters.Clear();

            return true;
        }

        /// <summary>
        /// Same pattern as the accelerometer insert, for one depth row whose features are in
        /// truncated pressure units.
        /// </summary>
        private bool InsertDepthFeatureData(DateTime timestamp, int loggerId, string label, DepthFeatures depF, SQLiteCommand cmd)
        {
            cmd.Parameters.AddWithValue("logger_id", loggerId);
            cmd.Parameters.AddWithValue("animal_tag", loggerIdToAnimalTag[loggerId]);
            cmd.Parameters.AddWithValue("timestamp", DateTimeUtils.UtcDatetimeToString(timestamp));
            cmd.Parameters.AddWithValue("window_size_sec", DEPTH_WINDOW_SIZE_SEC);
            cmd.Parameters.AddWithValue("depth_min_threshold_meters", DEPTH_MIN_THRESHOLD_METERS);
            cmd.Parameters.AddWithValue("depth_max_threshold_meters", DEPTH_MAX_THRESHOLD_METERS);
            if (!depF.depth_extracted)
            {
                cmd.Parameters.AddWithValue("depth_mean", null);
                cmd.Parameters.AddWithValue("depth_mean_diff", null);
                cmd.Parameters.AddWithValue("depth_min", null);
                cmd.Parameters.AddWithValue("depth_max", null);
                cmd.Parameters.AddWithValue("depth_mc", null);
                cmd.Parameters.AddWithValue("depth_var", null);
                cmd.Parameters.AddWithValue("depth_range", null);
                cmd.Parameters.AddWithValue("depth_energy", null);
                cmd.Parameters.AddWithValue("depth_kurtosis", null);
                cmd.Parameters.AddWithValue("depth_crest", null);
                cmd.Parameters.AddWithValue("depth_RMS", null);
            }
            else
            {
                cmd.Parameters.AddWithValue("depth_mean", depF.depth_mean);
                cmd.Parameters.AddWithValue("depth_mean_diff", depF.depth_mean_diff);
                cmd.Parameters.AddWithValue("depth_min", depF.depth_min);
                cmd.Parameters.AddWithValue("depth_max", depF.depth_max);
                cmd.Parameters.AddWithValue("depth_mc", depF.depth_mc);
                cmd.Parameters.AddWithValue("depth_var", depF.depth_var);
                cmd.Parameters.AddWithValue("depth_range", depF.depth_range);
                cmd.Parameters.AddWithValue("depth_energy", depF.depth_energy);
                cmd.Parameters.AddWithValue("depth_kurtosis", depF.depth_kurtosis);
                cmd.Parameters.AddWithValue("depth_crest", depF.depth_crest);
                cmd.Parameters.AddWithValue("depth_RMS", depF.depth_RMS);
            }
            if (string.IsNullOrEmpty(label))
            {
                cmd.Parameters.AddWithValue("label", null);
            }
            else
            {
                cmd.Parameters.AddWithValue("label", label);
            }
            cmd.ExecuteNonQuery();
            cmd.Parameters.Clear();

            return true;
        }

        /// <summary>
        /// Same pattern for one illumination row.
        /// </summary>
        private bool InsertIllumFeatureData(DateTime timestamp, int loggerId, string label, IllumFeatures illF, SQLiteCommand cmd)
        {
            cmd.Parameters.AddWithValue("logger_id", loggerId);
            cmd.Parameters.AddWithValue("animal_tag", loggerIdToAnimalTag[loggerId]);
            cmd.Parameters.AddWithValue("timestamp", DateTimeUtils.UtcDatetimeToString(timestamp));
            cmd.Parameters.AddWithValue("window_size_sec", ILLUM_WINDOW_SIZE_SEC);
            cmd.Parameters.AddWithValue("depth_min_threshold_meters", DEPTH_MIN_THRESHOLD_METERS);
            cmd.Parameters.AddWithValue("depth_max_threshold_meters", DEPTH_MAX_THRESHOLD_METERS);
            if (!illF.illum_extracted)
            {
                cmd.Parameters.AddWithValue("illum_mean", null);
                cmd.Parameters.AddWithValue("illum_mean_diff", null);
                cmd.Parameters.AddWithValue("illum_min", null);
                cmd.Parameters.AddWithValue("illum_max", null);
                cmd.Parameters.AddWithValue("illum_mc", null);
                cmd.Parameters.AddWithValue("illum_var", null);
                cmd.Parameters.AddWithValue("illum_range", null);
                cmd.Parameters.AddWithValue("illum_energy", null);
                cmd.Parameters.AddWithValue("illum_kurtosis", null);
                cmd.Parameters.AddWithValue("illum_crest", null);
                cmd.Parameters.AddWithValue("illum_RMS", null);
            }
            else
            {
                cmd.Parameters.AddWithValue("illum_mean", illF.illum_mean);
                cmd.Parameters.AddWithValue("illum_mean_diff", illF.illum_mean_diff);
                cmd.Parameters.AddWithValue("illum_min", illF.illum_min);
                cmd.Parameters.AddWithValue("illum_max", illF.illum_max);
                cmd.Parameters.AddWithValue("illum_mc", illF.illum_mc);
                cmd.Parameters.AddWithValue("illum_var", illF.illum_var);
                cmd.Parameters.AddWithValue("illum_range", illF.illum_range);
                cmd.Parameters.AddWithValue("illum_energy", illF.illum_energy);
                cmd.Parameters.AddWithValue("illum_kurtosis", illF.illum_kurtosis);
                cmd.Parameters.AddWithValue("illum_crest", illF.illum_crest);
                cmd.Parameters.AddWithValue("illum_RMS", illF.illum_RMS);
            }
            if (string.IsNullOrEmpty(label))
            {
                cmd.Parameters.AddWithValue("label", null);
            }
            else
            {
                cmd.Parameters.AddWithValue("label", label);
            }
            cmd.ExecuteNonQuery();
            cmd.Parameters.Clear();

            return true;
        }

        /// <summary>
        /// Binds one GPS row. Beyond the all-null case, each distance family is nulled on its own
        /// when its flag was off, so a row can carry Manhattan features next to null Euclidean
        /// ones.
        /// </summary>
        private bool InsertGpsFeatureData(DateTime timestamp, int loggerId, string label, GpsFeatures gpsF, SQLiteCommand cmd)
        {
            cmd.Parameters.AddWithValue("logger_id", loggerId);
            cmd.Parameters.AddWithValue("animal_tag", loggerIdToAnimalTag[loggerId]);
            cmd.Parameters.AddWithValue("timestamp", DateTimeUtils.UtcDatetimeToString(timestamp));
            // GPS rows record the window in minutes and, unlike the other feature tables, no depth
            // thresholds.
            cmd.Parameters.AddWithValue("window_size_min", GPS_WINDOW_SIZE_MIN);
            if (!gpsF.gps_extracted)
            {
                cmd.Parameters.AddWithValue("gps_lat_var", null);
                cmd.Parameters.AddWithValue("gps_lon_var", null);
                cmd.Parameters.AddWithValue("gps_lat_zc", null);
                cmd.Parameters.AddWithValue("gps_lon_zc", null);
                cmd.Parameters.AddWithValue("gps_avg_angle", null);
                cmd.Parameters.AddWithValue("gps_var_angle", null);
                cmd.Parameters.AddWithValue("gps_avg_displacement_angle", null);
                cmd.Parameters.AddWithValue("gps_manh_fpt", null);
                cmd.Parameters.AddWithValue("gps_avg_manh_speed", null);
                cmd.Parameters.AddWithValue("gps_var_manh_speed", null);
                cmd.Parameters.AddWithValue("gps_avg_manh_displacement", null);
                cmd.Parameters.AddWithValue("gps_var_manh_displacement", null);
                cmd.Parameters.AddWithValue("gps_max_manh_displacement", null);
                cmd.Parameters.AddWithValue("gps_manh_displacement", null);
                cmd.Parameters.AddWithValue("gps_manh_distance", null);
                cmd.Parameters.AddWithValue("gps_eucl_fpt", null);
                cmd.Parameters.AddWithValue("gps_avg_eucl_speed", null);
                cmd.Parameters.AddWithValue("gps_var_eucl_speed", null);
                cmd.Parameters.AddWithValue("gps_avg_eucl_displacement", null);
                cmd.Parameters.AddWithValue("gps_var_eucl_displacement", null);
                cmd.Parameters.AddWithValue("gps_max_eucl_displacement", null);
                cmd.Parameters.AddWithValue("gps_eucl_displacement", null);
                cmd.Parameters.AddWithValue("gps_eucl_distance", null);
            }
            else
            {
                cmd.Parameters.AddWithValue("gps_lat_var", gpsF.gps_lat_var);
                cmd.Parameters.AddWithValue("gps_lon_var", gpsF.gps_lon_var);
                cmd.Parameters.AddWithValue("gps_lat_zc", gpsF.gps_lat_zc);
                cmd.Parameters.AddWithValue("gps_lon_zc", gpsF.gps_lon_zc);
                cmd.Parameters.AddWithValue("gps_avg_angle", gpsF.gps_avg_angle);
                cmd.Parameters.AddWithValue("gps_var_angle", gpsF.gps_var_angle);
                cmd.Parameters.AddWithValue("gps_avg_displacement_angle", gpsF.gps_avg_displacement_angle);
                if (gpsF.gps_manh_extracted)
                {
                    cmd.Parameters.AddWithValue("gps_manh_fpt", gpsF.gps_manh_fpt);
                    cmd.Parameters.AddWithValue("gps_avg_manh_speed", gpsF.gps_avg_manh_speed);
                    cmd.Parameters.AddWithValue("gps_var_manh_speed", gpsF.gps_var_manh_speed);
                    cmd.Parameters.AddWithValue("gps_avg_manh_displacement", gpsF.gps_avg_manh_displacement);
                    cmd.Parameters.AddWithValue("gps_var_manh_displacement", gpsF.gps_var_manh_displacement);
                    cmd.Parameters.AddWithValue("gps_max_manh_displacement", gpsF.gps_max_manh_displacement);
                    cmd.Parameters.AddWithValue("gps_manh_displacement", gpsF.gps_manh_displacement);
                    cmd.Parameters.AddWithValue("gps_manh_distance", gpsF.gps_manh_distance);
                }
                else
                {
                    cmd.Parameters.AddWithValue("gps_manh_fpt", null);
                    cmd.Parameters.AddWithValue("gps_avg_manh_speed", null);
                    cmd.Parameters.AddWithValue("gps_var_manh_speed", null);
                    cmd.Parameters.AddWithValue("gps_avg_manh_displacement", null);
                    cmd.Parameters.AddWithValue("gps_var_manh_displacement", null);
                    cmd.Parameters.AddWithValue("gps_max_manh_displacement", null);
                    cmd.Parameters.AddWithValue("gps_manh_displacement", null);
                    cmd.Parameters.AddWithValue("gps_manh_distance", null);
                }
                if (gpsF.gps_eucl_extracted)
                {
                    cmd.Parameters.AddWithValue("gps_eucl_fpt", gpsF.gps_eucl_fpt);
                    cmd.Parameters.AddWithValue("gps_avg_eucl_speed", gpsF.gps_avg_eucl_speed);
                    cmd.Parameters.AddWithValue("gps_var_eucl_speed", gpsF.gps_var_eucl_speed);
                    cmd.Parameters.AddWithValue("gps_avg_eucl_displacement", gpsF.gps_avg_eucl_displacement);
                    cmd.Parameters.AddWithValue("gps_var_eucl_displacement", gpsF.gps_var_eucl_displacement);
                    cmd.Parameters.AddWithValue("gps_max_eucl_displacement", gpsF.gps_max_eucl_displacement);
                    cmd.Parameters.AddWithValue("gps_eucl_displacement", gpsF.gps_eucl_displacement);
                    cmd.Parameters.AddWithValue("gps_eucl_distance", gpsF.gps_eucl_distance);
                }
                else
                {
                    cmd.Parameters.AddWithValue("gps_eucl_fpt", null);
                    cmd.Parameters.AddWithValue("gps_avg_eucl_speed", null);
                    cmd.Parameters.AddWithValue("gps_var_eucl_speed", null);
                    cmd.Parameters.AddWithValue("gps_avg_eucl_displacement", null);
                    cmd.Parameters.AddWithValue("gps_var_eucl_displacement", null);
                    cmd.Parameters.AddWithValue("gps_max_eucl_displacement", null);
                    cmd.Parameters.AddWithValue("gps_eucl_displacement", null);
                    cmd.Parameters.AddWithValue("gps_eucl_distance", null);
                }
            }
            if (string.IsNullOrEmpty(label))
            {
                cmd.Parameters.AddWithValue("label", null);
            }
            else
            {
                cmd.Parameters.AddWithValue("label", label);
            }
            cmd.ExecuteNonQuery();
            cmd.Parameters.Clear();

            return true;
        }

        /// <summary>
        /// Increments the rolling buffer index
        /// </summary>
        /// <remarks>
        /// Transforms current index into the incremented version of it
        /// </remarks>
        private int IncrementRollingIndex(int old_index, int buffer_size)
        {
            return RollingIndex((old_index + 1), buffer_size);
        }

        /// <summary>
        /// Calculates the new index
        /// </summary>
        private int RollingIndex(int index, int buffer_size)
        {
            // Callers pass non-negative indices, so the result lies between 0 and buffer_size - 1.
            return index % buffer_size;
        }

        // Subtract time of day
        private long MinuteOfDaySubtraction(long end_minute, long begin_minute)
        {
            // Handles one wrap over midnight: begin 1430 (23:50) and end 5 (00:05) give 5 + 1440 -
            // 1430 = 15. For minute-of-day inputs the result always lies between 0 and 1439, so
            // spans of a day or more cannot be told apart from shorter ones.
            if (begin_minute > end_minute)
            {
                end_minute += 1440;
                if (end_minute == begin_minute)
                    Console.WriteLine("Possible error in time of day subtraction: begin_minute=" + begin_minute + " end_minute=" + end_minute);
            }

            return end_minute - begin_minute;
        }

        // Convert GPS lat/long to integer
        public long ConvertGPSToLong(float GPSCoord)
        {
            // Fixed-point form with seven decimal places, truncated toward zero: 1.5 degrees gives
            // 15000000.
            return (long)(GPSCoord * 10000000f);
        }

        // Convert depth to short
        public short ConvertDepthToShort(float Depth)
        {
            // Truncates toward zero: 12.9 gives 12 and -3.7 gives -3.
            return (short)Depth;
        }

        /// <summary>
        /// Average step between consecutive samples in time order, starting at the oldest sample at
        /// start_index; the sum reduces to (newest - oldest) / (n - 1).
        /// </summary>
        public float MeanDiff(float[] data, byte buffer_size, int start_index)
        {
            float temp_mean_diff = 0;
            for (byte i = 1; i < buffer_size; ++i)
            {
                temp_mean_diff += (data[RollingIndex(start_index + i, buffer_size)] - data[RollingIndex(start_index + i - 1, buffer_size)]);
            }
            return temp_mean_diff / (buffer_size - 1);
        }

        /// <summary>
        /// Order does not matter here, so the raw array is scanned from index 0; an empty buffer
        /// returns float.MaxValue.
        /// </summary>
        public float Min(float[] data, byte buffer_size)
        {
            float min = float.MaxValue;

            for (byte i = 0; i < buffer_size; ++i)
            {
                if (data[i] < min)
                    min = data[i];
            }

            return min;
        }

        /// <summary>
        /// Scans the raw array like Min; an empty buffer returns float.MinValue.
        /// </summary>
        public float Max(float[] data, byte buffer_size)
        {
            float max = float.MinValue;

            for (byte i = 0; i < buffer_size; ++i)
            {
                if (data[i] > max)
                    max = data[i];
            }

            return max;
        }

        /// <summary>
        /// Rolls through the buffer and adds one every time a data[window] crosses the distribution mean
        /// </summary>
        public byte RollingMeanCross(float[] data, byte buffer_size, float mean, int start_index)
        {
            // Walks the n - 1 consecutive pairs in time order from the oldest sample at
            // start_index; values 0.5, 1.5 and 0.8 around mean 1 give 2, and with n at most 255
            // the count always fits a byte.
            byte mean_cross_count = 0;
            for (byte i = 1; i < buffer_size; ++i)
            {
                mean_cross_count += (byte)(MeanCross(data[RollingIndex(start_index + i, buffer_size)], data[RollingIndex(start_index + i - 1, buffer_size)], mean) ? 1 : 0);
            }

            return mean_cross_count;
        }

        /// <summary>
        /// Returns true if x and y are found on different sides of the mean
        /// </summary>
        public bool MeanCross(float x, float y, float mean)
        {
            // Only a value strictly above the mean counts as the upper side, so a value equal to
            // the mean sits on the lower side: around mean 1, 0.5 to 1.0 is not a crossing but 1.0
            // to 1.5 is.
            return ((x > mean) != (y > mean));
        }

        /// <summary>
        /// Returns true if x and y are found on different sides of 1
        /// </summary>
        public bool OneCross(float x, float y)
        {
            // Same test as MeanCross with a fixed threshold of 1 in place of the mean.
            return ((x > 1) != (y > 1));
        }

        /// <summary>
        /// Computes the mean, or total, of the distribution of data
        /// </summary>
        public float Mean(float[] data, byte buffer_size)
        {
            // Sums in float in array order; for a ring buffer, the position of the oldest sample
            // does not change the result beyond rounding.
            float mean = 0;
            for (byte i = 0; i < buffer_size; ++i)
            {
                mean += data[i];
            }

            return mean / buffer_size;
        }


        /// <summary>
        /// Computes the sample variance of the data
        /// </summary>
        /// <remarks>
        /// Corrected negative second moment, which is supposed to be M2 (not zero, ever): M2 = M2 + (x - xbar)*(x - last_xbar); n starts at 1, n=2 -> division by 1
        /// </remarks>
        public float Variance(float[] data, byte buffer_size)
        {
            // Welford's online update: each step moves the running mean toward the new value and
            // adds to M2 the product of the value's deviations from the new and the previous mean.
            // For 1, 2, 3 the increments are 0, 0.5 and 1.5, so M2 = 2 and 2 / (3 - 1) gives a
            // sample variance of 1.
            float temp_mean = 0;         // xbar
            float last_mean = 0;
            float temp_var = 0;          // M2

            for (byte i = 0; i < buffer_size; ++i)
            {
                last_mean = temp_mean;
                // Dividing by i + 1 makes the first sample the running mean itself, so its
                // contribution to M2 is zero.
                temp_mean += (data[i] - temp_mean) / (i + 1);
                temp_var = temp_var + ((data[i] - temp_mean) * (data[i] - last_mean));
            }

            return temp_var / (buffer_size - 1);
        }

        /// <summary>
        /// Rolls through the buffer and adds one every time the window crosses the n = 1 order n-th moment (mean)
        /// </summary>
        public byte RollingMeanCross(float[] data, byte buffer_size, float mean)
        {
            byte mean_cross_count = 0;
            for (byte i = (byte)(buffer_size - 1); i > 0; --i)
            {
                mean_cross_count += (byte)(MeanCross(data[i - 1], data[i], mean) ? 1 : 0);
            }
            return mean_cross_count;
        }

        /// <summary>
        /// Rolls through the entire buffer, adds 1 if a one-cross event occurs at sample x [i]
        /// </summary>
        public byte RollingOneCross(float[] data, byte buffer_size, int start_index)
        {
            // Counts the consecutive pairs, in time order from start_index, that sit on different
            // sides of 1; for example 0.9, 1.2, 1.1, 0.8 gives 2.
            byte one_cross_count = 0;
            for (byte i = 1; i < buffer_size; ++i)
            {
                one_cross_count += (byte)(OneCross(data[RollingIndex(start_index + i, buffer_size)], data[RollingIndex(start_index + i - 1, buffer_size)]) ? 1 : 0);
            }

            return one_cross_count;
        }

        /// <summary>
        /// Computes Root Mean Square of the given signal
        /// </summary>
        public float RMS(float[] data, byte buffer_size)
        {
            // Square root of the mean of squares; for 3 and 4 that is sqrt(12.5), about 3.54.
            float temp_var = 0;
            for (byte i = 0; i < buffer_size; ++i)
            {
                temp_var += (data[i] * data[i]);
            }

            return (float)Math.Sqrt(temp_var / buffer_size);
        }

        /// <summary>
        /// Computes kurtosis of signal data in the given window (2nd to 4th moments)
        /// </summary>
        public float Kurtosis(float[] data, byte buffer_size)
        {
            // Single-pass update of the second, third and fourth central moment sums; window is
            // the running count and n the count before this sample. The result is n * M4 / M2
            // squared, the plain rather than excess kurtosis.
            byte n = 0;       // index of window
            byte window = 0;         // n + 1
            float mean = 0;        // x_bar
            float M2 = 0;
            float M3 = 0;
            float M4 = 0;
            float delta = 0; // x - x_bar
            float delta_n = 0;  // (x - x_bar) / (n+1)
            float delta_n2 = 0; // delta_n * delta_n
            float term1 = 0;    // delta * delta_n * n
            for (byte i = 0; i < buffer_size; ++i)
            {
                n = i;
                window++;
                delta = data[i] - mean;
                delta_n = delta / window;
                delta_n2 = delta_n * delta_n;
                term1 = delta * delta_n * n;
                mean += delta_n;
                // M4 and M3 are updated before M2 because their formulas need the previous values
                // of M2 and M3.
                M4 = M4 + term1 * delta_n2 * (window * window - 3 * window + 3) + 6 * delta_n2 * M2 - 4 * delta_n * M3;
                M3 = M3 + term1 * delta_n * (window - 2) - 3 * delta_n * M2;
                M2 += term1;
            }

            // A constant window has M2 = 0 and returns 0 here instead of dividing by zero.
            if (M2 * M3 == 0)
                return 0;

            return (window * M4) / (M2 * M2);
        }

        /// <summary>
        /// Computes Crest Factor of a given MEMS signal
        /// </summary>
        public float Crest(float[] data, byte buffer_size)
        {
            // Half the peak-to-peak range divided by the RMS; for -1 and 1 that is 0.5 * 2 / 1 =
            // 1. It reads data[0] first, so it needs a non-empty buffer, which the
            // Extract*Features callers check.
            float min = data[0];
            float max = data[0];

            for (byte i = 1; i < buffer_size; ++i)
            {
                if (data[i] > max)
                    max = data[i];
                if (data[i] < min)
                    min = data[i];
            }

            float rms = RMS(data, buffer_size);
            // An all-zero window has an RMS of 0 and returns 0.
            if (rms == 0)
                return 0;

            return 0.5f * (max - min) / rms;
        }

        /// <summary>
        /// Computes Energy of a given MEMS signal
        /// </summary>
        public float Energy(float[] data, byte buffer_size)
        {
            // Mean of squares, which equals RMS squared; for 3 and 4 it is 12.5.
            float sumSquare = 0;
            for (byte i = 0; i < buffer_size; ++i)
            {
                sumSquare += data[i] * data[i];
            }

            return sumSquare / buffer_size;
        }

        /// <summary>
        /// Approximates the travel speed of the animal between any two consecutive data points using Euclidean distance between two points and between-time (m/s), or distance travelled per unit of time.
        /// </summary>
        private float MetersPerSecond(byte index1, byte index2)
        {
            // Convert to kilometers, not just degrees.
            float time = MinuteOfDaySubtraction(minute_buffer[index2], minute_buffer[index1]);
            // Time comes in whole minutes from the minute buffer and distance in kilometres, and
            // 50 / 3 is 1000 metres over 60 seconds; 1.1025 km over 2 minutes gives about 9.19
            // m/s. A time of 0 returns 0.
            if (time > 0)
                return EuclideanDistance(index1, index2) * (50f / 3f) / time;
            else
                return 0f;
        }

        /// <summary>
        /// Approximates the travel speed of the animal between any two consecutive data points using Manhattan/taxicab distance and between-time (m/s), or distance travelled per unit of time.
        /// </summary>
        private float ApproximateSpeed(byte index1, byte index2)
        {
            // Convert to kilometers, not just degrees.
            float time = MinuteOfDaySubtraction(minute_buffer[index2], minute_buffer[index1]);
            // Same conversion as MetersPerSecond but with the taxicab distance, so for the same
            // pair of points it is never below the straight-line speed.
            if (time > 0)
                return ManhattanDistance(index1, index2) * (50f / 3f) / time;
            else
                return 0f;
        }

        /// <summary>
        /// Rotates GPS coordinates in buffer (lat, long) by a given rotation index
        /// </summary>
        private void Rotate(int j, float[] lat_lon_mean)
        {
            // Centres each point on the mean, scales its longitude offset by the cosine of the
            // mean latitude so both offsets are in comparable lengths, then rotates the pair by
            // step j of 45 degrees into the rotated buffers.
            float dLat_j, dLon_j;

            //Temp variable to store these values so they do not have to be recalced in future loop iterations.
            float cosLatMean = (float)Math.Cos(DEG_TO_RAD * lat_lon_mean[0]);

            for (int i = 0; i < GPS_BUFFER_SIZE; ++i)
            {
                dLon_j = (longitude_buffer[i] - lat_lon_mean[1]) * cosLatMean;
                dLat_j = latitude_buffer[i] - lat_lon_mean[0];
                // Step 2 (90 degrees) gives rotatedLatitude = dLon and rotatedLongitude = -dLat;
                // step 0 leaves the centred offsets as they are.
                rotatedLatitude_buffer[i] = dLat_j * COS_VALUES[j] + dLon_j * SIN_VALUES[j];
                rotatedLongitude_buffer[i] = dLon_j * COS_VALUES[j] - dLat_j * SIN_VALUES[j];
            }
        }

        /// <summary>
        /// Given the mean and variance of latitude and longitude, this function determines the rotation of GPS coordinates (in buffer) that maximized the lateral axis
        /// </summary>
        private void RotateLatLonMatrix(float[] lat_lon_mean, float[] lat_lon_var)
        {
            // Convert lat - lon coordinates to [0, pi/2]
            // Compute mean and variance of lat-lon coordinates

            lat_lon_mean[0] = Mean(latitude_buffer, GPS_BUFFER_SIZE);
            lat_lon_mean[1] = Mean(longitude_buffer, GPS_BUFFER_SIZE);

            // The value to beat is the variance of the raw longitude buffer. Each of the steps 45,
            // 90 and 135 degrees replaces it when its rotated-longitude variance is larger;
            // otherwise step 0 is kept.
            float temp_var = Variance(longitude_buffer, GPS_BUFFER_SIZE);
            int rot_index = 0;

            for (int i = 1; i < 4; ++i)
            {
                Rotate(i, lat_lon_mean);
                lat_lon_var[1] = Variance(rotatedLongitude_buffer, GPS_BUFFER_SIZE);
                if (lat_lon_var[1] > temp_var)
                {
                    temp_var = lat_lon_var[1];
                    rot_index = i;
                }
            }

            if (rot_index < 4)
            {
                // Re-applies the winning step so the rotated buffers hold that rotation rather
                // than the last one tried before the perpendicular variance and the means are
                // taken.
                Rotate(rot_index, lat_lon_mean);
                lat_lon_var[1] = temp_var;
            }

            lat_lon_var[0] = Variance(rotatedLatitude_buffer, GPS_BUFFER_SIZE);
            // The means of centred, rotated coordinates are close to zero; they are the thresholds
            // MeanCrossLatLon uses for crossings.
            lat_lon_mean[0] = Mean(rotatedLatitude_buffer, GPS_BUFFER_SIZE);
            lat_lon_mean[1] = Mean(rotatedLongitude_buffer, GPS_BUFFER_SIZE);
        }

        /// <summary>
        /// Computes bearing between index1 and index2 and returns a normalized unit corresponding to the angle off normal
        /// </summary>
        /// <remarks>
        /// Perhaps also include ability to compare a sample against itself -- return 180 as angle. Originally it was included in the ThreePointAngle function
        /// </remarks>
        private short Bearing(byte index1, byte index2)
        {
            // Initial great-circle bearing from index1 to index2 in whole degrees, 0 for due north
            // and 90 for due east. The atan2 result is shifted into 0 to 359 by adding 360 and
            // taking the remainder, then truncated.
            float longitude_difference = longitude_buffer[index2] - longitude_buffer[index1];
            float y = (float)Math.Sin(DEG_TO_RAD * longitude_difference) * (float)Math.Cos(DEG_TO_RAD * latitude_buffer[index2]);
            float x = (float)Math.Cos(DEG_TO_RAD * latitude_buffer[index1]) * (float)Math.Sin(DEG_TO_RAD * latitude_buffer[index2]) - (float)Math.Sin(DEG_TO_RAD * latitude_buffer[index1]) * (float)Math.Cos(DEG_TO_RAD * latitude_buffer[index2]) * (float)Math.Cos(DEG_TO_RAD * longitude_difference);
            return (short)((Math.Atan2(y, x) * RAD_TO_DEG + 360) % 360);
        }

        /// <summary>
        /// Computes the angle (minimum of two) at index2 between index1 and index3 (taken at index2 and vectored off index1 and index3)
        /// </summary>
        private uint ThreePointAngle(byte index1, byte index2, byte index3)
        {
            short bearing_13 = Bearing(index2, index1);  // bearing from the 3rd point to the 1st
            short bearing_23 = Bearing(index2, index3);  // bearing from the 3rd point to the 2nd
            // The two bearings out of the middle point are differenced both ways with wrap-around
            // and the smaller is kept, giving 0 to 180; bearings 350 and 10 give 20, and a
            // straight line through the point gives 180.
            return (uint)Math.Min((bearing_13 - bearing_23 < 0) ? (bearing_13 - bearing_23 + 360) : (bearing_13 - bearing_23), (bearing_23 - bearing_13 < 0) ? (bearing_23 - bearing_13 + 360) : (bearing_23 - bearing_13));
        }

        /// <summary>
        /// Approximates Manhattan distance (taxicab distance) as sum of abs(y-coordinates)(degrees) + abs(x-coordinates) (computed using latitude to adjust distance) -- units are all the same.
        /// </summary>
        /// <remarks>
        /// Distance computation from StackOverflow
        /// </remarks>
        private float ManhattanDistance(byte index1, byte index2)
        {
            // The latitude difference and the longitude difference scaled by the cosine of the
            // first point's latitude are added as absolute degrees and converted to kilometres
            // with DEG_LEN. At the equator, 0.03 degree north plus 0.04 east gives 0.07 * 110.25 =
            // 7.7175 km.
            float dlat = (latitude_buffer[index2] - latitude_buffer[index1]);
            float dlon = (longitude_buffer[index2] - longitude_buffer[index1]) * (float)(Math.Cos(DEG_TO_RAD * (latitude_buffer[index1])));
            return DEG_LEN * (Math.Abs(dlon) + Math.Abs(dlat));
        }

        /// <summary>
        /// Approximates Euclidean distance as y-coordinates^2 + adjusted_x-coordinate^2 (computed using latitude to adjust distance)^1/2 (computed using Pythagorean theorem) in kilometers.
        /// </summary>
        /// <remarks>
        /// Uses trigonometry for Pythagorean theorem.
        /// </remarks>
        private float EuclideanDistance(byte index1, byte index2)
        {
            // Same scaled offsets combined by Pythagoras: 0.03 and 0.04 degrees at the equator
            // give 0.05 * 110.25 = 5.5125 km.
            float dlat = latitude_buffer[index2] - latitude_buffer[index1];
            float dlon = (longitude_buffer[index2] - longitude_buffer[index1]) * (float)(Math.Cos(DEG_TO_RAD * (latitude_buffer[index1])));

            return DEG_LEN * (float)Math.Sqrt(dlon * dlon + dlat * dlat);
        }

        /// <summary>
        /// Computes the mean approximate speed using Manhattan distance along GPS coordinate buffer
        /// </summary>
        private float MeanApproximateSpeed(int start_index)
        {
            // Averages the leg speeds over the n - 1 consecutive pairs in time order from the
            // oldest point; the divisor is the number of legs.
            float mean = 0;
            for (int i = 1; i < GPS_BUFFER_SIZE; ++i)
            {
                mean += ApproximateSpeed((byte)RollingIndex(start_index + i - 1, GPS_BUFFER_SIZE), (byte)RollingIndex(start_index + i, GPS_BUFFER_SIZE));
            }

            return mean / (GPS_BUFFER_SIZE - 1f);
        }

        /// <summary>
        /// Computes the mean exact speed using Euclidean distance along GPS coordinate buffer
        /// </summary>
        private float MeanExactSpeed(int start_index)
        {
            // Same averaging as MeanApproximateSpeed, over straight-line leg speeds.
            float mean = 0;
            for (int i = 1; i < GPS_BUFFER_SIZE; ++i)
            {
                mean += MetersPerSecond((byte)RollingIndex(start_index + i - 1, GPS_BUFFER_SIZE), (byte)RollingIndex(start_index + i, GPS_BUFFER_SIZE));
            }

            return mean / (GPS_BUFFER_SIZE - 1f);
        }

        /// <summary>
        /// Computes the variance in the approximate speed calculation
        /// </summary>
        /// <remarks>
        /// Uses a running (online) variance update.
        /// </remarks>
        private float VarianceApproximateSpeed(int start_index)
        {
            // Welford's update over the n - 1 leg speeds with count i, then division by n - 2, a
            // sample variance; a window needs at least three points for a non-zero divisor.
            float temp_mean, temp_var = 0;
            float last_mean = 0;
            float data = 0;
            temp_mean = 0;
            for (int i = 1; i < GPS_BUFFER_SIZE; ++i)
            {
                data = ApproximateSpeed((byte)RollingIndex(start_index + i - 1, GPS_BUFFER_SIZE), (byte)RollingIndex(start_index + i, GPS_BUFFER_SIZE));
                last_mean = temp_mean;
                temp_mean += (data - temp_mean) / i;
                temp_var += (data - temp_mean) * (data - last_mean);
            }

            return temp_var / (GPS_BUFFER_SIZE - 2f);
        }

        /// <summary>
        /// Computes the variance in the exact speed calculation
        /// </summary>
        /// <remarks>
        /// Uses a running (online) variance update.
        /// </remarks>
        private float VarianceExactSpeed(int start_index)
        {
            // Same update as VarianceApproximateSpeed, over straight-line leg speeds.
            float temp_mean, temp_var = 0;
            float last_mean = 0;
            float data = 0;
            temp_mean = 0;
            for (int i = 1; i < GPS_BUFFER_SIZE; ++i)
            {
                data = MetersPerSecond((byte)RollingIndex(start_index + i - 1, GPS_BUFFER_SIZE), (byte)RollingIndex(start_index + i, GPS_BUFFER_SIZE));
                last_mean = temp_mean;
                temp_mean += (data - temp_mean) / i;
                temp_var += (data - temp_mean) * (data - last_mean);
            }

            return temp_var / (GPS_BUFFER_SIZE - 2f);
        }

        /// <summary>
        /// Returns the Manhattan-based duration of time that an animal has been displacing less than the first passage distance
        /// </summary>
        private uint FirstPassTime_ManhattanBased(int start_index)
        {
            // Starts at the oldest point and walks forward until a point lies farther than
            // GPS_FPT_KM from it, returning the minutes to that point, or to the newest point if
            // none does. With a 3 km limit and points at minutes 600, 601 and 602 lying 1 km and 4
            // km from the first, the result is 2.
            long start_time = minute_buffer[start_index];
            long end_time = minute_buffer[start_index];
            for (int i = 1; i < GPS_BUFFER_SIZE; ++i)
            {
                end_time = minute_buffer[RollingIndex(start_index + i, GPS_BUFFER_SIZE)];
                // Distance is always measured from the oldest point, not leg by leg, so wandering
                // that stays near the start does not end the walk.
                if (ManhattanDistance((byte)RollingIndex(start_index + i, GPS_BUFFER_SIZE), (byte)start_index) > GPS_FPT_KM)
                {
                    break;
                }
            }
            return (uint)MinuteOfDaySubtraction(end_time, start_time);
        }

        /// <summary>
        /// Returns the Euclidean-based duration of time that an animal has been displacing less than the first passage distance
        /// </summary>
        private uint FirstPassTime_EuclideanBased(int start_index)
        {
            // Same walk as the Manhattan version with straight-line distance, which can run longer
            // before it passes the same limit.
            long start_time = minute_buffer[start_index];
            long end_time = minute_buffer[start_index];
            for (int i = 1; i < GPS_BUFFER_SIZE; ++i)
            {
                end_time = minute_buffer[RollingIndex(start_index + i, GPS_BUFFER_SIZE)];
                if (EuclideanDistance((byte)RollingIndex(start_index + i, GPS_BUFFER_SIZE), (byte)start_index) > GPS_FPT_KM)
                {
                    break;
                }
            }
            return (uint)MinuteOfDaySubtraction(end_time, start_time);
        }

        /// <summary>
        /// Computes distance travelled in taxicab/Manhattan distance
        /// </summary>
        private float Distance_ManhattanBased(int start_index)
        {
            // Path length: the sum of the n - 1 leg lengths in time order.
            float distance = 0;
            for (int i = 1; i < GPS_BUFFER_SIZE; ++i)
            {
                distance += ManhattanDistance((byte)RollingIndex(start_index + i, GPS_BUFFER_SIZE), (byte)RollingIndex(start_index + i - 1, GPS_BUFFER_SIZE));
            }

            return distance;
        }

        /// <summary>
        /// Computes distance travelled in Euclidean distance
        /// </summary>
        private float Distance_EuclideanBased(int start_index)
        {
            // Straight-line path length over the same legs.
            float distance = 0;
            for (int i = 1; i < GPS_BUFFER_SIZE; ++i)
            {
                distance += EuclideanDistance((byte)RollingIndex(start_index + i, GPS_BUFFER_SIZE), (byte)RollingIndex(start_index + i - 1, GPS_BUFFER_SIZE));
            }

            return distance;
        }

        /// <summary>
        /// Computes displacement in Taxicab/Manhattan distance
        /// </summary>
        private float Displacement_ManhattanBased(int start_index)
        {
            // Net displacement between the oldest point and the newest, at slot (start + n - 1)
            // mod n, ignoring the path in between.
            return ManhattanDistance((byte)RollingIndex(start_index + GPS_BUFFER_SIZE - 1, GPS_BUFFER_SIZE), (byte)start_index);
        }

        /// <summary>
        /// Computes displacement in Euclidean distance
        /// </summary>
        private float Displacement_EuclideanBased(int start_index)
        {
            // Straight-line net displacement between the same two points.
            return EuclideanDistance((byte)RollingIndex(start_index + GPS_BUFFER_SIZE - 1, GPS_BUFFER_SIZE), (byte)start_index);
        }

        /// <summary>
        /// Computes the maximum displacement in Taxicab/Manhattan distance
        /// </summary>
        private float MaxDisplacement_ManhattanBased(int start_index)
        {
            // Farthest any point got from the oldest point; it starts at 0, so a window that never
            // moves gives 0.
            float max_displacement = 0;
            float temp_displacement = 0;
            for (int i = 1; i < GPS_BUFFER_SIZE; ++i)
            {
                temp_displacement = ManhattanDistance((byte)RollingIndex(start_index + i, GPS_BUFFER_SIZE), (byte)start_index);
                if (temp_displacement > max_displacement)
                {
                    max_displacement = temp_displacement;
                }
            }

            return max_displacement;
        }

        /// <summary>
        /// Computes the maximum displacement in Euclidean distance
        /// </summary>
        private float MaxDisplacement_EuclideanBased(int start_index)
        {
            // Same search with straight-line distance.
            float max_displacement = 0;
            float temp_displacement = 0;
            for (int i = 1; i < GPS_BUFFER_SIZE; ++i)
            {
                temp_displacement = EuclideanDistance((byte)RollingIndex(start_index + i, GPS_BUFFER_SIZE), (byte)start_index);
                if (temp_displacement > max_displacement)
                {
                    max_displacement = temp_displacement;
                }
            }

            return max_displacement;
        }

        /// <summary>
        /// Computes the mean displacement with respect to the first GPS reading (taxicab distance)
        /// </summary>
        private float MeanDisplacement_ManhattanBased(int start_index)
        {
            // Average distance of the n - 1 later points from the oldest point.
            float mean_displacement = 0;
            for (int i = 1; i < GPS_BUFFER_SIZE; ++i)
            {
                mean_displacement += ManhattanDistance((byte)RollingIndex(start_index + i, GPS_BUFFER_SIZE), (byte)start_index);
            }

            return mean_displacement / (GPS_BUFFER_SIZE - 1);
        }

        /// <summary>
        /// Computes the mean displacement with respect to the first GPS reading (Euclidean distance)
        /// </summary>
        private float MeanDisplacement_EuclideanBased(int start_index)
        {
            // Straight-line version of the same average.
            float mean_displacement = 0;
            for (int i = 1; i < GPS_BUFFER_SIZE; ++i)
            {
                mean_displacement += EuclideanDistance((byte)RollingIndex(start_index + i, GPS_BUFFER_SIZE), (byte)start_index);
            }

            return mean_displacement / (GPS_BUFFER_SIZE - 1);
        }

        /// <summary>
        /// Computes the variance in the manhattan-based distance of GPS coordinates
        /// </summary>
        private float VarianceDisplacement_ManhattanBased(int start_index)
        {
            // Welford's update over the same n - 1 distances from the oldest point, divided by n -
            // 2.
            float temp_mean, temp_var = 0;
            float last_mean = 0;
            float data = 0;
            temp_mean = 0;
            for (int i = 1; i < GPS_BUFFER_SIZE; ++i)
            {
                data = ManhattanDistance((byte)RollingIndex(start_index + i, GPS_BUFFER_SIZE), (byte)start_index);
                last_mean = temp_mean;
                temp_mean += (data - temp_mean) / i;
                temp_var += (data - temp_mean) * (data - last_mean);
            }

            return temp_var / (GPS_BUFFER_SIZE - 2f);
        }

        /// <summary>
        /// Computes the variance in the Euclidean-based distance of GPS coordinates
        /// </summary>
        private float VarianceDisplacement_EuclideanBased(int start_index)
        {
            // Straight-line version of the same variance.
            float temp_mean, temp_var = 0;
            float last_mean = 0;
            float data = 0;
            temp_mean = 0;
            for (int i = 1; i < GPS_BUFFER_SIZE; ++i)
            {
                data = EuclideanDistance((byte)RollingIndex(start_index + i, GPS_BUFFER_SIZE), (byte)start_index);
                last_mean = temp_mean;
                temp_mean += (data - temp_mean) / i;
                temp_var += (data - temp_mean) * (data - last_mean);
            }

            return temp_var / (GPS_BUFFER_SIZE - 2f);
        }

        /// <summary>
        /// Computes the mean angle across any three points in the GPS coordinate buffer
        /// </summary>
        private float MeanGPSAngle(int start_index)
        {
            // Angle at each interior point between its neighbours, averaged over the n - 2 triples
            // in time order; a straight track averages 180, and back-and-forth motion pulls it
            // toward 0.
            float mean_angle = 0;

            for (int i = 2; i < GPS_BUFFER_SIZE; ++i)
            {
                // The arguments are newest, middle, oldest, so the angle is taken at the middle
                // point of each consecutive triple.
                mean_angle += ThreePointAngle((byte)RollingIndex(start_index + i, GPS_BUFFER_SIZE), (byte)RollingIndex(start_index + i - 1, GPS_BUFFER_SIZE), (byte)RollingIndex(start_index + i - 2, GPS_BUFFER_SIZE));
            }

            return mean_angle / (GPS_BUFFER_SIZE - 2f);
        }

        /// <summary>
        /// Computes the variance in the angle across all samples in the GPS coordinate buffer using the provided ThreePointAngle function
        /// </summary>
        private float VarianceGPSAngle(int start_index)
        {
            float temp_mean, temp_var = 0;
            float last_mean = 0;
            float data = 0;
            temp_mean = 0;
            for (int i = 2; i < GPS_BUFFER_SIZE; ++i)
            {
                data = ThreePointAngle((byte)RollingIndex(start_index + i, GPS_BUFFER_SIZE), (byte)RollingIndex(start_index + i - 1, GPS_BUFFER_SIZE), (byte)RollingIndex(start_index + i - 2, GPS_BUFFER_SIZE));
                last_mean = temp_mean;
                // The count is i - 1 because the first angle comes at i = 2; the n - 2 angles are
                // then divided by n - 2.
                temp_mean += (data - temp_mean) / (i - 1);
                temp_var += (data - temp_mean) * (data - last_mean);
            }

            return temp_var / (GPS_BUFFER_SIZE - 2f);
        }

        /// <summary>
        /// Computes the average between-angle across all samples in the GPS coordinate buffer using the provided ThreePointAngle function and the most recently obtained GPS reading (to the first, or index [0])
        /// </summary>
        private float MeanDisplacementAngle(int start_index)
        {
            // At each interior point, the angle between the directions to the oldest and the
            // newest point, averaged over the n - 2 interior points.
            float mean_angle = 0;

            for (int i = 1; i < GPS_BUFFER_SIZE - 1; ++i)
            {
                mean_angle += ThreePointAngle((byte)RollingIndex(start_index + GPS_BUFFER_SIZE - 1, GPS_BUFFER_SIZE), (byte)RollingIndex(start_index + i, GPS_BUFFER_SIZE), (byte)start_index);
            }

            return mean_angle / (GPS_BUFFER_SIZE - 2f);
        }

        /// <summary>
        /// Helper function to mean-cross latitude and longitude and wrap the rolling mean-cross algorithm
        /// </summary>
        private byte GPSRollingMeanCross(float[] data, float mean, int start_index)
        {
            // Counts side changes about the mean in time order, like RollingMeanCross, but sized
            // by GPS_BUFFER_SIZE.
            byte mean_cross_count = 0;
            for (int i = 1; i < GPS_BUFFER_SIZE; ++i)
            {
                mean_cross_count += (byte)(MeanCross(data[RollingIndex(start_index + i, GPS_BUFFER_SIZE)], data[RollingIndex(start_index + i - 1, GPS_BUFFER_SIZE)], mean) ? 1 : 0);
            }

            return mean_cross_count;
        }

        /// <summary>
        /// Counts the number of crossings across all samples in the GPS buffer with respect to their mean across 
        /// </summary>
        private void MeanCrossLatLon(byte[] lat_lon_zc, bool run_rotate, float[] lat_lon_mean, float[] lat_lon_var, int start_index)
        {
            // run_rotate lets a caller skip the rotation when RotateLatLonMatrix has just filled
            // the rotated buffers and means.
            if (run_rotate)
            {
                RotateLatLonMatrix(lat_lon_mean, lat_lon_var);
            }
            lat_lon_zc[0] = GPSRollingMeanCross(rotatedLatitude_buffer, lat_lon_mean[0], start_index);
            lat_lon_zc[1] = GPSRollingMeanCross(rotatedLongitude_buffer, lat_lon_mean[1], start_index);
        }

        // Test code
        public void Test_Setup1()
        {
            // Resets the sizes and reallocates the buffers with test dimensions; every minute
            // value becomes 0, which the angle tests do not read.
            GPS_BUFFER_SIZE = (byte)10;
            ACC_BUFFER_SIZE = (byte)25;
            DEPTH_BUFFER_SIZE = (byte)5;
            GPS_FPT_KM = 3.0f;
            latitude_buffer = new float[(int)GPS_BUFFER_SIZE];
            longitude_buffer = new float[(int)GPS_BUFFER_SIZE];
            rotatedLatitude_buffer = new float[(int)GPS_BUFFER_SIZE];
            rotatedLongitude_buffer = new float[(int)GPS_BUFFER_SIZE];

            acc_mag_buffer = new float[(int)ACC_BUFFER_SIZE];
            acc_X_buffer = new float[(int)ACC_BUFFER_SIZE];
            acc_Y_buffer = new float[(int)ACC_BUFFER_SIZE];
            acc_Z_buffer = new float[(int)ACC_BUFFER_SIZE];
            minute_buffer = new long[(int)GPS_BUFFER_SIZE];

            depth_buffer = new float[(int)DEPTH_BUFFER_SIZE];
        }

        public void Test_Setup2()
        {
            // Sets the same test dimensions and buffers as Test_Setup1.
            GPS_BUFFER_SIZE = (byte)10;
            ACC_BUFFER_SIZE = (byte)25;
            DEPTH_BUFFER_SIZE = (byte)5;
            GPS_FPT_KM = 3.0f;
            latitude_buffer = new float[(int)GPS_BUFFER_SIZE];
            longitude_buffer = new float[(int)GPS_BUFFER_SIZE];
            rotatedLatitude_buffer = new float[(int)GPS_BUFFER_SIZE];
            rotatedLongitude_buffer = new float[(int)GPS_BUFFER_SIZE];

            acc_mag_buffer = new float[(int)ACC_BUFFER_SIZE];
            acc_X_buffer = new float[(int)ACC_BUFFER_SIZE];
            acc_Y_buffer = new float[(int)ACC_BUFFER_SIZE];
            acc_Z_buffer = new float[(int)ACC_BUFFER_SIZE];
            minute_buffer = new long[(int)GPS_BUFFER_SIZE];

            depth_buffer = new float[(int)DEPTH_BUFFER_SIZE];
        }

        /// <summary>
        /// For testing the MeanCrossLatLon function
        /// </summary>
        public void Test_MeanCrossLatLon()
        {
            // The fixed seed makes the 100 random windows the same on every run, and each must
            // leave at least as much variance on the chosen axis as on the perpendicular one.
            Random rand = new Random(0);
            float[] lat_lon_mean = new float[2];
            float[] lat_lon_var = new float[2];
            byte[] lat_lon_zc = new byte[2];
            int start_index = 0;

            for (int i = 0; i < 100; ++i)
            {
                Test_Setup1();
                for (int j = 0; j < GPS_BUFFER_SIZE; ++j)
                {
                    // Random points fall within one degree square: latitude 38 to 39 and longitude
                    // 138 to 139.
                    latitude_buffer[j] = (float)(rand.NextDouble() + 38);
                    longitude_buffer[j] = (float)(rand.NextDouble() + 138);
                }

                lat_lon_mean = new float[2];
                lat_lon_var = new float[2];
                lat_lon_zc = new byte[2];
                start_index = 0;

                RotateLatLonMatrix(lat_lon_mean, lat_lon_var);
                MeanCrossLatLon(lat_lon_zc, false, lat_lon_mean, lat_lon_var, start_index);

                if (lat_lon_var[1] < lat_lon_var[0])
                    throw new Exception("Invalid results from RotateLatLonMatrix");
            }

            Test_Setup1();
            // A fixed track; its rotated coordinates and crossing counts are printed for
            // inspection before the same variance check is applied.
            latitude_buffer[0] = 38.541422f;
            latitude_buffer[1] = 38.540836f;
            latitude_buffer[2] = 38.540146f;
            latitude_buffer[3] = 38.539837f;
            latitude_buffer[4] = 38.533890f;
            latitude_buffer[5] = 38.527510f;
            latitude_buffer[6] = 38.521290f;
            latitude_buffer[7] = 38.514530f;
            latitude_buffer[8] = 38.509220f;
            latitude_buffer[9] = 38.504260f;
            longitude_buffer[0] = 138.882813f;
            longitude_buffer[1] = 138.874512f;
            longitude_buffer[2] = 138.865753f;
            longitude_buffer[3] = 138.856403f;
            longitude_buffer[4] = 138.856079f;
            longitude_buffer[5] = 138.859985f;
            longitude_buffer[6] = 138.862946f;
            longitude_buffer[7] = 138.866821f;
            longitude_buffer[8] = 138.870987f;
            longitude_buffer[9] = 138.875717f;

            lat_lon_mean = new float[2];
            lat_lon_var = new float[2];
            lat_lon_zc = new byte[2];
            start_index = 0;

            RotateLatLonMatrix(lat_lon_mean, lat_lon_var);
            MeanCrossLatLon(lat_lon_zc, false, lat_lon_mean, lat_lon_var, start_index);

            for (int i = 0; i < GPS_BUFFER_SIZE; ++i)
            {
                Console.WriteLine(rotatedLongitude_buffer[i] + ", " + rotatedLatitude_buffer[i]);
            }
            Console.WriteLine("Lat zc: " + lat_lon_zc[0]);
            Console.WriteLine("Lon zc: " + lat_lon_zc[1]);

            if (lat_lon_var[1] < lat_lon_var[0])
                throw new Exception("Invalid results from RotateLatLonMatrix");

            // A second fixed track whose points stay within a few thousandths of a degree, checked
            // the same way.
            Test_Setup1();
            latitude_buffer[0] = 38.513493f;
            latitude_buffer[1] = 38.514214f;
            latitude_buffer[2] = 38.515310f;
            latitude_buffer[3] = 38.514458f;
            latitude_buffer[4] = 38.513550f;
            latitude_buffer[5] = 38.513397f;
            latitude_buffer[6] = 38.514206f;
            latitude_buffer[7] = 38.514920f;
            latitude_buffer[8] = 38.515280f;
            latitude_buffer[9] = 38.515650f;
            longitude_buffer[0] = 139.001862f;
            longitude_buffer[1] = 139.001892f;
            longitude_buffer[2] = 138.999542f;
            longitude_buffer[3] = 139.001822f;
            longitude_buffer[4] = 139.002518f;
            longitude_buffer[5] = 139.003143f;
            longitude_buffer[6] = 139.001877f;
            longitude_buffer[7] = 139.001038f;
            longitude_buffer[8] = 139.000275f;
            longitude_buffer[9] = 139.002335f;

            lat_lon_mean = new float[2];
            lat_lon_var = new float[2];
            lat_lon_zc = new byte[2];
            start_index = 0;

            RotateLatLonMatrix(lat_lon_mean, lat_lon_var);
            MeanCrossLatLon(lat_lon_zc, false, lat_lon_mean, lat_lon_var, start_index);

            for (int i = 0; i < GPS_BUFFER_SIZE; ++i)
            {
                Console.WriteLine(rotatedLongitude_buffer[i] + ", " + rotatedLatitude_buffer[i]);
            }
            Console.WriteLine("Lat zc: " + lat_lon_zc[0]);
            Console.WriteLine("Lon zc: " + lat_lon_zc[1]);

            if (lat_lon_var[1] < lat_lon_var[0])
                throw new Exception("Invalid results from RotateLatLonMatrix");
        }

        /// <summary>
        /// For testing the LatLon functions
        /// </summary>
        public void Test_LatLonAngles()
        {
            // Runs the three angle helpers on both fixed tracks; the results are discarded, so the
            // test only shows that they complete without an exception.
            Test_Setup1();
            latitude_buffer[0] = 38.541422f;
            latitude_buffer[1] = 38.540836f;
            latitude_buffer[2] = 38.540146f;
            latitude_buffer[3] = 38.539837f;
            latitude_buffer[4] = 38.533890f;
            latitude_buffer[5] = 38.527510f;
            latitude_buffer[6] = 38.521290f;
            latitude_buffer[7] = 38.514530f;
            latitude_buffer[8] = 38.509220f;
            latitude_buffer[9] = 38.504260f;
            longitude_buffer[0] = 138.882813f;
            longitude_buffer[1] = 138.874512f;
            longitude_buffer[2] = 138.865753f;
            longitude_buffer[3] = 138.856403f;
            longitude_buffer[4] = 138.856079f;
            longitude_buffer[5] = 138.859985f;
            longitude_buffer[6] = 138.862946f;
            longitude_buffer[7] = 138.866821f;
            longitude_buffer[8] = 138.870987f;
            longitude_buffer[9] = 138.875717f;

            int start_index = 0;
            MeanGPSAngle(start_index);
            VarianceGPSAngle(start_index);
            MeanDisplacementAngle(start_index); // First GPS reading to last GPS reading, centered at the first GPS reading

            Test_Setup1();
            latitude_buffer[0] = 38.513493f;
            latitude_buffer[1] = 38.514214f;
            latitude_buffer[2] = 38.515310f;
            latitude_buffer[3] = 38.514458f;
            latitude_buffer[4] = 38.513550f;
            latitude_buffer[5] = 38.513397f;
            latitude_buffer[6] = 38.514206f;
            latitude_buffer[7] = 38.514920f;
            latitude_buffer[8] = 38.515280f;
            latitude_buffer[9] = 38.515650f;
            longitude_buffer[0] = 139.001862f;
            longitude_buffer[1] = 139.001892f;
            longitude_buffer[2] = 138.999542f;
            longitude_buffer[3] = 139.001822f;
            longitude_buffer[4] = 139.002518f;
            longitude_buffer[5] = 139.003143f;
            longitude_buffer[6] = 139.001877f;
            longitude_buffer[7] = 139.001038f;
            longitude_buffer[8] = 139.000275f;
            longitude_buffer[9] = 139.002335f;

            start_index = 0;
            MeanGPSAngle(start_index);
            VarianceGPSAngle(start_index);
            MeanDisplacementAngle(start_index); // First GPS reading to last GPS reading, centered at the first GPS reading
        }
    }
}
