using System;
using System.Collections.Generic;
using UnityEngine;

namespace BlueSkies
{
	/// <summary>
	/// Handles the setting and updating of wind volumes.
	/// </summary>
	public class WindManager : IWindManager
	{
		/// Class Variables ///
		private List<IWindVolume> _winds;
		
		/// Class Constructor ///
		public WindManager ()
		{
			_winds = new List<IWindVolume>();	
		}
		
		/// Interface Methods ///
		/// <summary>
		/// Add wind to simulation.  Overwrite an existing wind volume if its ID matches the new wind.
		/// </summary>
		/// <param name="wind">
		/// A <see cref="IWindVolume"/> the new wind volume to add
		/// </param>
		public void addWind(IWindVolume wind)
		{
			//Add the wind, removing it if it already exists
			if (wind != null)
			{
				removeWind(wind.UID);
				_winds.Add(wind);
			}
		} 
		
		/// <summary>
		/// Removes the specified wind from the simulation
		/// </summary>
		/// <param name="id">
		/// A <see cref="ulong"/> The ID of the wind to remove
		/// </param>
		/// <returns>
		/// A <see cref="System.Boolean"/> True if found and removed
		/// </returns>
		public bool removeWind(ulong id)
		{
			bool found = false;
			
			foreach (IWindVolume wind in _winds)
			{
				if (wind.UID == id)
				{
					_winds.Remove(wind);
					found = true;
					break;	
				}
			}		
			
			return found;
		}
		
		/// <summary>
		/// Remove all winds from simulation
		/// </summary>
		public void clearWinds()
		{
			_winds.Clear();	
		}
		
		/// <summary>
		/// Takes a cloud and calculates its proper wind movement for this frame
		/// </summary>
		/// <param name="cloud">
		/// A <see cref="ICloud"/> - the cloud to move
		/// </param>
		public void moveCloud(ICloud cloud)
		{
			if (cloud != null)
			{
				Vector3 newPosition;
				
				foreach (IWindVolume wind in _winds)
				{
					//Check if the cloud is in the volume and move it if it is
					if (wind.contains(cloud))
					{
						newPosition = cloud.Position;
						newPosition += wind.VelocityVector * Time.deltaTime * BlueSkiesManager.Instance()._advanceTimeRate;
						cloud.Position = newPosition;
					}
				}
			}
		}
	}
}
