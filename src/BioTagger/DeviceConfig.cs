/*
 * Maps device type names to loader classes and display colours through one static table,
 * DeviceInfo. Each row holds an alias list, a DeviceType, a loader Type and a Color. A name first
 * passes through an optional key=value map file in the working directory, then is matched against
 * the aliases, and the matching loader is created by reflection. Colour lookup goes the other way,
 * from a loader's DeviceType back to its row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.IO;

namespace BioTagger
{
    public class DeviceConfig
    {
        public enum DeviceType
        {
            NONE, ACC, CAM, MIC, WAV, GPS, DEPTH, CLASS, MICLEVEL, WIFI, BATTERY, EMF, ACC_MAG, LIGHT, NOISY, BLUETOOTH, ORIENTATION
        }
        // DeviceManager에서 summary 파일에서 인식한 장비 타입 명칭과 
        // DeviceConfiguration에 쓰인 장비 타입 명칭간의 변환을 지원함.
        public static string[] GetDeviceTypeList()
        {
            List<string> lis = new List<string>();
            // Aliases are returned flattened in table order, e.g. "cam", "video", "ColorImages",
            // "mic", "audio", and so on.
            foreach (string[] types in Array.ConvertAll(DeviceInfo, x => (string[])x[0]))
            {
                foreach (string t in types)
                {
                    lis.Add(t);
                }
            }
            return lis.ToArray();
        }
        public static string ConvertType(string type)
        {
            // The path is relative to the process working directory. Without the file, the name is
            // returned unchanged.
            string filename = "./devicemap.txt";
            if (File.Exists(filename))
            {
                using (StreamReader sr = new StreamReader(filename))
                {
                    string line;
                    char[] SEPARATOR = { '=' };
                    while ((line = sr.ReadLine()) != null)
                    {
                        line = line.Trim();
                        if (line.Length == 0)
                        {
                            continue;
                        }
                        // The line is split into at most two parts, so a value may itself contain
                        // '='. The first line whose trimmed key equals the type wins, and the
                        // comparison is case-sensitive.
                        string[] KeyValue = line.Split(SEPARATOR, 2);
                        if (KeyValue[0].Trim() == type)
                        {
                            type = KeyValue[1].Trim();
                            break;
                        }
                    }
                }
            }
            return type;
        }
        // DeviceManager에서 데이터 파일을 읽어 들이는 객체
        public static AsyncDataLoader GetAsyncDataLoader(string type, string animalTag, int loggerId, string loggerTag, bool duplicates)
        {
            // The converted name is used only for matching; the loader's constructor still
            // receives the original type string.
            string devicetype = ConvertType(type);
            AsyncDataLoader loader = null;
            foreach (object[] info in DeviceInfo)
            {
                foreach (string t in (string[])info[0])
                {
                    // There is no break, so an alias listed in several rows would resolve to the
                    // last one, and no match returns null. Example: "audio" matches the MIC row
                    // and creates a MicDataLoader.
                    if (t == devicetype)
                    {
                        // CreateInstance needs each listed loader type to have a public
                        // constructor taking (string, string, int, string, bool) in this order.
                        loader = (AsyncDataLoader)Activator.CreateInstance(
                            (Type)info[2],
                            type, animalTag, loggerId, loggerTag, duplicates);
                    }
                }
            }
            return loader;
        }
        // DeviceManager에서 데이터 표시 색상을 리턴함.
        public static Color GetDeviceColor(AsyncDataLoader async)
        {
            return Get(async, 3, Color.White);
        }

        /// <summary>
        /// Row layout is index 0 for aliases, 1 for DeviceType, 2 for the loader Type and 3 for
        /// Color. Get&lt;T&gt; and GetAsyncDataLoader cast by these positions, so reordering the
        /// columns breaks both.
        /// </summary>
        private static readonly object[][] DeviceInfo =
        {
            new object[] { new string[] { "cam","video", "ColorImages"}, DeviceType.CAM, typeof(VideoDataLoader), Color.OliveDrab},
            new object[] { new string[] { "mic", "audio" }, DeviceType.MIC, typeof(MicDataLoader), Color.MediumVioletRed},
            new object[] { new string[] { "miclevel", "audiolevel" }, DeviceType.MICLEVEL, typeof(MicLevelDataLoader), Color.Orchid },
            new object[] { new string[] { "wifi"}, DeviceType.WIFI, typeof(WifiDataLoader), Color.DeepSkyBlue} ,
            new object[] { new string[] { "battery"}, DeviceType.BATTERY, typeof(BatteryDataLoader), Color.Yellow} ,
            new object[] { new string[] { "emf"}, DeviceType.EMF, typeof(EmfDataLoader), Color.DeepSkyBlue} ,
            new object[] { new string[] { "acc"}, DeviceType.ACC, typeof(AccDataLoader), Color.GreenYellow} ,
            new object[] { new string[] { "acc_mag"}, DeviceType.ACC_MAG, typeof(AccMagnitudeDataLoader), Color.DarkCyan} ,
            new object[] { new string[] { "light" }, DeviceType.LIGHT, typeof(LightDataLoader), Color.Yellow },
            new object[] { new string[] { "noisy", "micnoisy", "audionoisy" }, DeviceType.NOISY, typeof(MicNoisyDataLoader), Color.Orchid },
            new object[] { new string[] { "GPS", "gps" }, DeviceType.GPS, typeof(LocationDataLoader), Color.Green },
            new object[] { new string[] { "depth" }, DeviceType.DEPTH, typeof(DepthDataLoader), Color.DeepSkyBlue },
            new object[] { new string[] { "class" }, DeviceType.CLASS, typeof(OnboardClassificationDataLoader), Color.Black },
            new object[] { new string[] { "bluetooth" }, DeviceType.BLUETOOTH, typeof(BluetoothDataLoader), Color.Blue },
            new object[] { new string[] { "orientation" }, DeviceType.ORIENTATION, typeof(OrientationDataLoader), Color.Magenta },
            new object[] { new string[] { "wav"}, DeviceType.WAV, typeof(WavDataLoader), Color.DarkCyan},

        };

        /// <summary>
        /// Reads one column by matching the loader's DeviceType. The last matching row wins, and a
        /// type with no row, such as NONE, returns def.
        /// </summary>
        private static T Get<T>(AsyncDataLoader async, int index, T def)
        {
            T val = def;
            foreach (object[] row in DeviceInfo)
            {
                if ((DeviceType)row[1] == async.DeviceType)
                {
                    val = (T)row[index];
                }
            }
            return val;
        }
    }

}
