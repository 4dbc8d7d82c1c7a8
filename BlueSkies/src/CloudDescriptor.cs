/*
 * Concrete descriptor whose constructors set every protected field of the base; aging is always
 * off with Lifetime 0 here, so an aging cloud needs IsAging and Lifetime set afterwards through
 * the properties.
 */
using UnityEngine;

namespace BlueSkies
{
    public class CloudDescriptor : ICloudDescriptor
    {
        public CloudDescriptor(uint type,uint puffSize, Vector3 dimensions, Vector3 origin, bool stretchToHorizon)
        {
            _Type = type;
            _PuffSize = puffSize;
            _Dimensions = dimensions;
            _Origin = origin;
            _IsAging = false;
            _Lifetime = 0.0f;
            _StretchToHorizon = stretchToHorizon;
        }

        /// <summary>
        /// The default constructor produces a cloud that cannot be generated.
        /// Basic types are initialized to SilverLining constants that are checked when a cloud is generated for validity
        /// </summary>
        public CloudDescriptor()
        {
            // Leaves type and puff size at 0 and all vectors at zero, with aging and horizon
            // stretch off.
            _Type = 0; 
            _PuffSize = 0;
            _Dimensions = new Vector3();

            // Keep track of the origin of a cloud if desired
            // for multiple cumulus fields

            _Origin = new Vector3();

            // Don't dissipate or move
            // Begins decreasing in size and disappears after lifetime cycle

            _IsAging = false;
            _Lifetime = 0.0f;
            _StretchToHorizon = false;
        }

    }
}
