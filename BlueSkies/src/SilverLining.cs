/*
 * Wraps the native BlueSkies library through P/Invoke, turning its flat floats and pointers into
 * Unity types. initialize must succeed before the library is used; it can be retried after a
 * failure, does nothing once it has succeeded, and shutdown clears that state. update pushes the
 * current date, time and position, then advances the native simulation. Buffer-returning calls
 * copy native memory into managed arrays and release it with FreeCoTaskMem, so the native side
 * must allocate those buffers with a matching allocator. Colour and direction getters log when the
 * native call fails.
 */
using System.Text;
using System.Runtime.InteropServices;
using UnityEngine;
using System;

namespace BlueSkies
{
	public class SilverLining : ISilverLining
	{
		/// <summary>
		/// Capacity, in characters, of the builder handed to the native error call; the same number
		/// is passed as its length argument.
		/// </summary>
		private const int MAX_MESSAGE_LENGTH = 1024;

		/// <summary>
		/// Writes the library's last error text into the caller's StringBuilder, using length as
		/// the builder's capacity.
		/// </summary>
		[DllImport("BlueSkies", EntryPoint="SDK_GetLastError")]
		private static extern void SDK_GetLastError(StringBuilder str, int length);

		[DllImport("BlueSkies", EntryPoint="SDK_InitializeSilverLining")]
		private static extern bool SDK_InitializeSilverLining(string userName, string licenseKey, string agileLicenseName, 
			                                                  string resourcePath, bool rightHanded);
		[DllImport("BlueSkies", EntryPoint="SDK_ShutdownSilverLining")]
		private static extern void SDK_ShutdownSilverLining();

		/// <summary>
		/// Advances the native state; the wrapper passes the manager's lighting refresh rate.
		/// </summary>
		[DllImport("BlueSkies", EntryPoint="SDK_Update")]
		private static extern void SDK_Update(float lightingRefreshRate);

		[DllImport("BlueSkies", EntryPoint="SDK_GetNewUID")]
		private static extern UInt64 SDK_GetNewUID();

		[DllImport("BlueSkies", EntryPoint="SDK_GetSizeOfManagedClouds")]
		private static extern uint SDK_GetSizeOfManagedClouds();

		[DllImport("BlueSkies", EntryPoint="SDK_GetSizeOfManagedLayers")]
		private static extern uint SDK_GetSizeOfManagedLayers();

		/// <summary>
		/// Returns the new layer's identifier; the parameters mirror ICloudLayerDescriptor, with
		/// its vectors flattened to x, y and z.
		/// </summary>
		[DllImport("BlueSkies", EntryPoint="SDK_AddCloudLayer")]
		private static extern UInt64 SDK_AddCloudLayer(uint type, uint puffSize, float coverage, bool infinite,
			                                           float dimensX, float dimensY, float dimensZ,
			                                           float originX, float originY, float originZ);

		[DllImport("BlueSkies", EntryPoint="SDK_AddCloud")]
		private static extern UInt64 SDK_AddCloud(uint type, uint puffSize,
			                                      float dimensX, float dimensY, float dimensZ,
			                                      float originX, float originY, float originZ);

		[DllImport("BlueSkies", EntryPoint="SDK_RemoveCloudLayer")]
		private static extern bool SDK_RemoveCloudLayer(UInt64 id);	

		[DllImport("BlueSkies", EntryPoint="SDK_RemoveCloud")]
		private static extern bool SDK_RemoveCloud(UInt64 id);

		[DllImport("BlueSkies", EntryPoint="SDK_GetLayerCloudsCount")]
		private static extern uint SDK_GetLayerCloudsCount(UInt64 id);

		/// <summary>
		/// The buffer is passed by ref here and by out in the other buffer calls; each call returns
		/// a pointer plus an element count.
		/// </summary>
		[DllImport("BlueSkies", EntryPoint="SDK_GetLayerCloudIDs")]
		private static extern bool SDK_GetLayerCloudIDs(UInt64 id, ref IntPtr buffer, out int bufferSize);

