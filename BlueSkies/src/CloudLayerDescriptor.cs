/*
 * Concrete layer descriptor that fills the protected fields of ICloudLayerDescriptor from
 * constructor arguments, or from zero values.
 */
using System;
using UnityEngine;

namespace BlueSkies
{
public class CloudLayerDescriptor : ICloudLayerDescriptor
{
  public CloudLayerDescriptor(UInt32 type, UInt32 puffSize, float coverage, Boolean WrapAround, Boolean stretchToHorizon, Vector3 dimensions, Vector3 origin )
  { 
    _Type             = type;
    _PuffSize         = puffSize;
    _Coverage         = coverage;
    _WrapAround       = WrapAround;
    _StretchToHorizon = stretchToHorizon;
    _Dimensions       = dimensions;
    _Origin           = origin;
  }

  /// <summary>
  /// PuffSize is not assigned here, so it stays at its field default of 0. The size vectors and
  /// origin are all zero.
  /// </summary>
  public CloudLayerDescriptor() 
  { 
    _Type             = 0;
    _Coverage         = 0.0f;
    _WrapAround       = false;
    _StretchToHorizon = false;
    _Dimensions       = new Vector3();
 	  _Origin           = new Vector3();
  }
}
}
