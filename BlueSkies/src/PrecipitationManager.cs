using System;
using UnityEngine;

namespace  BlueSkies
{
	/// <summary>
	/// The PrecipitationManager is in charge of 1) charging Precipitation state with what the user requests, 
	/// 2) determining whether the position of the camera dictates actual Precipitation visualization and intensity, 
	/// and 3) updating the type and intensity of Precipitation using the static updatePrecipitation method. 
	/// 
	/// There are three types of and manifestations supported in BlueSkies: Rain, Snow, and Sleet, and each 
	/// should have corresponding handles in the unmanaged code.
	/// </summary>
	public class PrecipitationManager:IPrecipitationManager
	{
		private Rain _cameraRain = new Rain();
		private Snow _cameraSnow = new Snow();
		private Sleet _cameraSleet = new Sleet();			
		public float _precipitationIntensity;
		public bool _hasPrecipitation = true;
		public bool _allowPrecipitationFog = true;
		private PRECIPITATION_TYPE _precipType;
		private bool _underCloud;
		private bool _forceUnderCloud;
		
		private const float _MIN_PRECIP_INTENSITY = 0; 
		private const float _MAX_PRECIP_INTENSITY = 30;	
		private const float _FOG_DESATURATION_COEFFICIENT = 0.6f;
		private const float _SKY_INFINITY_HAZE_LEVEL = 1000000;
		private const float _PARTICLE_BOX_SHAPE_OFFSET = 0.02875f;

		
		/// <summary>
		/// Creates a new PrecipitationManager
		/// </summary>		
		public PrecipitationManager ()
		{
			
		}
			
		/// <summary>
		/// Set the intensity of the precipitation in a range from 0 to 30. Note that 
		/// you can use the setUnderCloud method to specify whether the camera is to be 
		/// considered internally under a cloud. Otherwise, the (enabled) precipitation type
		/// will be dependent upon whether the camera is positioned below a cloud
		/// </summary>
		/// <param name="intensity">Range from 0 to 30</param>
		public void setPrecipitationIntensity (float intensity)
		{
			_precipitationIntensity = intensity;
		}
		
		/// <summary>
		/// Set this to true to force the camera to appear as though it was within a cloud. If the 
		/// camera is below or within a cloud with true, precipitations should appear at their full
		/// intensity. Otherwise, no precipitation should be evident if you position the camera below
		/// the cloud. Set to false to restore to behavior of considering the camera internal to a cloud.
		/// </summary>
		/// <param name="underCloud"> Set to true to force the camera to appear as though it was within a cloud </param>
		public void setUnderCloud (bool underCloud)
		{
			_forceUnderCloud = underCloud;
		}
		
		/// <summary>
		///  Use these to set whether there should be any precipitation (that the user can see) at 
		///  all in the scene or not. If there are no actual clouds present (thru lack of updating 
		///  or some other means), setting this to true initially has no effect.
		/// </summary>
		/// <param name="hasPrecipitation"> Passing in true turns the precipitation system on, while false turns it off.</param>
		public void hasPrecipitation (bool hasPrecipitation)
		{
			_hasPrecipitation = hasPrecipitation;
		}
		
		/// <summary>
		/// Use to specify the type of precipitation to use in the scene. If _setUnderCloud is true and 
		/// there are no actual clouds present (thru lack of updating or some other means), 
		/// set to eRain by default.
		/// </summary>
		/// <param name="type"></param>
		public void setPrecipitationType (PRECIPITATION_TYPE type)
		{
			_precipType = type;
		}
		
		/// <summary>
		/// Set this to true to allow fog during precipitation (rain in this version). 
		/// Which fog effect is used depends on the atmosphere settings. 
		/// </summary>
		public void allowPrecipitationFog (bool allowPrecipitationFog)
		{
			_allowPrecipitationFog = allowPrecipitationFog;
		}
		
