/*
 * Holds a GPS time as a 16-bit week number plus seconds into the week, and converts it to and from
 * DateTime, total seconds and fractional days. Addition carries whole weeks so the seconds stay in
 * [0, 604800). Every ordering operator tests the sign of the difference in seconds, while equality
 * compares week and seconds exactly.
 */
using System;

namespace GNSS
{
	public class GpsTime
	{
		public const double SEC_IN_DAY = 86400.0;
		private const double SEC_IN_WEEK = 604800.0;

		private UInt16 week;
		private double time;

		public GpsTime()
		{
		}

		public GpsTime(GpsTime right)
		{
			week = right.Week;
			time = right.Time;
		}

		public GpsTime(UInt16 week, double time)
		{
			this.week = week;
			this.time = time;
		}

		public GpsTime(DateTime time)
		{
			GpsTime gpsTime = (GpsTime)time;
			this.week = gpsTime.week;
			this.time = gpsTime.time;
		}

		public UInt16 Week
		{
			get {return week;}

		}

		public double Time
		{
			get {return time;}
		}

		/// <summary>
		/// Days since week 0, with fraction: week 2, time 43200 reads 14.5, and setting 14.5 stores
		/// the same pair.
		/// </summary>
		public double Day
		{
			get {return week*7 + time/SEC_IN_DAY;}
			set 
			{
				week = (UInt16)((value)/7);
				time = (value - week*7)*SEC_IN_DAY;
			}
		}

		/// <summary>
		/// Splits the seconds into clock fields, carrying a rounded millisecond of 1000 into the
		/// next second. It then turns the day count into a date with a year starting in March; j
		/// above 9 wraps into January or February of the next year.
		/// </summary>
		public static implicit operator DateTime(GpsTime time)
		{
			int seconds = (int)Math.Floor(time.Time);
			int week = (int)time.Week;

			int hour, minute, second, millisecond = (int)Math.Round((time.Time-seconds)*1000);

			if(millisecond > 999)
			{
				seconds++;
				millisecond -= 1000;
			}
			second = seconds%60;
			minute = ((seconds)/60)%60; 
			hour = ((seconds)/3600)%24;
	
			int year, month, day;
			int days = (seconds/86400);

			double JD;
			int  i, j;

			JD = days + week*7 + 29165;
		
			i = (int)((JD + 0.8) / 365.25);
			JD -= Math.Floor(i*365.25);
			j = (int)((JD+0.5) / 30.6);
			day = (int)((Math.Floor(JD) - Math.Floor(j*30.6+0.5))) + 1;
			if (j > 9)
			{	
				i += 1;
				j -= 12;
			}
			month = j + 3;
			year = i + 1900;

			return new DateTime(year, month, day, hour, minute, second, millisecond);
		}

		public static implicit operator GpsTime(DateTime time)
		{
			int hour = time.Hour;
			int minute = time.Minute;
			int second = time.Second;
			int millisecond = time.Millisecond;
			int day = time.Day;
			int month = time.Month;
			int year = time.Year;
			int week;
			int seconds;

			// January and February count as months 10 and 11 of the previous year, so the days per
			// month follow the 30.6 pattern from March on.
			if(month<3)
			{
				year -= 1901;
				month += 9;
			}
			else
			{
				year -= 1900;
				month -= 3;
			}

			// Number of days since GPS week 0
			int days = day + (int)(year*365.25) + (int)(month*30.6+0.5) - 29166;
			week = days / 7;
			
			// Seconds of this week
			seconds = ((days -week*7)*86400) + (hour*3600) + (minute*60) + (second);

			return new GpsTime((UInt16)week, (double)seconds + millisecond*0.001);
		}

		public static implicit operator double(GpsTime time)
		{
			return time.Time + SEC_IN_WEEK*time.Week;
		}

		/// <summary>
		/// Week 5, time 604000 plus 1000 gives week 6, time 200; a negative sec borrows weeks the
		/// same way.
		/// </summary>
		public static GpsTime operator+(GpsTime time, double sec)
		{
			UInt16 week = time.Week;
			double t = time.Time;

			if(sec >= 0.0)
			{
				t += sec;
				while(t >= SEC_IN_WEEK)
				{
					t -= SEC_IN_WEEK;
					week++;
				}
			}
			else
			{
				t += sec;
				while(t < 0.0)
				{
					t += SEC_IN_WEEK;
					week--;
				}
			}

			return new GpsTime(week, t);
		}

		public static GpsTime operator-(GpsTime time, double sec)
		{
			return (time + (-sec));
		}

		public static double operator-(GpsTime left, GpsTime right)
		{
			return (left.Week - right.Week)*SEC_IN_WEEK + left.Time - right.Time;
		}

		/// <summary>
		/// Both operands are dereferenced, so neither may be null.
		/// </summary>
		public static bool operator ==(GpsTime left, GpsTime right)
		{
			return (left.Week == right.Week && left.Time == right.Time);
		}

		public static bool operator !=(GpsTime left, GpsTime right)
		{
			return (left.Week != right.Week || left.Time != right.Time);
		}

		public static bool operator >(GpsTime left, GpsTime right)
		{
			return (left - right) > 0.0;
		}

		public static bool operator >=(GpsTime left, GpsTime right)
		{
			return (left - right) >= 0.0;
		}

		public static bool operator <(GpsTime left, GpsTime right)
		{
			return (left - right) < 0.0;
		}

		public static bool operator <=(GpsTime left, GpsTime right)
		{
			return (left - right) <= 0.0;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			if (obj is GpsTime)
			{
				GpsTime time = obj as GpsTime;
				return (this == time);
			}
			return false;
		}

		/// <summary>
		/// Truncates the total seconds to int, so equal times share a hash.
		/// </summary>
		public override int GetHashCode()
		{
			return (int)((double)this);
		}
	}
}
