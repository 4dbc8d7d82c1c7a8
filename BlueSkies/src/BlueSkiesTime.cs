/*
 * Holds a local calendar date and clock time with a time-zone offset and daylight-saving flag, and
 * converts them to centuries from the 2000 epoch for the sky calculations. setDate and setTime
 * check ranges and change nothing on bad input. addSeconds advances the clock through
 * System.DateTime, so seconds, minutes, hours, days, months and years roll over together. Equality
 * and hashing cover all eight fields.
 */
using UnityEngine;
using System;

namespace BlueSkies{
    /// <summary>
    /// Represents time that has passed within BlueSkies.
    /// </summary>
    public class BlueSkiesTime : IBlueSkiesTime
    {
        // Separate day month year into separate components; a clock starts on 1 January 2000
        private int _year = 2000;
        private int _month = 1;
        private int _day = 1;

        private int _hour = 0;
        private int _minute = 0;
        private double _seconds = 0;
		
		/// <summary>
		/// Hours east of Greenwich; GetEpoch2000Centuries subtracts it, so -8 adds eight hours on
		/// the way to universal time.
		/// </summary>
		private double _timeZone = 0;
        private bool _isDaylightSavingsTime = true;

		public BlueSkiesTime(){}

        /// <summary>
        /// Copies another clock's fields through its interface getters, so later changes to either
        /// object do not affect the other.
        /// </summary>
        public BlueSkiesTime(IBlueSkiesTime time)
        {
            time.getDate(out _year, out _month, out _day);
            time.getTime(out _hour, out _minute, out _seconds);
            _timeZone = time.getTimeZone();
            _isDaylightSavingsTime = time.isDaylightSavingsTime();
        }

        // OVERRIDES: Implement Hash and Equals
        public override int GetHashCode()
        {
            // Fields are XORed with seconds and zone truncated to int, so clocks that differ only
            // in fractions share a hash; equal clocks always hash alike because == compares every
            // field.
            return _year ^ _month ^ _day ^ (_isDaylightSavingsTime ? 1 : 0) ^ _hour ^ _minute ^ (int)_seconds ^ (int)_timeZone;
        }

        // OVERRIDE
        public override bool Equals(object t)
        {
            return (this == (t as BlueSkiesTime));
        }

        public static bool operator ==(BlueSkiesTime t1, BlueSkiesTime t2)
        {
            if (ReferenceEquals(t1, t2)) return true;
            if (ReferenceEquals(t1, null) || ReferenceEquals(t2, null)) return false;

            return (t1.getYear() == t2.getYear() &&
                t1.getMonth() == t2.getMonth() &&
                t1.getDay() == t2.getDay() &&
                t1.getHour() == t2.getHour() &&
                t1.getMinute() == t2.getMinute() &&
                t1.getSeconds() == t2.getSeconds() &&
                t1.getTimeZone() == t2.getTimeZone() &&
                t1.isDaylightSavingsTime() == t2.isDaylightSavingsTime());
        }

        public static bool operator !=(BlueSkiesTime t1, BlueSkiesTime t2)
        {
            if (ReferenceEquals(t1, t2)) return false;
            if (ReferenceEquals(t1, null) || ReferenceEquals(t2, null)) return true;

            return (t1.getYear() != t2.getYear() ||
                t1.getMonth() != t2.getMonth() ||
                t1.getDay() != t2.getDay() ||
                t1.getHour() != t2.getHour() ||
                t1.getMinute() != t2.getMinute() ||
                t1.getSeconds() != t2.getSeconds() ||
                t1.getTimeZone() != t2.getTimeZone() ||
                t1.isDaylightSavingsTime() != t2.isDaylightSavingsTime());
        }

        public void addSeconds(float numSeconds)
        {
            int wholeSeconds = (int)_seconds;
                // Fractions below a millisecond are cut off: 12.3456 s becomes 12 s and 345 ms, so
                // each call can drop up to a millisecond.
                int milliseconds = (int)((_seconds - wholeSeconds) *1000);

                // setDate stores only real dates of the years 1 to 9999, which DateTime holds.
                // Example: 2011-12-31 23:59:59.5 plus 1 s gives 2012-01-01 00:00:00.5.
                DateTime time = new DateTime(_year,_month,_day,_hour,_minute,wholeSeconds, milliseconds);

                DateTime newTime = time.AddSeconds(numSeconds);

                _year = newTime.Year;
                _month = newTime.Month;
                _day = newTime.Day;
                _hour = newTime.Hour;
                _minute = newTime.Minute;
                _seconds = newTime.Second + (newTime.Millisecond * 0.001);
        }
         