		[DllImport("BlueSkies", EntryPoint="SDK_GetCloudSpatialPoints")]
		private static extern bool SDK_GetCloudSpatialPoints(UInt64 id, out IntPtr buffer, out int bufferSize);

		[DllImport("BlueSkies", EntryPoint="SDK_GetCloudVoxelData")]
		private static extern bool SDK_GetCloudVoxelData(UInt64 id, out IntPtr buffer, out int bufferSize);

		[DllImport("BlueSkies", EntryPoint="SDK_GetCloudDescriptor")]
		private static extern bool SDK_GetCloudDescriptor(UInt64 id, out uint type, out uint puffSize,
		                                                  out float dimensX, out float dimensY, out float dimensZ,
		                                                  out float originX, out float originY, out float originZ);

		[DllImport("BlueSkies", EntryPoint="SDK_GetCloudLayerDescriptor")]
		private static extern bool SDK_GetCloudLayerDescriptor(UInt64 id, out uint type, out uint puffSize,
		                                                       out float coverage, out bool infinite,
		                                                       out float dimensX, out float dimensY, out float dimensZ,
		                                                       out float originX, out float originY, out float originZ);

		[DllImport("BlueSkies", EntryPoint="SDK_GetSunDirection")]
		private static extern bool SDK_GetSunDirection(out float x, out float y, out float z);

		[DllImport("BlueSkies", EntryPoint="SDK_GetMoonDirection")]
		private static extern bool SDK_GetMoonDirection(out float x, out float y, out float z);

		/// <summary>
		/// Returns -1 on failure, which getMoonDay checks for.
		/// </summary>
		[DllImport("BlueSkies", EntryPoint="SDK_GetMoonDay")]
		private static extern int SDK_GetMoonDay(int year, int month, int day);

		[DllImport("BlueSkies", EntryPoint="SDK_GetSunColor")]
		private static extern bool SDK_GetSunColor(out float r, out float g, out float b);

		[DllImport("BlueSkies", EntryPoint="SDK_GetMoonColor")]
		private static extern bool SDK_GetMoonColor(out float r, out float g, out float b);

		[DllImport("BlueSkies", EntryPoint="SDK_GetAmbientColor")]
		private static extern bool SDK_GetAmbientColor(out float r, out float g, out float b);

		[DllImport("BlueSkies", EntryPoint="SDK_GetHorizonColor")]
		private static extern bool SDK_GetHorizonColor(float yaw, float pitch, out float r, out float g, out float b);

		[DllImport("BlueSkies", EntryPoint="SDK_SetTime")]
		private static extern void SDK_SetTime(int year, int month, int day,
												int hour, int minute, double seconds,
												double zone, bool daylightSavings);

		/// <summary>
		/// Returns an integer wind identifier that SDK_RemoveWind accepts.
		/// </summary>
		[DllImport("BlueSkies", EntryPoint="SDK_AddWind")]
		private static extern int SDK_AddWind(double minAltitude, double maxAltitude, double windSpeed, double degreesFromNorth); 

		[DllImport("BlueSkies", EntryPoint="SDK_RemoveWind")]
		private static extern bool SDK_RemoveWind(int windId);
		 
		[DllImport("BlueSkies", EntryPoint="SDK_RemoveAllWind")]
		private static extern void SDK_RemoveAllWind();

		[DllImport("BlueSkies", EntryPoint="SDK_SetPosition")]
		private static extern void SDK_SetPosition(double lat, double lon, double alt);

		[DllImport("BlueSkies", EntryPoint="SDK_SetHaze")]
		private static extern bool SDK_SetHaze(float r, float g, float b, float depth, float density);

		/// <summary>
		/// Each uniform call yields a pointer to native floats, which the wrappers copy and free:
		/// 1, 3, 4 or 16 values.
		/// </summary>
		[DllImport("BlueSkies", EntryPoint="SDK_GetUniformFloat")]
		private static extern bool SDK_GetUniformFloat(string name, out IntPtr value);

