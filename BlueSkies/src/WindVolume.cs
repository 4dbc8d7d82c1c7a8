using System;
using UnityEngine;

namespace BlueSkies
{
	/// <summary>
	/// Representation of the Wind Volume class in the NewSilverLining unmanaged dll
	/// </summary>
	public class WindVolume : IWindVolume
	{
		/// Class Variables ///
		private static Vector3 NORTH = new Vector3 (0, 0, 1);
		private readonly ulong _uid;
		
		private float _minAltitude;
		private float _maxAltitude;
		private float _windSpeed;
		private float _direction;
		private Vector3 _velocityVector;
		
		/// Class Constructor ///
		/// <summary>
		/// Create a new Wind Volume that is cylindrical and axis-aligned at a specified location and area.
		/// </summary>
		/// <param name="minAltitude">
		/// A <see cref="System.Single"/>
		/// </param>
		/// <param name="maxAltitude">
		/// A <see cref="System.Single"/>
		/// </param>
		/// <param name="windSpeed">
		/// A <see cref="System.Single"/> //Must be non-negative
		/// </param>
		/// <param name="direction">
		/// A <see cref="System.Single"/> //Must be between 0-360
		/// </param>
		public WindVolume(float minAltitude, float maxAltitude,
	                      float windSpeed, float direction)
		{
			_uid = BlueSkiesManager.Instance().SilverLining.getNewUID();
			
			_minAltitude = minAltitude;
			_maxAltitude = maxAltitude;
			_windSpeed = windSpeed;
			_direction = direction;
			
			updateVelocityVector();
		}
		
		/// <summary>
		/// Create a default uninitialized wind volume - use the accessors to configure
		/// </summary>
		public WindVolume()
		{
			_uid = BlueSkiesManager.Instance().SilverLining.getNewUID();
			
			_minAltitude = 0;
			_maxAltitude = 0;
			_windSpeed = 0;
			_direction = 0;
		}
		
		/// Public Accessors ///
		/// <summary>
		/// Retrieve the uid for this wind volume
		/// </summary>		
		public ulong UID
		{
			get
			{
				return _uid;	
			}
		}
		
		/// <summary>
		/// Gets or sets the smallest altitude at which the wind aligns (in world coordinates).
		/// </summary>
		public float MinAltitude
		{
			get
			{
				return _minAltitude;
			}
			
			set
			{
				_minAltitude = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the greatest altitude at which the wind aligns (in world coordinates)
		/// </summary>
		public float MaxAltitude
		{
			get
			{
				return _maxAltitude;
			}
			
			set
			{
				_maxAltitude = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the wind speed (magnitude of the wind velocity)
		/// </summary>
		public float WindSpeed
		{
			get
			{
				return _windSpeed;
			}
			
			set
			{
				_windSpeed = value;
				
				updateVelocityVector();
			}
		}
		
		/// <summary>
		/// Gets or sets the wind direction in degrees (0..360)
		/// </summary>
		public float WindDirection
		{
			get
			{
				return _direction;
			}
			
			set
			{
				_direction = value;
				updateVelocityVector();
			}
		}
		
		/// <summary>
		/// Gets the velocity vector associated with the wind (as calculated using speed and direction)
		/// </summary>
		public Vector3 VelocityVector
		{
			get
			{
				return _velocityVector;
			}
		}
		
		/// Class Methods ///
		/// <summary>
		/// Does this wind intersect the specified cloud?
		/// </summary>
		/// <param name="cloud">
		/// A <see cref="ICloud"/> - represents a weather sphere
		/// </param>
		/// <returns>
		/// A <see cref="System.Boolean"/> - true if we intersect
		/// </returns>
		public bool contains(ICloud cloud)
		{
			bool falls_within = false;
			
			if (cloud != null)
			{
				float cloudHeight = cloud.CloudDescriptor.Origin.y;
				falls_within = _minAltitude <= cloudHeight && _maxAltitude >= cloudHeight;
				
				//Determine if we have a cloud layer that we are associated with
				if (cloud.ParentCloudLayer != null)
				{
					//This simulates the cloud "rising" above the alt rather than
					//changing its y-axis.  Need a second case if the cloud has not
					//yet moved into this wind layer, but could in the future.  For
					//this we determine the size of a layer and see if it could exist
					//partly within this wind volume at some point.  Because of this
					//we factor in the dimensions of the cloud in the demoninator.
					float cloudDimensions = 
						cloud.ParentCloudLayer.getLayerDescriptor().Dimensions.y;
					
					//Falls within only checks the cloudHeight in relation to the wind
					//we need to also check the max height of the cloud in relation to the wind
					//and determine whether or not it should be moving.
					falls_within = _minAltitude <= cloudHeight &&
						((_maxAltitude + cloudDimensions) >= cloudHeight);
					
					//Whether or not the cloud layer thinks it is moving, we check
					//and see if it should be moving or not.  Obviously, if it is
					//moving because a puff is partly within it, then we need to
					//turn its flag on (even though we do it every frame), and off
					//once we no longer agree that it should still be moving.
					cloud.ParentCloudLayer.IsWindMoving = falls_within;
				}
			}
			
			return falls_within;
		}
		
		/// <summary>
		/// A Utility function that calculates the proper velocity vector given our
		/// speed and heading.
		/// </summary>
		private void updateVelocityVector()
		{
			//Create a vector representing the direction
			float rad = _direction * Mathf.Deg2Rad;
			Vector3 v = new Vector3(Mathf.Sin(rad), 0, Mathf.Cos(rad));
			_velocityVector = v * _windSpeed;
		}		
	}
}
