/*
 * Gives single access to the SilverLining wrapper, the cloud, precipitation and wind managers, and
 * the atmosphere, along with whether time is advancing.
 */
namespace BlueSkies
{
	/// <summary>
	/// IWeatherManager.cs - illustrates the public interface for the WeatherManager.cs class
	/// </summary>
	public interface IWeatherManager
	{
		ISilverLining SilverLining { get; }
		ICloudManager CloudManager { get; }
		IPrecipitationManager PrecipitationManager { get; }
		IWindManager WindManager { get; }
		IAtmosphere Atmosphere { get; }
		bool isUpdatingTime();
	}
}