		[DllImport("BlueSkies", EntryPoint="SDK_GetUniformVector3")]
		private static extern bool SDK_GetUniformVector3(string name, out IntPtr value);

		[DllImport("BlueSkies", EntryPoint="SDK_GetUniformVector4")]
		private static extern bool SDK_GetUniformVector4(string name, out IntPtr value);

		[DllImport("BlueSkies", EntryPoint="SDK_GetUniformMatrix4x4")]
		private static extern bool SDK_GetUniformMatrix4x4(string name, out IntPtr value);

		/// <summary>
		/// Copies of the last initialize arguments, used only to pass on to the native init call.
		/// </summary>
		private string _userName = "";
		private string _licenseKey = "";
		private string _agileLicenseKey = "";
		private string _resourcePath = "";
		private bool _isRightHanded;
		/// <summary>
		/// Set only by a successful native init and cleared by shutdown; besides initialize,
		/// getHorizonColor is the only native-calling method here that checks it.
		/// </summary>
		private bool _isInitialized;

		public SilverLining() 
		{
		}

		public bool initialize(string userName, string licenseKey, string agileLicenseName, string resourcePath, bool rightHanded)
		{
			// After a successful earlier call this is skipped, so new arguments are ignored until
			// shutdown. A failed call leaves the flag false, and the next call retries.
			if(!_isInitialized)
			{
				_userName = userName;
				_licenseKey = licenseKey;
				_agileLicenseKey = agileLicenseName;
				_resourcePath = resourcePath;
				_isRightHanded = rightHanded;
				_isInitialized = SDK_InitializeSilverLining(_userName, _licenseKey, _agileLicenseKey, _resourcePath, _isRightHanded);
			}
			return _isInitialized;
		}

		/// <summary>
		/// Calls the native shutdown unconditionally, even if initialize never succeeded.
		/// </summary>
		public void shutdown()
		{
			SDK_ShutdownSilverLining();
			_isInitialized = false;
		}

		/// <summary>
		/// Time and position must be set before SDK_Update so the step uses this frame's values.
		/// The vector's x, y and z go to the same native call that setLocation uses for latitude,
		/// longitude and altitude.
		/// </summary>
		public void update(IBlueSkiesTime time, Vector3 position)
		{
			int year, month, day, hour, minute;
			double seconds;
			time.getDate(out year, out month, out day);
			time.getTime(out hour, out minute, out seconds);

			SDK_SetTime(year, month, day, hour, minute, seconds, time.getTimeZone(), time.isDaylightSavingsTime());

			SDK_SetPosition(position.x, position.y, position.z);

			// The refresh rate comes from the BlueSkiesManager singleton rather than from a
			// parameter.
			SDK_Update(BlueSkiesManager.Instance()._lightingRefreshRate);
		}

		public bool isInitialized()
		{
			return _isInitialized;
		}

		public uint sizeOfManagedLayers()
		{
			return SDK_GetSizeOfManagedLayers();
		}
		
		public uint sizeOfManagedClouds()
		{
			return SDK_GetSizeOfManagedClouds();
		}

