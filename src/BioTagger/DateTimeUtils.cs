/*
 * Static helpers that round times down to minute, second, 10-second or 30-second boundaries, place
 * a time as a fraction of a range, and convert UTC timestamps to and from ISO 8601 text. The
 * rounding helpers format the time as text with the lower fields fixed and then parse it back.
 */
using System;

namespace BioTagger
{
    static class DateTimeUtils
    {
        public static String ISO8601_format = "yyyy-MM-ddTHH:mm:ss.fffZ";


        public static DateTime StripXSeconds(DateTime dt, Int32 sec)
        {
            DateTime result = DateTimeUtils.StripSeconds(dt);
            // Integer division floors the seconds to a multiple of sec, so with sec 15, 12:00:47
            // gives 12:00:45. A sec of 0 throws DivideByZeroException.
            result = result.AddSeconds(dt.Second / sec * sec);
            return result;
        }

        public static DateTime StripSeconds(DateTime dt)
        {
            // The round trip through text drops the Kind, so the result comes back as Unspecified
            // even when the input was UTC.
            return DateTime.Parse(dt.ToString("yyyy/MM/dd HH:mm:00.000"));
        }

        public static DateTime StripMilliseconds(DateTime dt)
        {
            return DateTime.Parse(dt.ToString("yyyy/MM/dd HH:mm:ss.000"));
        }

        public static DateTime Strip30Seconds(DateTime dt)
        {
            if (dt.Second < 30)
            {
                return DateTime.Parse(dt.ToString("yyyy/MM/dd HH:mm:00.000"));
            }
            else
            {
                return DateTime.Parse(dt.ToString("yyyy/MM/dd HH:mm:30.000"));
            }
        }

        public static DateTime Strip10Seconds(DateTime dt)
        {
            Int32 tens = dt.Second / 10;
            // For 12:00:47, tens is 4 and the format yields 12:00:40.000.
            return DateTime.Parse(dt.ToString(String.Format("yyyy/MM/dd HH:mm:{0}0.000", tens)));
        }


        public static Single GetRateFromDateTime(DateTime dt, DateTime begin, DateTime end)
        {
            // The result is 0 at begin and 1 at end, and falls below 0 or above 1 outside the
            // range. When begin equals end, the double division gives infinity or NaN instead of
            // throwing.
            Double maxValue = (end - begin).TotalMilliseconds;
            return (Single)((dt - begin).TotalMilliseconds / maxValue);
        }

        /// <summary>
        /// Convert String value of UTC datetime to DateTime value of UTC datetime
        /// </summary>
        /// <param name="utcString"></param>
        /// <returns></returns>
        public static DateTime UtcStringToUtcDatetime(this String utcString)
        {
            // Parse applies any zone given in the text, and ToUniversalTime then converts the
            // result. Text with no zone is taken as local time.
            return DateTime.Parse(utcString).ToUniversalTime();
        }


        /// <summary>
        /// Convert DateTime value of UTC datetime to String value of UTC datetime
        /// </summary>
        /// <param name="utcDatetime"></param>
        /// <returns></returns>
        public static String UtcDatetimeToString(DateTime utcDatetime)
        {
            return utcDatetime.ToString(DateTimeUtils.ISO8601_format);
        }



    }
}
