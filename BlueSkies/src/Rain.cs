using UnityEngine;

namespace BlueSkies
{
    /// <summary>
    /// Implementation of the interface to render rain by drawing falling raindrops (in the current version).
    /// </summary>
    public class Rain : Precipitation
    {
        private const float _WEATHER_FULL_INTENSITY_START = 0.25f;		// 25% of silverlining's cloud dimensions is fed to the particle system
        
        public Rain() : base("Prefabs/PrecipitationRain_OverCamera")
        {
            _lowParticleSize = 1f;
            _highParticleSize = 1.3f;
            _lowStartSpeed = -700;
            _highStartSpeed = -700;
            _lowEmissionRate = 5000;
            _highEmissionRate = 30000;
        }

		public float GetIntensityAt(Vector3 position, float maxIntensity, Vector4 bounds)
        {
            float intensity = 0;
            float depth = GetDepthInLayer(position, bounds);

            intensity = Mathf.Lerp(0, maxIntensity, depth);

            return intensity;
        }

        // Finds how deep you are in the layer - 0 is outside, 1 is 100% below effect
        private float GetDepthInLayer(Vector3 position, Vector4 bounds)
        {
            float depth = 1;
            float upperBoundZ = bounds.x;
            float lowerBoundZ = bounds.y;
            float lowerBoundX = bounds.z;
            float upperBoundX = bounds.w;
            
            // distance from lower/upper bounds on x and z-axis
            float distanceFromUpperBoundZ = Mathf.Max(0, upperBoundZ - position.z);
            float distanceFromLowerBoundZ = Mathf.Max(0, position.z - lowerBoundZ);
            float distanceFromLowerBoundX = Mathf.Max(0, position.x - lowerBoundX);
            float distanceFromUpperBoundX = Mathf.Max(0, upperBoundX - position.x);
            
            // get the distance from the closest boundaries
            float shortestZDistance = Mathf.Min(distanceFromLowerBoundZ, distanceFromUpperBoundZ);
            float shortestXDistance = Mathf.Min(distanceFromUpperBoundX, distanceFromLowerBoundX);
                        
            float zLength = (upperBoundZ - lowerBoundZ) * 0.5f;
        	float xLength = (upperBoundX - lowerBoundX) * 0.5f;
            float zLengthScaled = zLength * _WEATHER_FULL_INTENSITY_START;              // We want to be at 100% above a certain range
            float xLengthScaled = xLength * _WEATHER_FULL_INTENSITY_START;
                        
            float distanceCoeffZ = shortestZDistance / zLengthScaled;
            float distanceCoeffX = shortestXDistance / xLengthScaled;                     
            
            float zIntensity = Mathf.Min(1, distanceCoeffZ);
            float xIntensity = Mathf.Min(1, distanceCoeffX);
            depth = Mathf.Min(zIntensity, xIntensity);
            
            return depth;
        }
    }
}
