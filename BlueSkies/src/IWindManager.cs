/*
 * Holds wind volumes and moves clouds by the active wind.
 */
namespace BlueSkies
{
	public interface IWindManager
	{
		void addWind(IWindVolume wind);

		/// <summary>
		/// Removal uses a ulong id, while adding takes the IWindVolume itself.
		/// </summary>
		bool removeWind(ulong id);

		void clearWinds();

		void moveCloud(ICloud cloud);
	}
}
