/*
 * Abstract holder for the settings one cloud is built from: type code, puff size, dimensions,
 * origin, aging and horizon stretch. Every property is a public get and set over a protected
 * field, so subclasses fill the fields in their constructors and callers can still change them
 * later. Cloud copies Origin and PuffSize once at construction but reads the other values on every
 * update.
 */
using UnityEngine;

namespace BlueSkies
{
    /// <summary>
    /// ICloudDescriptor class. This class contains all information to create a basic type of cloud
    /// for the dotNET wrapper for SilverLining
    /// </summary>
    public abstract class ICloudDescriptor
    {
        // Define the attributes of the cloud
        protected uint _Type; // Cumulus, Nimbus, etc
        /// <summary>
        /// Whole-number size; Cloud copies it into a float as the starting puff size and shrinks
        /// that copy when aging.
        /// </summary>
        protected uint _PuffSize;
        /// <summary>
        /// y serves as the height above the position in the visibility and horizon tests; all three
        /// axes, each plus 500, become the shader's cloud bounds.
        /// </summary>
        protected Vector3 _Dimensions;

        // Keep track of the origin of a cloud if desired
        // for multiple cumulus fields
        protected Vector3 _Origin;

        // Don't dissipate or move
        // Begins decreasing in size and disappears after lifetime cycle
        protected bool _IsAging; 
        /// <summary>
        /// Measured in the sky seconds Cloud accumulates, deltaTime times the manager's rate; a
        /// cloud reaches puff size 0 once its age equals this.
        /// </summary>
        protected float _Lifetime; 
        protected bool _StretchToHorizon;

        /// <summary>
        /// Get or set the type of a CloudDescriptor
        /// </summary>
        public uint Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        /// <summary>
        /// Size of a puff in a CloudDescriptor
        /// </summary>
        public uint PuffSize
        {
            get { return _PuffSize; }
            set { _PuffSize = value; }
        }

        /// <summary>
        /// Dimensions of a CloudDescriptor
        /// </summary>
        public Vector3 Dimensions
        {
            get { return _Dimensions; }
            set { _Dimensions = value; }
        }

        /// <summary>
        /// Origin of a CloudDescriptor
        /// </summary>
        public Vector3 Origin
        {
            get { return _Origin; }
            set { _Origin = value; }
        }

        /// <summary>
        /// CloudDescriptor should disappear after Lifetime
        /// </summary>
        public bool IsAging
        {
            get { return _IsAging; }
            set { _IsAging = value; }
        }

        /// <summary>
        /// If a CloudDescriptor is Aging it does after being alive for lifetime
        /// </summary>
        public float Lifetime
        {
            get { return _Lifetime; }
            set { _Lifetime = value; }
        }

        /// <summary>
        /// If true, the altocumulus layer should correct to the curvature of the earth
        /// </summary>
        public bool StretchToHorizon
        {
            get { return _StretchToHorizon; }
            set { _StretchToHorizon = value; }
        }
    }
}
