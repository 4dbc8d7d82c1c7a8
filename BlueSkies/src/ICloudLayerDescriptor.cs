/*
 * Abstract base for cloud layer settings: the cloud type, puff size, coverage, wrap-around and
 * horizon-stretch flags, and the origin and size of the layer's box. The values sit in protected
 * fields that subclasses set directly, and read-write properties expose them to CloudLayer and
 * CloudManager.
 */
using System;
using UnityEngine;


namespace BlueSkies
{
public abstract class ICloudLayerDescriptor
{
  protected UInt32    _Type;
  protected UInt32    _PuffSize;
  protected float     _Coverage;
  protected Boolean   _WrapAround;
  protected Boolean   _StretchToHorizon;
	/// <summary>
	/// Full size of the layer box. CloudLayer uses it as both the GameObject scale and the Bounds
	/// size, centred on _Origin.
	/// </summary>
	protected Vector3   _Dimensions;
	protected Vector3   _Origin;

	public UInt32 Type      { get{return _Type;}      set{_Type      = value;} }
	public UInt32 PuffSize  { get{return _PuffSize;}  set{_PuffSize  = value;} }
	public float Coverage   { get{return _Coverage;}  set{_Coverage  = value;} }
	public Vector3 Dimensions { get{return _Dimensions;} set{_Dimensions = value;} }
	public Vector3 Origin   { get{return _Origin;}    set{_Origin    = value;} }
  public Boolean WrapAround{ get {return _WrapAround;} set {_WrapAround = value;} }
  public Boolean StretchToHorizon{get {return _StretchToHorizon;} set{_StretchToHorizon = value;} }
}
}
