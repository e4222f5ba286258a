/*
 * Static helper that reports whether one DateTime is strictly earlier than another after
 * converting both to local time. Equal or later dates, and any caught error, give false.
 */
using System;
using System.Windows;


namespace com.alvoto.MediaPlayer.Util
{
    class DateCompareUtil
    {

        static DateCompareUtil()
        {
        }

        public static bool IsDateEarlier(DateTime date, DateTime compareDate)
        {
            bool isEarlier = false;

            try
            {
                // ToLocalTime treats a value of Unspecified kind as UTC and leaves a Local value
                // unchanged.
                int compare = date.ToLocalTime().CompareTo(compareDate.ToLocalTime());
                if (-1 == compare)
                {
                    isEarlier = true;
                }
            }
            catch (Exception err)
            {
                AppLog log = new AppLog();
                log.writeToErrorLog(err.Message + " DateCompareUtil - IsDateEarlier");
            }
            return isEarlier;
        }
    }
}
