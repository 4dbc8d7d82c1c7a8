/*
 * Keeps the scene-side record of clouds and cloud layers registered with the SilverLining instance
 * that BlueSkiesManager provides. initialize must run first, because it fetches that instance,
 * creates _clouds and sets up the particle generators. Adding a cloud or layer first asks
 * SilverLining for a uid, and only a nonzero uid leads to a Cloud or CloudLayer whose particles
 * come from the cumulus or cirrus generator. Standalone clouds live in _clouds, and layer clouds
 * live in each layer's own list. update, getCloud and the precipitation check walk both groups,
 * standalone clouds first.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


namespace BlueSkies
{
public class CloudManager : ICloudManager
{
  private ISilverLining                       _silverLiningInstance;
  
	private ICloudParticleSystemGenerator		    _cumulusGenerator;
	private IParticleSystemGenerator			      _cirrusGenerator;
	private ICloudParticleSystemGenerator       _stratusGenerator;
  
	/// <summary>
	/// Null until initialize runs, so update, getCloud and removeCloud need initialize to have been
	/// called first.
	/// </summary>
	private List<ICloud>                        _clouds;
	private List<ICloudLayer>                   _cloudLayers = new List<ICloudLayer>();
	private GameObject                          _stratusParent;
	private GameObject                          _cumulusParent;
	private GameObject                          _cirrusParent;

	/// <summary>
	/// Guards against a repeated initialize and blocks both addCloud overloads until setup is done.
	/// </summary>
	private bool											                _isInitialized;	
  
	
	public CloudManager()
	{
	  
	}

	/// <summary>
	/// Later calls do nothing because of the _isInitialized guard.
	/// </summary>
	public void initialize()
	{
	  if ( _isInitialized == false ) 
	  {
	    _silverLiningInstance   = BlueSkiesManager.Instance().SilverLining;
	    _clouds               = new List<ICloud>();
	    
	    _isInitialized         = true;
			_cumulusGenerator      = new CloudParticleSystemGenerator();
			_cirrusGenerator       = new ParticleSystemGenerator();
  		_stratusGenerator      = new CloudParticleSystemGenerator();
  		
  		_cumulusGenerator.initialize("Prefabs/CumulusCloudParticleSystem", true);
  		_cirrusGenerator.initialize("Prefabs/CirrusCloudParticleSystem", false);
	  }
	}
	

	/// <summary>
	/// Returns 0 when not initialized, when there is no SilverLining instance, or when SilverLining
	/// refuses the descriptor; in that last case its last error is logged. Any type other than
	/// CIRRUS or STRATUS takes the cumulus path, where positions come from cloud.Points, a flat
	/// x,y,z float array. A STRATUS cloud still returns its uid, but it gets no particle system and
	/// is not kept in _clouds.
	/// </summary>
	public UInt64 addCloud(ICloudDescriptor descriptor)
	{
	  UInt64  uid = 0;
	  
	  if ( (_isInitialized == true) && ( _silverLiningInstance != null ) )
	  {
  	  uid = _silverLiningInstance.addCloud(descriptor);
  	  
  	  if ( uid != 0  )
		  {
		    ICloud cloud     = new Cloud(descriptor, uid);
		    cloud.initialize();
		    
      	if ( (cloud.CloudDescriptor.Type != (uint)CloudType.CIRRUS) && (cloud.CloudDescriptor.Type != (uint)CloudType.STRATUS) )
      	{
    	    // A new cumulus generator replaces the field for each cloud, so update then hands
    	    // every cloud this latest instance.
    	    _cumulusGenerator      = new CloudParticleSystemGenerator();
    	    
     			_cumulusGenerator.initialize("Prefabs/CumulusCloudParticleSystem", true);
      	  
          // When Points is null, the cloud is logged and not kept, yet its uid is still returned.
          if ( cloud.Points != null)
		      {
				    _cumulusGenerator.generateCloudParticleSystem(ref cloud, CloudParticleSystemGenerator.componentsToPoints( cloud.Points ) );

					  _clouds.Add(cloud);
				  }
				  else
				  {
				    Debug.Log( _silverLiningInstance.getLastError() );
				  }
        }
        else if ( cloud.CloudDescriptor.Type == (uint)CloudType.CIRRUS )
        {
          // A cirrus cloud is built from one point at the descriptor origin.
          Vector3[] points = new Vector3[] { descriptor.Origin };
          
          _cirrusGenerator.generateParticleSystem(ref cloud, points);
          
          _clouds.Add(cloud);
        }
			}
			else 
			{
			  Debug.Log( _silverLiningInstance.getLastError() );
			}
	  }
    return uid;
	}

  /// <summary>
  /// Follows the same flow as the first overload, but the positions come from the caller's points.
  /// These points are also stored as VoxelPoints, and the cloud is marked static and keeps the
  /// given texture atlas index and starting color. The cumulus path adds the cloud even when points
  /// is null or empty, because the generator then returns without building anything.
  /// </summary>
  public UInt64 addCloud(ICloudDescriptor descriptor, Vector3[] points, Int32 textureAtlas, Color startingColor)
	{
	  UInt64  uid = 0;
	  
	  if ( (_isInitialized == true) && ( _silverLiningInstance != null ) )
	  {
  	  uid = _silverLiningInstance.addCloud(descriptor);
  	  
  	  if ( uid != 0  )
		  {
		    ICloud cloud     = new Cloud(descriptor, uid);
		    cloud.initialize();

		    cloud.VoxelPoints = points;
		    cloud.IsStatic    = true;		    
		    
		    cloud.TextureAtlas= textureAtlas;
        cloud.StartingColor = startingColor;		    
        
      	if ( (cloud.CloudDescriptor.Type != (uint)CloudType.CIRRUS) && (cloud.CloudDescriptor.Type != (uint)CloudType.STRATUS) )
      	{
    	    _cumulusGenerator      = new CloudParticleSystemGenerator();
    	    
     			_cumulusGenerator.initialize("Prefabs/CumulusCloudParticleSystem", true);
      	  
			    _cumulusGenerator.generateCloudParticleSystem(ref cloud, points );
					    
				  _clouds.Add(cloud);
				}
        else if ( cloud.CloudDescriptor.Type == (uint)CloudType.CIRRUS )
        {
          _cirrusGenerator.generateParticleSystem(ref cloud, points);
          
          _clouds.Add(cloud);
        }
			}
			else 
			{
			  Debug.Log( _silverLiningInstance.getLastError() );
			}
	  }
    return uid;
	}
	
	/// <summary>
	/// Requires only the SilverLining instance, which exists after initialize. For any type except
	/// CIRRUS, it fetches the layer's child cloud uids and builds a Cloud for each child that has a
	/// descriptor, gives it a cumulus particle system and adds it to the layer. A cirrus layer is
	/// stored with no clouds. On refusal it logs and returns 0.
	/// </summary>
	public UInt64 addCloudLayer(ICloudLayerDescriptor descriptor)
	{
	  UInt64  uid = 0;
	  
	  if ( _silverLiningInstance != null )
	  {
	  
  	  uid = _silverLiningInstance.addCloudLayer(descriptor);
  	  
  	  if ( uid != 0 )
		  {
		    ICloudLayer layer    = new CloudLayer(descriptor, uid);
		      
      	if ( descriptor.Type != (uint)CloudType.CIRRUS )
  	    {
  	    	_cumulusGenerator      = new CloudParticleSystemGenerator();
			
	 			_cumulusGenerator.initialize("Prefabs/CumulusCloudParticleSystem", true);
  	    	
    			UInt64[]      childClouds;		    
				  _silverLiningInstance.getChildClouds(uid, out childClouds);
				  
				  // A null child list still leaves the layer stored, just without clouds.
				  if (childClouds != null)
				  {
					  foreach ( UInt64 childCloud in childClouds )
					  {
					    ICloudDescriptor childDescriptor = _silverLiningInstance.getCloudDescriptor( childCloud );
					  
						  if ( childDescriptor != null)
						  {
						    // Set before the Cloud is constructed and initialized, so both see the
						    // layer's value.
						    childDescriptor.StretchToHorizon = descriptor.StretchToHorizon;
					  
						    ICloud child = new Cloud(childDescriptor, childCloud);
						    child.initialize();
						    
						    _cumulusGenerator.generateCloudParticleSystem(ref child, CloudParticleSystemGenerator.componentsToPoints( child.Points ) );
						  
						    layer.addCloud(child);
						  }
					   }
				  }
      	}
      	
	      _cloudLayers.Add(layer);
			}
			else 
			{
			  Debug.Log( _silverLiningInstance.getLastError() );
			}
    }
	  return uid;
	}	

	/// <summary>
	/// SilverLining is asked first, and the local list is searched only if it reports the removal.
	/// Only _clouds is searched, so a cloud that belongs to a layer yields false here.
	/// </summary>
	public bool removeCloud(UInt64 uid)
	{
	  if ( _silverLiningInstance != null )
	  {
	    bool destroyed = _silverLiningInstance.removeCloud(uid);
	    
	    if ( destroyed == true )
	    {
	      foreach ( Cloud cloud in _clouds )
	      {
	        if ( cloud.UID == uid )
	        {
	          _clouds.Remove(cloud);
	          cloud.destroyCloud();
	          // Returning right after Remove keeps the foreach from continuing over a list it has
	          // just changed.
	          return true;
	        }
	      }
	    }
	  }
		return false;
	}
	
	
	/// <summary>
	/// Follows the same order as removeCloud: SilverLining removes the layer first, then the local
	/// layer is dropped from the list and destroyed along with its clouds.
	/// </summary>
	public bool removeCloudLayer(UInt64 uid)
	{
	  if ( _silverLiningInstance != null ) 
	  {
	    bool destroyed = _silverLiningInstance.removeCloudLayer(uid);
	    
	    if ( destroyed == true )
	    {
	      foreach ( CloudLayer layer in _cloudLayers )
	      {
	        if ( layer.getUID() == uid )
	        {
	          _cloudLayers.Remove(layer);
	          layer.destroyLayer();
	          return true;
	        }
	      }
	    }    
	  }
		return false;
	}
	
	
	/// <summary>
	/// The current cumulus generator is passed by ref, so a cloud's update can replace it for the
	/// clouds updated after it. This also requires initialize first, because _clouds is null until
	/// then.
	/// </summary>
	public void update()
	{
	  foreach ( ICloud cloud in _clouds )
	  {
	    cloud.update(ref _cumulusGenerator);
	  }
	  
	  foreach ( ICloudLayer layer in _cloudLayers )
	  {
	    List<ICloud> cloudsInLayer = layer.getCloudsInLayer();
	    
	    foreach ( ICloud cloudInLayer in cloudsInLayer )
	    {
  	    cloudInLayer.update(ref _cumulusGenerator);
	    }
	  }
  }
	
	
	/// <summary>
	/// Returns the first cloud with this uid, or null if none matches.
	/// </summary>
	public ICloud getCloud(UInt64 uid)
	{
	  foreach ( ICloud cloud in _clouds )
	  {
	    if ( cloud.UID == uid )
	    {
	      return cloud;
	    }
	  }
	  
	  foreach ( CloudLayer layer in _cloudLayers )
	  {
	    List<ICloud> cloudsInLayer = layer.getCloudsInLayer();
	    
	    foreach ( ICloud cloudInLayer in cloudsInLayer )
	    {
		    if ( cloudInLayer.UID == uid )
		    {
		      return cloudInLayer;
		    }
	    }
	  }
	  
	  return null;
	}
	
	public ICloudLayer getCloudLayer(UInt64 uid)
	{
	  foreach (CloudLayer layer in _cloudLayers )
	  {
	    if (layer.getUID() == uid )
	    {
	      return layer;
	    }
	  }
	  
	  return null;
	}
	
	
	public UInt32 getSizeOfManagedClouds()
	{
	  if ( _silverLiningInstance != null )
	  {
	    return _silverLiningInstance.sizeOfManagedClouds();
	  }
	  else 
	  {
	    return 0;
	  }
	}
	
	public UInt32 getSizeOfManagedLayers()
	{
	  if ( _silverLiningInstance != null )
	  {
	    return _silverLiningInstance.sizeOfManagedLayers();
	  }
	  else 
	  {
	    return 0;
	  }
	}
	
	/// <summary>
	/// The first precipitating cloud found above the position wins, and standalone clouds are
	/// checked before layer clouds. When nothing matches, it returns false and leaves _currentCloud
	/// unchanged.
	/// </summary>
	public Boolean isUnderPreciptitatingCloud(Vector3 position, ref ICloud _currentCloud)
	{
	  Boolean underCloud = false;
	  
	  foreach ( ICloud cloud in _clouds )
	  {
	    if ( cloud.IsPrecipitating == true)
	    {
	      underCloud = isUnderCloud(position, cloud);
	     
	      if ( underCloud == true )
	      {
	        _currentCloud = cloud;
	        return true;
	      }
	    }
	  }
	  
	  foreach ( ICloudLayer layer in _cloudLayers )
	  {
	    List<ICloud> cloudsInLayer = layer.getCloudsInLayer();
	    
	    foreach ( ICloud cloudInLayer in cloudsInLayer )
	    {
	      if ( cloudInLayer.IsPrecipitating == true )
		    {
		      underCloud = isUnderCloud(position, cloudInLayer);
		      
		      if ( underCloud == true )
		      {
		        _currentCloud = cloudInLayer;
		        return true;
		      }
		    }
	    }
	  }
	  
	  return underCloud;
	}
	
	/// <summary>
	/// Tests a footprint centred on the cloud's current x and z, using the descriptor's width and
	/// depth. For example, a Position of (100,50,200) with Dimensions of (40,10,20) accepts x from
	/// 80 to 120 and z from 190 to 210. Both edges count as inside.
	/// </summary>
	public Boolean isUnderCloud(Vector3 position, ICloud cloud)
	{
	  Boolean underCloud = false;
 
		float halfX     = cloud.CloudDescriptor.Dimensions.x * 0.5f;
		float halfZ     = cloud.CloudDescriptor.Dimensions.z * 0.5f;
 
		float minX      = cloud.Position.x - halfX;
		float maxX      = cloud.Position.x + halfX;
		float minZ      = cloud.Position.z - halfZ;
		float maxZ      = cloud.Position.z + halfZ;
 
		// The height test uses the descriptor Origin.y, not the current Position.y, so a moved
		// cloud keeps its original ceiling.
		if ( (minX <= position.x && position.x <= maxX) && (minZ <= position.z && position.z <= maxZ) && (position.y <= cloud.CloudDescriptor.Origin.y) )
		{
			underCloud = true;
		}
 
		return underCloud;
	}
	
	
	/// <summary>
	/// Finds the object by name on first use and caches it. A null result is not cached, so the
	/// next call searches again.
	/// </summary>
	public GameObject getStratusParent()
	{
	  if ( _stratusParent == null )
	  {
	    _stratusParent    = GameObject.Find("StratusClouds");
	  }
	  
	  return _stratusParent;
	}
	
  public GameObject getCumulusParent()
	{
	  if ( _cumulusParent == null )
	  {
	    _cumulusParent    = GameObject.Find("CumulusClouds");
	  }
	  
	  return _cumulusParent;
	}
	
  public GameObject getCirrusParent()
	{
	  if ( _cirrusParent == null )
	  {
	    _cirrusParent     = GameObject.Find("CirrusClouds");
	  }
	  
	  return _cirrusParent;
	}
	
	
	/// <summary>
	/// Converts a float array of points to an array of cartesian points (Vector3) for use in particle systems
	/// </summary>
	/// <param name="components">The point array to convert</param>
	/// <returns>An array of Vector3 x,y,z points</returns>
	private Vector3[] componentsToPoints(float[] components)
	{
	  Vector3[] points = null;
	  
		if ( components != null && (components.Length % 3 == 0 ) )
		{
			points = new Vector3[ components.Length / 3 ];

			for ( int i = 0; i < components.Length; i += 3 )
			{
				points[ i / 3 ] = new Vector3(components[ i     ],
                                      components[ i + 1 ],
                                      components[ i + 2 ]);
			}
		}
		
		return points;
	}
}	
}
