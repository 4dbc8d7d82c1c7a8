/*
 * Wraps the SilverLining sky model. initialize takes the license details, resource path and
 * handedness, and shutdown releases it. update takes the time and the viewer position. Clouds and
 * layers are added by descriptor and tracked by ulong ids, and those ids are used to remove items
 * or read their children, points, voxels and descriptors. Sun and moon directions, positions and
 * colors are read from it, along with ambient and horizon colors and named shader uniforms. Time,
 * location, wind and haze are set on it.
 */
using UnityEngine;

namespace BlueSkies
{
	/// <summary>
	/// ISilverLining interface
	/// </summary>
	public interface ISilverLining
	{
		#region Interface

		/// <summary>
		/// Initialize SilverLining.
		/// </summary>
		/// <param name="userName">User name.</param>
		/// <param name="licenseKey">License key.</param>
		/// <param name="agileLicenseName">Agile license name.</param>
		/// <param name="resourcePath">Resource path.</param>
		/// <param name="rightHanded">If set to <c>true</c> right handed coordinates.</param>
		bool initialize(string userName, string licenseKey, string agileLicenseName, string resourcePath, bool rightHanded);

		/// <summary>
		/// Shutdown
		/// </summary>
		void shutdown();

		/// <summary>
		/// Update the specified time and position.
		/// </summary>
		/// <param name="time">Time.</param>
		/// <param name="position">Position.</param>
		void update(IBlueSkiesTime time, Vector3 position);

		/// <summary>
		/// Determines if is initialized.
		/// </summary>
		/// <returns><c>true</c> if is initialized; otherwise, <c>false</c>.</returns>
		bool isInitialized();

		/// <summary>
		/// Sizes of managed layers.
		/// </summary>
		/// <returns>The of managed layers.</returns>
		uint sizeOfManagedLayers();

		/// <summary>
		/// Sizes the of managed clouds.
		/// </summary>
		/// <returns>The of managed clouds.</returns>
		uint sizeOfManagedClouds();

		/// <summary>
		/// Adds the cloud layer.
		/// </summary>
		/// <returns>The cloud layer.</returns>
		/// <param name="descriptor">Descriptor.</param>
		ulong addCloudLayer(ICloudLayerDescriptor descriptor);

		/// <summary>
		/// Adds the cloud.
		/// </summary>
		/// <returns>The cloud.</returns>
		/// <param name="descriptor">Descriptor.</param>
		ulong addCloud(ICloudDescriptor descriptor);

		/// <summary>
		/// Removes the cloud layer.
		/// </summary>
		/// <returns><c>true</c>, if cloud layer was removed, <c>false</c> othewise.</returns>
		/// <param name="id">Identifier of cloud layer.</param>
		bool removeCloudLayer(ulong id);

		/// <summary>
		/// Removes the cloud.
		/// </summary>
		/// <returns><c>true</c>, if cloud was removed, <c>false</c> othewise.</returns>
		/// <param name="id">Identifier of cloud.</param>
		bool removeCloud(ulong id);

		/// <summary>
		/// Gets the child clouds for the parent cloud.
		/// </summary>
		/// <returns><c>true</c>, if child clouds was gotten, <c>false</c> otherwise.</returns>
		/// <param name="id">Identifier.</param>
		/// <param name="children">Children.</param>
		bool getChildClouds(ulong id, out ulong[] children);

		/// <summary>
		///  Gets the cloud points.
		/// </summary>
		/// <returns><c>true</c>, if cloud points was gotten, <c>false</c> otherwise.</returns>
		/// <param name="id">Identifier.</param>
		/// <param name="origin">Origin of points.</param>
		/// <param name="points">Points.</param>
		bool getCloudPoints(ulong id, Vector3 origin, out float[] points);

		/// <summary>
		/// Gets the cloud voxels.
		/// </summary>
		/// <returns><c>true</c>, if cloud voxels was gotten, <c>false</c> otherwise.</returns>
		/// <param name="id">Identifier.</param>
		/// <param name="origin">Origin.</param>
		/// <param name="voxels">Voxels.</param>
		bool getCloudVoxels(ulong id, Vector3 origin, out Voxel[] voxels);

		/// <summary>
		/// Gets the cloud descriptor.
		/// </summary>
		/// <returns>The cloud descriptor.</returns>
		/// <param name="id">Identifier.</param>
		ICloudDescriptor getCloudDescriptor(ulong id);

		/// <summary>
		/// Gets the cloud layer descriptor.
		/// </summary>
		/// <returns>The cloud layer descriptor.</returns>
		/// <param name="id">Identifier.</param>
		ICloudLayerDescriptor getCloudLayerDescriptor(ulong id);

		/// <summary>
		/// Gets the uniform float.
		/// </summary>
		/// <returns><c>true</c>, if uniform float was gotten, <c>false</c> otherwise.</returns>
		/// <param name="name">Name.</param>
		/// <param name="value">Value.</param>
		bool getUniformFloat(string name, out float value);

