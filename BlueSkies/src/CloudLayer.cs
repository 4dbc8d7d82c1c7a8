/*
 * Tracks the clouds grouped under one cloud layer and owns a scene GameObject that is placed and
 * scaled from the layer descriptor. Clouds join through addCloud, which also sets each cloud's
 * back-reference to the layer, and leave through destroyCloud or destroyLayer. Both of those call
 * each cloud's own destroyCloud before it is released. update reads the descriptor on every call,
 * so it needs a layer built with the descriptor constructor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BlueSkies
{
public class CloudLayer : ICloudLayer 
{
  private GameObject                _layerObject;
	private ICloudLayerDescriptor	    _layerDescriptor;
	private Vector3			              _position;
	private UInt64			              _uid;
	private List<ICloud>              _clouds;
	private bool                      _windmoving;
	
  public   bool IsWindMoving        {get{return _windmoving;}   set{_windmoving = value;}}	
  
	/// <summary>
	/// Leaves the descriptor null and creates no GameObject, so a layer built this way must not be
	/// passed to update.
	/// </summary>
	public CloudLayer() 
	{
		_layerDescriptor	= null;
		_position			    = Vector3.zero;
		_uid				      = 0;
    _layerObject      = null;
    _clouds           = new List<ICloud>();
	}

	public CloudLayer(ICloudLayerDescriptor descriptor, UInt64 uid)
	{
	  // The object name is the CloudType member name plus " Layer", for example "CIRRUS Layer". If
	  // Type matches no CloudType member, Enum.GetName gives null and the name is just " Layer".
	  _layerObject        = new GameObject( Enum.GetName(typeof(CloudType), descriptor.Type) + " Layer" );
    _layerObject.transform.position = descriptor.Origin;
    // The layer object's scale is the layer's size, so children placed under it inherit that
    // scale.
    _layerObject.transform.localScale = descriptor.Dimensions;
    _layerDescriptor    = descriptor;
	  _position			      = descriptor.Origin;
	  _uid				        = uid;
    _clouds             = new List<ICloud>();
	}

	public GameObject getLayerObject()
	{
	  return _layerObject;
	}
	
	public ICloudLayerDescriptor getLayerDescriptor()
	{
		return _layerDescriptor;
	}
	
	public Vector3 getLayerPosition()
	{
		return _position;
	}
	
	public UInt64 getUID()
	{
		return _uid;
	}
	
	public List<ICloud> getCloudsInLayer()
	{
	  return _clouds;
	}
	
  /// <summary>
  /// Only layers with WrapAround set do any work. The Bounds is centred on Origin with Dimensions
  /// as its full size: an Origin of (0,100,0) and Dimensions of (1000,50,1000) cover x and z from
  /// -500 to 500 and y from 75 to 125.
  /// </summary>
  public void update() 
  {
    // read the descriptor to determine how the cloud layer is to behave
    if ( _layerDescriptor.WrapAround == true )
    {
      Bounds layerBounds = new Bounds( _layerDescriptor.Origin, _layerDescriptor.Dimensions );
      
      foreach ( ICloud cloud in _clouds )
      {
        Vector3 cloudPosition   = cloud.Position;
        Vector3 cloudOrigin     = cloud.CloudDescriptor.Origin;
        
        if ( layerBounds.Contains( cloudPosition ) == false)
        {
          // Unit direction from the cloud's descriptor origin to its current position, flipped so
          // it points back toward the origin.
          Vector3 repositionVector  = ( cloudPosition - cloudOrigin ).normalized;
          
          repositionVector         *= -1.0f;
        }
      }
    }
  }

	/// <summary>
	/// The clouds are destroyed one by one, but the list itself is kept. The layer object is
	/// destroyed and its reference cleared, so getLayerObject returns null afterwards.
	/// </summary>
	public void destroyLayer()
	{
	  foreach ( Cloud cloud in _clouds )
	  {
	    cloud.destroyCloud();
	  }
	  
	  UnityEngine.Object.Destroy( _layerObject );
	  _layerObject = null;
	}

	public void addCloud(ICloud cloud)
	{
	  // Null and already-present clouds are ignored, which keeps each cloud at most once in the
	  // layer.
	  if ( (cloud != null) && ( _clouds.Contains( cloud ) == false) ) 
	  {
	    cloud.ParentCloudLayer = this;
	    _clouds.Add(cloud);
	  }
	}

	/// <summary>
	/// Matches by uid, and only the first match is destroyed and removed.
	/// </summary>
	public void destroyCloud(UInt64 uid)
	{
	  foreach ( Cloud cloud in _clouds )
	  {
	    if ( uid == cloud.UID )
	    {
	      cloud.destroyCloud();
	      _clouds.Remove( cloud );
	      // Leaving right after Remove stops the foreach from advancing over a list it has just
	      // changed, which would throw.
	      break;
	    }
	  }
	}
}
}