		/// <summary>
		/// This method should be called in the main loop of your graphics environment, 
		/// To implement the partial rain effects behavior, use the GraphicsManager update method.
		/// </summary>
		public void update ()
		{
			// Keep within precipitation intensity bounds
			_precipitationIntensity = Mathf.Clamp(_precipitationIntensity, _MIN_PRECIP_INTENSITY, _MAX_PRECIP_INTENSITY);
			ICloud currentCloud = null;
			
			if (_hasPrecipitation)
			{
				_underCloud = BlueSkiesManager.Instance().CloudManager.isUnderPreciptitatingCloud(Camera.main.transform.position, ref currentCloud) || _forceUnderCloud;
				
				switch (_precipType) {
					case PRECIPITATION_TYPE.RAIN:
						_cameraRain.setEnabled(_underCloud);
						_cameraSnow.setEnabled(false);
						_cameraSleet.setEnabled(false);
						
						if (currentCloud != null)
						{
							float actualRainIntensity = 0;
							
							if (currentCloud.ParentCloudLayer == null)
							{
								actualRainIntensity = calculateActualIntensityUnderCloud(currentCloud);
							} else 
							{
								actualRainIntensity = calculateActualIntensityUnderCloudLayer(_cameraRain, currentCloud.ParentCloudLayer);
							}
							
							_cameraRain.setIntensity(actualRainIntensity);	
														
							if (_allowPrecipitationFog)
							{
								updateFog(actualRainIntensity);
							}
							else
							{
								updateFog(0);
							}
						}
						else
						{
							updateFog(0);
						}
						
						break;
					case PRECIPITATION_TYPE.SNOW:
						_cameraRain.setEnabled(false);
						_cameraSnow.setEnabled(_underCloud);
						_cameraSleet.setEnabled(false);
						_cameraSnow.setIntensity(_precipitationIntensity);	
						
						updateFog(0);
						
						break;
					case PRECIPITATION_TYPE.SLEET:
						_cameraRain.setEnabled(false);
						_cameraSnow.setEnabled(false);
						_cameraSleet.setEnabled(_underCloud);
						_cameraSleet.setIntensity(_precipitationIntensity);
						
						updateFog(0);
						
						break;
					case PRECIPITATION_TYPE.NONE:
					default:
						_cameraRain.setEnabled(false);
						_cameraSnow.setEnabled(false);
						_cameraSleet.setEnabled(false);
						
						updateFog(0);
						
						break;
				}
			}
			else
			{
				_cameraRain.setEnabled(_hasPrecipitation);
				_cameraSnow.setEnabled(_hasPrecipitation);
				_cameraSleet.setEnabled(_hasPrecipitation);
				
				updateFog(0);
			}

			// Update the particle systems and position them correctly
			if (currentCloud != null)
			{
				_cameraRain.update(currentCloud);
				_cameraSnow.update(currentCloud);
				_cameraSleet.update(currentCloud);
			}
		}
		
		private float calculateActualIntensityUnderCloud(ICloud currentCloud)
		{
			float calculatedIntensity = _precipitationIntensity;
			
			if (currentCloud != null)
			{
				Vector4 bounds = new Vector4();
				Vector3 cloudPosition = currentCloud.Position;
				Vector3 cloudDimensions = currentCloud.CloudDescriptor.Dimensions;
				cloudDimensions.x = cloudDimensions.x * 0.5f;
				cloudDimensions.z = cloudDimensions.z * 0.5f;
				
				bounds.x = cloudPosition.z + cloudDimensions.z;
				bounds.y = cloudPosition.z - cloudDimensions.z;
				bounds.z = cloudPosition.x - cloudDimensions.x;
				bounds.w = cloudPosition.x + cloudDimensions.x;
				
				calculatedIntensity = _cameraRain.GetIntensityAt(Camera.main.transform.position, _precipitationIntensity, bounds);
			}
		
			return calculatedIntensity;
		}
		
