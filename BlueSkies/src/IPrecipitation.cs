/*
 * Contract for one precipitation effect: intensity, fog density, visibility, position and shape.
 * update receives the current cloud, and render receives a time step.
 */
using UnityEngine;

namespace BlueSkies
{
	public interface IPrecipitation
	{
		//Methods
		void update(ICloud _currentCloud);

		void setIntensity(float intensity);
		void render(float delta);
		void setEffectRange(float near, float far, bool useDepth);
		/// <summary>
		/// Returns the values that setEffectRange takes, through out parameters.
		/// </summary>
		void getEffectRange(out float near, out float far, out bool useDepth);
		void setEnabled(bool enabled);

		//Getters/Setters
		float Intensity { get; set; }
		float FogDensity { get; set; }
		float Visibility { get; set; }
		Vector3 Position { get; set; }
		Vector3 Shape { get; set; }
	}
}