		/// <summary>
		/// Get the number of centuries since epoch (1.1.2000) taking into account
		/// Delta T, the offset between Universal and Terrestrial time,
		/// which at the time of this library's release (2012) is about 64 seconds.
		/// Terrestrial time is used in orbital determination etc.
		/// </summary>
		/// <returns>The number of centuries since epoch (day is ms/86400000).</returns>
		/// <param name="terrestrialTime">If set to <c>true</c> terrestrial time TD, otherwise universal time UT.</param>
		public double GetEpoch2000Centuries(bool terrestrialTime)
		{
			// Example: 14:30:00 local with zone -8 and daylight saving on gives 14.5, then 13.5,
			// then 21.5 hours universal time.
			double hour = _hour + (_minute + _seconds / 60.0) / 60.0;
			if(_isDaylightSavingsTime)
				hour--;
			
			hour -= _timeZone;
			
			double fractionalDay = _day + hour / 24.0;
			double year, month;
			if(_month < 3)										// January and February count as months 13 and 14
			{													// of the previous year
				year = _year - 1; 
				month = _month + 12;
			}
			else
			{
				year = _year;
				month = _month;
			}
			
			// Trace for 2000-01-01 at 00:00 UT: year 1999 and month 13 give 1720996.5 - 19 + 4 +
			// 730134 + 428 = 2451543.5, minus 2451545 is -1.5, and adding fractionalDay 1.0 leaves -0.5
			// days, so the epoch falls at noon of that day.
			double n = 1720996.5 - Math.Floor(year / 100.0) + Math.Floor(year / 400.0) + Math.Floor(365.25 * year) + 
				Math.Floor(30.6001 * (month + 1.0));
			
			n -= 2451545.0;
			
			double day = n + fractionalDay;	// count of days since epoch, including fractional part of current day
			
			if(terrestrialTime)
				day += 64.0 / 86400.0;	// TD is UT +64 seconds in 2009; drifts by about a second every two years.
			
			// 36525 days make one Julian century, so -0.5 days becomes about -0.0000137.
			day /= 36525.0;
			return day;
		}

		public bool setDate(int year, int month, int day)
		{
            bool validDate = false;
			// Years 1 to 9999, and the day within its month, so February 30 is refused; on
			// failure the old date stays.
			if(year > 0 && year < 10000 && month > 0 && month <= 12 && day > 0 && day <= DateTime.DaysInMonth(year, month))
			{
				_year = year;
				_month = month;
				_day = day;
                validDate = true;
			}

            return validDate;
		}

		public bool setTime(int hour, int minutes, double seconds, double timeZone,bool daylightSavings)
		{
            bool validTime = false;
            // Seconds may carry a fraction below 60; on failure none of the five fields change,
            // time zone and daylight flag included.
            if (hour >= 0 && hour < 24 && minutes >= 0 && minutes < 60 && seconds >= 0 && seconds < 60)
			{
				_hour = hour;
				_minute = minutes;
				_seconds = seconds;
				_timeZone = timeZone;
				_isDaylightSavingsTime = daylightSavings;
                validTime = true;
			}

            return validTime;
		}

		public void getDate(out int year,out int month,out int day){
			year = _year;
			month = _month;
			day = _day;
		}

        public void getTime(out int hour, out int minute, out double seconds)
		{
			hour = _hour;
			minute = _minute;
			seconds = _seconds;
		}
        
        public int getYear()
        {
            return _year;
        }

        public int getMonth()
        {
            return _month;
        }

        public int getDay()
        {
            return _day;
        }

        public int getHour()
        {
            return _hour;
        }

        public int getMinute()
        {
            return _minute;
        }

        public double getSeconds()
        {
            return _seconds;
        }

        public double getTimeZone()
        {
            return _timeZone;
        }

        public bool isDaylightSavingsTime()
        {
            return _isDaylightSavingsTime;
        }
    }
} 
