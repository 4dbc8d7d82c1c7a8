/*
 * Drives precipitation as a whole: on or off, intensity, type, under-cloud state, fog permission
 * and a per-frame update.
 */
namespace BlueSkies
{
	public interface IPrecipitationManager
	{
		void hasPrecipitation(bool hasPrecipitation);

		void setPrecipitationIntensity(float intensity);

		void setUnderCloud(bool underCloud);

		void setPrecipitationType(PRECIPITATION_TYPE type);

		void allowPrecipitationFog(bool allowPrecipitationFog);

		void update();
	}
}