		private float calculateActualIntensityUnderCloudLayer(Precipitation precip, ICloudLayer currentLayer)
		{
			float calculatedIntensity = _precipitationIntensity;
			
			if (currentLayer != null)
			{
				Vector4 bounds = new Vector4();
				Vector3 cloudPosition = precip.Position;		// Scaled Position in Unity3D world space
				
				// Silverlining has a smaller shape to layer dimensions, which requires a little compensation
				Vector3 cloudDimensions = precip.Shape;
			
				// Magical math to get it to scale relatively correct. If the particle system size is changed, this probably needs to be changed as well
				cloudDimensions.x = cloudDimensions.x / _PARTICLE_BOX_SHAPE_OFFSET;
				
				// Now that we're correctly in "Silverlining Units Space", we take half of the dimensions to calculate a real bounding box
				cloudDimensions.x = cloudDimensions.x * 0.5f;
				cloudDimensions.y = cloudDimensions.y * 0.5f;
				
				bounds.x = cloudPosition.z + cloudDimensions.y;
				bounds.y = cloudPosition.z - cloudDimensions.y;
				bounds.z = cloudPosition.x - cloudDimensions.x;
				bounds.w = cloudPosition.x + cloudDimensions.x;
					
				calculatedIntensity = _cameraRain.GetIntensityAt(Camera.main.transform.position, _precipitationIntensity, bounds);
			}
		
			return calculatedIntensity;
		}
		
		private void updateFog(float actualRainIntensity)
		{
			Color fogColor = new Color();
			float fogDensity = 0;
			float intensityPercentage = actualRainIntensity / _MAX_PRECIP_INTENSITY;
		
			if (_underCloud || (intensityPercentage != 0))
			{
				// Calculate the fog color based on the ambient color of the sun/moon from silverlining
				fogColor = calculateFogColor();
				fogDensity = intensityPercentage * 0.1f;		// 1.0f = some thickness that is pretty uniform
			}

			setHazeEffect(fogColor, intensityPercentage);
			setFogRendering(fogDensity, fogColor);
		}
		
		private Color calculateFogColor()
		{
			Vector3 fogColor = new Vector3();
			
			// Generate ambient color from what the sun or moon is set currently at (we are also changing sun/moon based off of above computation)
			Color ambientColor = BlueSkiesManager.Instance().SilverLining.getHorizonColor(0f, 5.0f);
			Color sunOrMoonColor = BlueSkiesManager.Instance().Atmosphere.getSunOrMoonColor();
			float lightIntensity = retreiveSunOrMoonLightIntensity();
			
			fogColor.x = (ambientColor.r + sunOrMoonColor.r) * 0.5f * lightIntensity;
			fogColor.y = (ambientColor.g + sunOrMoonColor.g) * 0.5f * lightIntensity;
			fogColor.z = (ambientColor.b + sunOrMoonColor.b) * 0.5f * lightIntensity;
			
			// This is magic math converted from the flythrough code to desaturate the fog color
			float greyscale = Vector3.Dot(fogColor, new Vector3(0.3f, 0.59f, 0.11f));
			fogColor = Vector3.Lerp(fogColor, new Vector3(greyscale, greyscale, greyscale), _FOG_DESATURATION_COEFFICIENT);

			return new Color(fogColor.x, fogColor.y, fogColor.z);
		}	
		
		private bool setHazeEffect(Color fogColor, float intensityPercentage)
		{
			// Retrieve what light source is currently active so we can calculate the intensity
			float lightIntensity = retreiveSunOrMoonLightIntensity();
			float hazeAltitude = Mathf.Lerp(_SKY_INFINITY_HAZE_LEVEL, 100, lightIntensity);
			float hazeAmount = (3e-6f * (1.0f - lightIntensity)) + intensityPercentage;

			return BlueSkiesManager.Instance().SilverLining.setHaze(fogColor, hazeAltitude, hazeAmount);
		} 
		
		private float retreiveSunOrMoonLightIntensity()
		{
			float lightIntensity = 0;

			if (BlueSkiesManager.Instance().Atmosphere.isSunBelowHorizon())
			{
				lightIntensity = BlueSkiesManager.Instance()._moonLight.GetComponent<Light>().intensity;	
			}
			else 
			{
				lightIntensity = BlueSkiesManager.Instance()._sunLight.GetComponent<Light>().intensity;
			}
			
			return lightIntensity;
		}

		private void setFogRendering(float fogDensity, Color fogColor)
		{
			RenderSettings.fog = _hasPrecipitation && _allowPrecipitationFog;
			RenderSettings.fogDensity = fogDensity;
			RenderSettings.fogColor = fogColor;
		}
	}		
}
