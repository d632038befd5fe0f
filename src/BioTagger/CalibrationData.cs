/*
 * Holds per-axis calibration values, one factor and one bias for each of the x, y and z axes of an
 * accelerometer, a gyroscope and a magnetometer. The constructor fills all eighteen properties
 * with neutral defaults, and callers can replace any of them afterwards.
 */
using System.Windows.Forms;
using System.Data.SQLite;
using OpenCvSharp;
using OpenCvSharp.Extensions;
using System.Drawing.Imaging;

namespace BioTagger
{
    /// <summary>
    /// Every property has a public setter and no checks, so any float, including zero or NaN, can
    /// be stored.
    /// </summary>
    public class CalibrationData
    {
        //Accelerometer Calibration Data
        public float acc_calib_factor_x { get; set; }
        public float acc_calib_factor_y { get; set; }
        public float acc_calib_factor_z { get; set; }
        public float acc_calib_bias_x { get; set; }
        public float acc_calib_bias_y { get; set; }
        public float acc_calib_bias_z { get; set; }

        //Gyroscope Calibration Data
        public float gyro_calib_factor_x { get; set; }
        public float gyro_calib_factor_y { get; set; }
        public float gyro_calib_factor_z { get; set; }
        public float gyro_calib_bias_x { get; set; }
        public float gyro_calib_bias_y { get; set; }
        public float gyro_calib_bias_z { get; set; }

        //Magnetometer Calibration Data
        public float magnet_calib_factor_x { get; set; }
        public float magnet_calib_factor_y { get; set; }
        public float magnet_calib_factor_z { get; set; }
        public float magnet_calib_bias_x { get; set; }
        public float magnet_calib_bias_y { get; set; }
        public float magnet_calib_bias_z { get; set; }

        //Defaults
        public CalibrationData()
        {
            // Factors are set to 1.0 because a float property would otherwise start at 0.0. Biases
            // are written as 0.0 to keep the defaults explicit.
            acc_calib_factor_x = 1.0f;
            acc_calib_factor_y = 1.0f;
            acc_calib_factor_z = 1.0f;
            acc_calib_bias_x = 0.0f;
            acc_calib_bias_y = 0.0f;
            acc_calib_bias_z = 0.0f;
            gyro_calib_factor_x = 1.0f;
            gyro_calib_factor_y = 1.0f;
            gyro_calib_factor_z = 1.0f;
            gyro_calib_bias_x = 0.0f;
            gyro_calib_bias_y = 0.0f;
            gyro_calib_bias_z = 0.0f;
            magnet_calib_factor_x = 1.0f;
            magnet_calib_factor_y = 1.0f;
            magnet_calib_factor_z = 1.0f;
            magnet_calib_bias_x = 0.0f;
            magnet_calib_bias_y = 0.0f;
            magnet_calib_bias_z = 0.0f;

        }
    }
}
