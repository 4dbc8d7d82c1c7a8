/*
 * Defines the clock used by the sky: date and time get and set, adding seconds, time zone and
 * daylight-saving flag, and an epoch-based value in centuries.
 */
namespace BlueSkies
{
	/// <summary>
	/// IBlueSkiesTime
	/// </summary>
	public interface IBlueSkiesTime
	{
		#region Interface

		/// <summary>
		/// These repeat the object members so the contract lists them.
		/// </summary>
		int GetHashCode();

		bool Equals(object t);

		void addSeconds(float numSeconds);

		double GetEpoch2000Centuries(bool terrestrialTime);

		/// <summary>
		/// Returns bool, so an implementation can reject a date or time it cannot use.
		/// </summary>
		bool setDate(int year, int month, int day);

		bool setTime(int hour, int minutes, double seconds, double timeZone, bool daylightSavings);

		void getDate(out int year, out int month, out int day);

		void getTime(out int hour, out int minute, out double seconds);

		int getYear();

		int getMonth();

		int getHour();

		int getMinute();

		double getSeconds();

		double getTimeZone();

		bool isDaylightSavingsTime();

		#endregion Interface
	}//end of class IBlueSkiesTime
}