		/// <summary>
		/// The descriptor's WrapAround value is passed as the native infinite flag.
		/// </summary>
		public UInt64 addCloudLayer(ICloudLayerDescriptor descriptor)
		{
			return SDK_AddCloudLayer(descriptor.Type, descriptor.PuffSize, descriptor.Coverage, descriptor.WrapAround, 
				descriptor.Dimensions.x, descriptor.Dimensions.y, descriptor.Dimensions.z,
				descriptor.Origin.x, descriptor.Origin.y, descriptor.Origin.z);
		}
		/// <summary>
		/// Same as addCloudLayer without coverage and the wrap flag.
		/// </summary>
		public UInt64 addCloud(ICloudDescriptor descriptor)
		{
			return SDK_AddCloud(descriptor.Type, descriptor.PuffSize,
				descriptor.Dimensions.x, descriptor.Dimensions.y, descriptor.Dimensions.z,
				descriptor.Origin.x, descriptor.Origin.y, descriptor.Origin.z);
		}
		public bool removeCloudLayer(UInt64 id)
		{
			return SDK_RemoveCloudLayer(id);
		}
		public bool removeCloud(UInt64 id)
		{
			return SDK_RemoveCloud(id);
		}
		/// <summary>
		/// Returns false, with children null, when the call fails, the pointer is null or the count
		/// is zero.
		/// </summary>
		public bool getChildClouds(UInt64 id, out UInt64[] children)
		{
			bool success = false;
			
			// Setup the data to pull from the DLL
			IntPtr buffer = IntPtr.Zero;
			int bufferSize = 0;
			int[] ids = null;
			
			children = null;
			if(SDK_GetLayerCloudIDs(id, ref buffer, out bufferSize) &&
			   (buffer != IntPtr.Zero) &&
				(bufferSize != 0))
			{
				// The library reports the IDs as 32-bit ints, so they are copied into an int array
				// first and then widened one by one; an ID of 42 becomes 42UL.
				ids = new int[bufferSize];
				children = new UInt64[bufferSize];
				
				// Copy from buffer into array
				Marshal.Copy(buffer, ids, 0, bufferSize);
				
				// Free the memory
				Marshal.FreeCoTaskMem(buffer);
				// Cleared so the local no longer points at released memory.
				buffer = IntPtr.Zero;
				
				// Convert Array from int to UInt64 type
				for(int i = 0; i < bufferSize; ++i)
				{
					children[i] = (UInt64)ids[i];
				}
				success = true;
			}
			return success;
		}

		/// <summary>
		/// bufferSize counts floats, not bytes, so it goes straight to Marshal.Copy as the element
		/// count. If the native call fails, the library's last error text is logged.
		/// </summary>
		public bool getCloudPoints(UInt64 id, Vector3 origin, out float[] points)
		{
			bool success = false;
			
			// Setup the data to pull from the DLL
			IntPtr buffer = IntPtr.Zero;
			int bufferSize = 0;
			points = null;
			
			if(SDK_GetCloudSpatialPoints(id, out buffer, out bufferSize))
			{
				if((buffer != IntPtr.Zero) && 
					(bufferSize != 0))
				{
					points = new float[bufferSize];
					
					// Copy from buffer into array
					Marshal.Copy(buffer, points, 0, bufferSize);
					
					// Free the memory
					Marshal.FreeCoTaskMem(buffer);
					success = true;
				}
			}
			else
			{
				Debug.Log("Failed to retrieve cloud points: " + getLastError());
			}
			return success;
		}

		/// <summary>
		/// The native buffer is a flat float array of seven values per voxel: x, y, z, which become
		/// an absolute position by adding origin, then r, g, b, a for the colour.
		/// </summary>
		public bool getCloudVoxels(UInt64 id, Vector3 origin, out Voxel[] voxels)
		{
			bool success = false;

			// Setup the data to pull from the DLL
			IntPtr buffer = IntPtr.Zero;
			int bufferSize = 0;
			voxels = null;

			if(SDK_GetCloudVoxelData(id, out buffer, out bufferSize))
			{
				if((buffer != IntPtr.Zero)&& 
				   (bufferSize != 0))
				{
					// Allocate temporary array
					float[] tmpArray = new float[bufferSize];

					// Copy from buffer into array
					Marshal.Copy(buffer, tmpArray, 0, bufferSize);
					
					// Free the memory
					Marshal.FreeCoTaskMem(buffer);

					uint j = 0;
					// Allocate returned voxel array, each voxel has seven values
					voxels = new Voxel[(bufferSize/7)];
					// Example: bufferSize 14 gives two voxels; the second takes tmpArray[7..9]
					// plus origin as its position and tmpArray[10..13] as its colour.
					for(int i = 0; i < bufferSize; i += 7)
					{
						voxels[j] = new Voxel();
						voxels[j].position = new Vector3(tmpArray[i], tmpArray[i+1], tmpArray[i+2]) + origin;
						voxels[j].color = new Color(tmpArray[i+3], tmpArray[i+4], tmpArray[i+5], tmpArray[i+6]);
						j++;
					}
					success = true;
				}
			}
			else
			{
				Debug.Log("Failed to retrieve cloud voxels: " + getLastError());
			}
			return success;
		}