		/// <summary>
		/// Gets the uniform 3D vector.
		/// </summary>
		/// <returns><c>true</c>, if uniform vector3 was gotten, <c>false</c> otherwise.</returns>
		/// <param name="name">Name.</param>
		/// <param name="value">Value.</param>
		bool getUniformVector3(string name, out Vector3 value);

		/// <summary>
		/// Gets the uniform 4D vector.
		/// </summary>
		/// <returns><c>true</c>, if uniform vector4 was gotten, <c>false</c> otherwise.</returns>
		/// <param name="name">Name.</param>
		/// <param name="value">Value.</param>
		bool getUniformVector4(string name, out Vector4 value);

		/// <summary>
		/// Gets the uniform matrix.
		/// </summary>
		/// <returns><c>true</c>, if uniform matrix was gotten, <c>false</c> otherwise.</returns>
		/// <param name="name">Name.</param>
		/// <param name="value">Value.</param>
		bool getUniformMatrix(string name, out Matrix4x4 value);

		/// <summary>
		/// Gets the last loaded error.
		/// </summary>
		/// <returns>The last error.</returns>
		string getLastError();

		/// <summary>
		/// Gets the sun direction.
		/// </summary>
		/// <returns>The sun direction.</returns>
		Vector3 getSunDirection();

		/// <summary>
		/// Gets the sun position.
		/// </summary>
		/// <returns>The sun position.</returns>
		/// <param name="distance">Distance from origin.</param>
		Vector3 getSunPosition(float distance);

		/// <summary>
		/// Gets the moon direction.
		/// </summary>
		/// <returns>The moon direction.</returns>
		Vector3 getMoonDirection();

		/// <summary>
		/// Gets the moon position.
		/// </summary>
		/// <returns>The moon position.</returns>
		/// <param name="distance">Distance from origin.</param>
		Vector3 getMoonPosition(float distance);

		/// <summary>
		/// Gets the day of the moon.
		/// </summary>
		/// <returns>The moon day.</returns>
		/// <param name="year">Year.</param>
		/// <param name="month">Month.</param>
		/// <param name="day">Day.</param>
		int getMoonDay(int year, int month, int day);

		/// <summary>
		/// Gets the color of the sun.
		/// </summary>
		/// <returns>The sun color.</returns>
		/// <param name="color">Return color of sun.</param>
		bool getSunColor(out Color color);

		/// <summary>
		/// Gets the color of the moon.
		/// </summary>
		/// <returns>The moon color.</returns>
		/// <param name="color">Return color of moon.</param>
		bool getMoonColor(out Color color);

		/// <summary>
		/// Gets the color of the ambient lighting.
		/// </summary>
		/// <returns>The ambient color.</returns>
		/// <param name="color">Return ambient color</param>
		bool getAmbientColor(out Color color);

		/// <summary>
		/// Gets the horizon color.
		/// </summary>
		/// <returns>The horizon color.</returns>
		/// <param name="yaw">Yaw.</param>
		/// <param name="pitch">Pitch.</param>
		Color getHorizonColor(float yaw, float pitch);

		/// <summary>
		/// Sets the time on SilverLining
		/// </summary>
		/// <param name="year">Year.</param>
		/// <param name="month">Month.</param>
		/// <param name="day">Day.</param>
		/// <param name="hour">Hour.</param>
		/// <param name="minute">Minute.</param>
		/// <param name="seconds">Seconds.</param>
		/// <param name="zone">Zone.</param>
		/// <param name="daylightSavings">If set to <c>true</c> daylight savings.</param>
		void setTime(int year, int month, int day, int hour, int minute, double seconds, double zone, bool daylightSavings);

		/// <summary>
		/// Adds the wind.
		/// </summary>
		/// <returns>The id of the final wind.</returns>
		/// <param name="minAltitude">Minimum altitude.</param>
		/// <param name="maxAltitude">Maximum altitude.</param>
		/// <param name="windSpeed">Wind speed.</param>
		/// <param name="bearing">Bearing.</param>
		int addWind(double minAltitude, double maxAltitude, double windSpeed, double bearing);

		/// <summary>
		/// Removes the wind.
		/// </summary>
		/// <param name="id">Identifier of wind.</param>
		bool removeWind(int id);

		/// <summary>
		/// Clears the winds.
		/// </summary>
		void clearWinds();

		/// <summary>
		/// Sets the location.
		/// </summary>
		/// <param name="lat">Latitude.</param>
		/// <param name="lon">Longitude.</param>
		/// <param name="alt">Altitude.</param>
		void setLocation(double lat, double lon, double alt);

		/// <summary>
		/// Gets a new UID
		/// </summary>
		/// <returns>New UID</returns>
		ulong getNewUID();

		/// <summary>
		/// Returns bool like the other setters, so a caller can detect a rejected haze setting.
		/// </summary>
		bool setHaze(Color hazeColor, float depth, float density);
		#endregion Interface
	}//end of class ISilverLining
}