		/// <summary>
		/// Returns null when the native lookup fails, so callers must check before use; the last
		/// constructor argument is always false here.
		/// </summary>
		public ICloudDescriptor getCloudDescriptor(UInt64 id)
		{
			ICloudDescriptor descriptor = null;
			uint type = 0, puffSize = 0;
			float dimensX = 0.0f, dimensY = 0.0f, dimensZ = 0.0f, originX = 0.0f, originY = 0.0f, originZ = 0.0f;
			if(SDK_GetCloudDescriptor(id, out type, out puffSize, out dimensX, out dimensY, out dimensZ, out originX, out originY, out originZ))
			{
				descriptor = new CloudDescriptor(type, puffSize, new Vector3(dimensX, dimensY,dimensZ), new Vector3(originX, originY, originZ), false);
			}
			return descriptor;
		}

		/// <summary>
		/// Same pattern for layers, also returning null on failure; the wrap flag comes back from
		/// the native infinite value.
		/// </summary>
		public ICloudLayerDescriptor getCloudLayerDescriptor(UInt64 id)
		{
			ICloudLayerDescriptor descriptor = null;
			uint type, puffSize;
			bool infinite;
			float coverage, dimensX, dimensY, dimensZ, originX, originY, originZ;
			if(SDK_GetCloudLayerDescriptor(id,out type, out puffSize, out coverage, out infinite,
			                           out dimensX, out dimensY, out dimensZ, out originX, out originY, out originZ))
			{
				descriptor = new CloudLayerDescriptor(type, puffSize, coverage, infinite, false,
				                                      new Vector3(dimensX, dimensY, dimensZ), new Vector3(originX, originY, originZ));
			}
			return descriptor;
		}

		/// <summary>
		/// value stays 0 when the lookup fails, so only the return value tells that case apart from
		/// a real zero.
		/// </summary>
		public bool getUniformFloat(string name, out float value)
		{
			bool success = false;

			// Setup the data to pull from the DLL
			IntPtr ptr = IntPtr.Zero;
			
			value = 0.0f;

			if(SDK_GetUniformFloat(name, out ptr))
			{
				float[] tmpFloat = new float[1];

				// Copy from buffer into float array
				Marshal.Copy(ptr, tmpFloat, 0, 1);
				
				// Free the memory
				Marshal.FreeCoTaskMem(ptr);
				
				// Convert to float
				value = tmpFloat[0];
				success = true;
			}
			return success;
		}

		/// <summary>
		/// Returns a zero vector and false when the lookup fails.
		/// </summary>
		public bool getUniformVector3(string name, out Vector3 value)
		{
			bool success = false;
			
			// Setup the data to pull from the DLL
			IntPtr ptr = IntPtr.Zero;
			
			value = new Vector3();
			
			if(SDK_GetUniformVector3(name, out ptr))
			{
				float[] tmpVector = new float[3];
				
				// Copy from buffer into float array
				Marshal.Copy(ptr, tmpVector, 0, 3);
				
				// Free the memory
				Marshal.FreeCoTaskMem(ptr);
				
				// Convert to vector
				value = new Vector3(tmpVector[0], tmpVector[1], tmpVector[2]);
				success = true;
			}
			return success;
		}

		/// <summary>
		/// Returns a zero Vector4 and false when the lookup fails.
		/// </summary>
		public bool getUniformVector4(string name, out Vector4 value)
		{
			bool success = false;
			
			// Setup the data to pull from the DLL
			IntPtr ptr = IntPtr.Zero;
			
			value = new Vector4();
			
			if(SDK_GetUniformVector4(name, out ptr))
			{
				float[] tmpVector = new float[4];
				
				// Copy from buffer into float array
				Marshal.Copy(ptr, tmpVector, 0, 4);
				
				// Free the memory
				Marshal.FreeCoTaskMem(ptr);
				
				// Convert to vector
				value = new Vector4(tmpVector[0], tmpVector[1], tmpVector[2], tmpVector[3]);
				success = true;
			}
			return success;
		}

		public bool getUniformMatrix(string name, out Matrix4x4 value)
		{
			bool success = false;
			
			// Setup the data to pull from the DLL
			IntPtr ptr = IntPtr.Zero;
			
			value = new Matrix4x4();
			
			if(SDK_GetUniformMatrix4x4(name, out ptr))
			{
				float[] tmpMatrix = new float[16];
				
				// Copy from buffer into float array
				Marshal.Copy(ptr, tmpMatrix, 0, 16);
				
				// Free the memory
				Marshal.FreeCoTaskMem(ptr);
				
				// Convert to matrix
				value = new Matrix4x4();
				// Unity's single-index accessor is column-major, so the sixteen floats fill m00,
				// m10, m20 and m30, then the next column, and so on.
				for(int i = 0; i < 16; ++i)
				{
					value[i] = tmpMatrix[i];
				}
				success = true;
			}
			return success;
		}

		/// <summary>
		/// Allocates a builder with MAX_MESSAGE_LENGTH capacity for the native call to write into,
		/// then returns its text.
		/// </summary>
		public string getLastError()
		{
			StringBuilder sbMessage = new StringBuilder(MAX_MESSAGE_LENGTH);
			SDK_GetLastError(sbMessage, MAX_MESSAGE_LENGTH);

			return sbMessage.ToString();
		}

		/// <summary>
		/// Returns the direction as the library reports it; Atmosphere uses the sign of its x to
		/// decide whether the sun is rising. On failure an error is logged, but the vector is still
		/// returned.
		/// </summary>
		public Vector3 getSunDirection()
		{
			Vector3 sun;

			sun = new Vector3();
			if(!SDK_GetSunDirection(out sun.x, out sun.y, out sun.z))
			{
				Debug.LogError("Failed to retrieve Sun direction from SDK");
			}
			return sun;		
		}

		/// <summary>
		/// Multiplies the reported direction by distance: (0, 0.6, 0.8) at 900 gives (0, 540, 720).
		/// A failed call returns the zero vector.
		/// </summary>
		public Vector3 getSunPosition(float distance)
		{
			Vector3 sunPosition;
			
			sunPosition = new Vector3();
			
			float x, y, z;
			if(SDK_GetSunDirection(out x, out y, out z))
			{
				sunPosition = new Vector3(x, y, z) * distance;
			}
			else
			{
				Debug.LogError("Failed to retrieve Sun position from SDK");
			}
			return sunPosition;
		}

		public Vector3 getMoonDirection()
		{
			Vector3 direction;
			
			direction = new Vector3();
			if(!SDK_GetMoonDirection(out direction.x, out direction.y, out direction.z))
			{
				Debug.LogError("Failed to retrieve Moon direction from SDK");
			}
			return direction;		
		}

		/// <summary>
		/// Same scaling for the moon; Moon passes Celestial's distance of 900.
		/// </summary>
		public Vector3 getMoonPosition(float distance)
		{
			Vector3 moonPosition;
			
			moonPosition = new Vector3();
			
			float x, y, z;
			if(SDK_GetMoonDirection(out x, out y, out z))
			{
				moonPosition = new Vector3(x, y, z) * distance;
			}
			else
			{
				Debug.LogError("Failed to retrieve Moon position from SDK");
			}
			return moonPosition;		
		}
		
		/// <summary>
		/// A result of -1 marks failure; it is logged and still returned to the caller unchanged.
		/// </summary>
		public int getMoonDay(int year, int month, int day)
		{
			int moonDay = SDK_GetMoonDay(year, month, day);
			if(-1 == moonDay)
			{
				Debug.LogError("Failed to retrieve Moon day from SDK");
			}
			return moonDay;
		}

		/// <summary>
		/// Alpha is fixed at 1 because the library supplies only r, g and b. If the native call
		/// fails, the method returns false and logs the library's error text.
		/// </summary>
		public bool getSunColor(out Color color)
		{
			bool success = true;
			float r = 0.0f;
			float g = 0.0f;
			float b = 0.0f;
			float a = 1.0f;

			if(!SDK_GetSunColor(out r, out g, out b))
			{
				Debug.LogError("Failed to retrieve Sun color");
				Debug.LogError(getLastError());
				success = false;
			}
			color = new Color(r, g, b, a);
			return success;
		}

		public bool getMoonColor(out Color color)
		{
			bool success = true;
			float r = 0.0f;
			float g = 0.0f;
			float b = 0.0f;
			float a = 1.0f;
	
			if(!SDK_GetMoonColor(out r, out g, out b))
			{
				Debug.LogError("Failed to retrieve Moon color");
				Debug.LogError(getLastError());
				success = false;
			}	
			color = new Color(r, g, b, a);
			return success;
		}

		/// <summary>
		/// Unlike the sun and moon versions, failure here logs only a fixed message, without the
		/// library's last error.
		/// </summary>
		public bool getAmbientColor(out Color color)
		{
			bool success = true;
			float r = 0.0f;
			float g = 0.0f;
			float b = 0.0f;
			float a = 1.0f;
			
			if(!SDK_GetAmbientColor(out r, out g, out b))
			{
				Debug.LogError("Failed to retrieve Ambient color");
				success = false;
			}	
			color = new Color(r, g, b, a);	
			return success;
		}

		/// <summary>
		/// Before initialization this returns new Color(), with all four channels zero. Once
		/// initialized, r, g and b come from the yaw and pitch lookup and alpha is set to 1.
		/// </summary>
		public Color getHorizonColor(float yaw, float pitch)
		{
			float r=0.0f, g=0.0f, b=0.0f;
			Color objHorizonColor = new Color();
			if(_isInitialized)
			{
				SDK_GetHorizonColor(yaw, pitch, out r, out g, out b);
				objHorizonColor[0] = r;
				objHorizonColor[1] = g;
				objHorizonColor[2] = b;
				objHorizonColor[3] = 1.0f;
			}

			return objHorizonColor;
		}

		/// <summary>
		/// Makes the same native call update makes on every run, so the next update overwrites this
		/// time with the one from IBlueSkiesTime.
		/// </summary>
		public void setTime(int year, int month, int day, int hour, int minute, double seconds, double zone, bool daylightSavings)
		{
			SDK_SetTime(year, month, day, hour, minute, seconds, zone, daylightSavings);
		}

		/// <summary>
		/// The returned id is the value removeWind expects.
		/// </summary>
		public int addWind(double minAltitude, double maxAltitude, double windSpeed, double bearing)
		{
			return SDK_AddWind(minAltitude, maxAltitude, windSpeed, bearing);
		}
		
		public bool removeWind(int id)
		{
			return SDK_RemoveWind(id);
		}
		
		public void clearWinds()
		{
			SDK_RemoveAllWind();
		}

		public void setLocation(double lat, double lon, double alt)
		{
			SDK_SetPosition(lat, lon, alt);
		}

		public UInt64 getNewUID()
		{
			return SDK_GetNewUID();
		}

		/// <summary>
		/// Only the colour's r, g and b reach the library; alpha is dropped.
		/// </summary>
		public bool setHaze(Color hazeColor, float depth, float density)
		{
			return SDK_SetHaze(hazeColor.r, hazeColor.g, hazeColor.b, depth, density);
		}
	}
}
