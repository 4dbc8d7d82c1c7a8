/*
 * Wraps one native cloud layer, created through SilverLiningInt.dll, as a .NET object whose
 * properties and methods each forward to a matching P/Invoke function. The handle returned at
 * construction is stored in Layer and passed as the first argument of every native call. An
 * optional native lightning listener is created and attached in the constructor, polled by
 * CheckLightning, and deleted in the finalizer. The shadow map switch is the only setting cached
 * on the managed side; every other value is read from the native layer each time.
 */
using System;
using System.Runtime.InteropServices;

/*

CloudLayerCLR.cs

To set up:

1. Create the CloudLayerCLR object once you create your atmosphere
   (see AtmosphereCLR in SilverLiningCLR.cs)

CloudLayerCLR implements the .NET wrapper around the cloud layer C API (CloudLayer.h).
For most functions correlating methods and declarations are available in the C-layer.

*/

namespace SilverLiningCLR
{
    public class CloudLayerCLR
    {
        /// <summary>
        /// The explicit numbers are what CreateCloudLayer receives after the cast to int, so each
        /// value must keep the number the native side expects for that type.
        /// </summary>
        public enum CloudTypes
        {
            CIRROCUMULUS = 0,
            CIRRUS_FIBRATUS = 1,
            STRATUS = 2,
            CUMULUS_MEDIOCRIS = 3,
            CUMULUS_CONGESTUS = 4,
            CUMULUS_CONGESTUS_HI_RES = 5,
            CUMULONIMBUS_CAPPILATUS = 6,
            STRATOCUMULUS = 7,
            STRATOCUMULUS_PARTICLES = 8,
            TOWERING_CUMULUS = 9,
            SANDSTORM = 10,
            /// <summary>
            /// With no explicit value this becomes 11, one past SANDSTORM, so it counts the types
            /// listed above rather than naming one.
            /// </summary>
            NUM_CLOUD_TYPES
        };

        /// <summary>
        /// The values take the defaults 0 through 4 (NONE = 0, SLEET = 4), and SetPrecipitation
        /// passes them to the native call as those ints.
        /// </summary>
        public enum Precipitation
        {
            NONE,
            RAIN,
            WET_SNOW,
            DRY_SNOW,
            SLEET
        };

        //Create the cloud layer object
        public CloudLayerCLR(CloudTypes layerType, bool ListenForLightning, IntPtr atm)
        {
            // The atmosphere arrives here as a raw IntPtr, while SeedClouds takes the
            // AtmosphereCLR wrapper and passes its Atmosphere field instead.
            Layer = CreateCloudLayer((int)layerType, atm);
            // Without lightning, Listener stays IntPtr.Zero, which CheckLightning and the
            // finalizer treat as meaning that no listener exists.
            if (ListenForLightning)
            {
                Listener = CreateLightningListener();
                // The listener is attached to the layer right after it is created, so later polls
                // report strikes from this layer.
                AddLightningListener(Layer,Listener);
            }
            // The native shadow map state is not queried here, so the cached flag starts off until
            // the ShadowMaps setter is used.
            FShadowMaps = false;
        }

        /// <summary>
        /// Runs on the garbage collector's finalizer thread and frees only the listener, and only
        /// when the constructor created one.
        /// </summary>
        ~CloudLayerCLR() //dtor
        {
            if (Listener != IntPtr.Zero)
            {
                DeleteLightningListener(Listener);
            }
        }


        //Turn this on and off to show or hide the cloud layer in the scene
        public bool Enabled
        {
            get{return CloudLayerGetEnabled(Layer);}
            set{CloudLayerSetEnabled(Layer,value);}
        }

        public double BaseWidth
        {
            get{return CloudLayerGetBaseWidth(Layer);}
            set{CloudLayerSetBaseWidth(Layer,value);}
        }

        public double BaseLength
        {
            get{return CloudLayerGetBaseLength(Layer);}
            set{CloudLayerSetBaseLength(Layer,value);}
        }

        public double BaseAltitude
        {
            get{return CloudLayerGetBaseAltitude(Layer);}
            set{CloudLayerSetBaseAltitude(Layer,value);}
        }

        public double Thickness
        {
            get{return CloudLayerGetThickness(Layer);}
            set{CloudLayerSetThickness(Layer,value);}
        }

        public double Density
        {
            /*
                The coverage area of the cloud layer (0.0 to 1.0)
             */
            get{return CloudLayerGetDensity(Layer);}
            set{CloudLayerSetDensity(Layer,value);}
        }

        public unsafe double East
        {
            // The native call writes both coordinates through the pointers, and only the east one
            // is returned.
            get{double x,y; GetCloudLayerPosition(Layer,&x,&y); return x;}
            // Setting one coordinate reads the other back through the South getter, so the native
            // position is rewritten with the unchanged south value. For example, with the layer at
            // (100, 200), East = 50 sends (50, 200).
            set{SetCloudLayerPosition(Layer,value,South);}
        }

        public unsafe double South
        {
            get{double x,y; GetCloudLayerPosition(Layer,&x,&y); return y;}
            set{SetCloudLayerPosition(Layer,East,value);}
        }

        public bool Infinite
        {
            get{return CloudLayerGetIsInfinite(Layer);}
            set{CloudLayerSetIsInfinite(Layer,value);}
        }

        /// <summary>
        /// Uses the layer's current settings and the atmosphere's handle, so properties changed
        /// after this call may not be reflected in the clouds that were already seeded.
        /// </summary>
        public void SeedClouds(AtmosphereCLR atm)
        {
            SeedCloudLayer(Layer,atm.Atmosphere);
        }

        /*
            Returns true if there is lightning at this layer.
         */
        public unsafe bool CheckLightning(out double x, out double y, out double z) 
        {
            // The out parameters are zeroed first so they hold (0, 0, 0) on the early false return
            // as well.
            x = 0;
            y = 0;
            z = 0;
            if (Listener == IntPtr.Zero)
              return false;
            // Locals take the native results because an out parameter's address cannot be taken
            // without pinning, and the values are copied out afterwards.
            double px, py, pz;
            bool result = PollLightning(Listener,&px,&py,&pz);
            x = px;
            y = py;
            z = pz;
            return result;
        }

        public unsafe double WindEast
        {
            /*
                Get or set the current wind speed towards the east (m/s)
                This is used to animate the cloud base textures.
             */
            get{double x,y; GetCloudLayerWind(Layer,&x,&y); return x;}
            // Like East and South, changing one wind component reads the other from the native
            // layer and resends both. For example, with the wind at (3, -2), WindEast = 5 sends
            // (5, -2).
            set{SetCloudLayerWind(Layer,value,WindSouth);}
        }

        public unsafe double WindSouth
        {
            get{double x,y; GetCloudLayerWind(Layer,&x,&y); return y;}
            set{SetCloudLayerWind(Layer,WindEast,value);}
        }

        public bool Wrapping
        {
            get{return CloudLayerGetWrapping(Layer);}
            set{CloudLayerSetWrapping(Layer,value);}
        }

        public bool FadeToEdgges
        {
           get{return CloudLayerGetFadeToEdges(Layer);}
           set{CloudLayerSetFadeToEdges(Layer,value);}
        }

        public void SetPrecipitation(Precipitation type, double intensity, double nearClip, double farClip)
        {
            CloudLayerSetPrecipitation(Layer,(int)type,intensity,nearClip,farClip);
        }

        public bool HasPrecipitationAtPosition(double x, double y, double z)
        {
            return CloudLayerHasPrecipitation(Layer,x,y,z);
        }

        public bool IsInsideCloud(double x, double y, double z)
        {
            return IsInsideCloud(Layer,x,y,z);
        }

        public double Alpha
        {
            get{return CloudLayerGetAlpha(Layer);}
            set{CloudLayerSetAlpha(Layer,value);}
        }

        /// <summary>
        /// The getter returns the cached flag, not a native query, so the value reflects only what
        /// the setter last accepted.
        /// </summary>
        public bool ShadowMaps
        {
            get{return FShadowMaps;}

            set{
                // When shadow maps are supported, the native layer is told to generate them or
                // stop, and the cache follows the requested value.
                if(CloudLayerSupportsShadowMaps(Layer))
                {
                    CloudLayerGenerateShadowMaps(Layer,value);
                    FShadowMaps = value;
                }
                else
                {
                    // When shadow maps are not supported, the native layer is left alone and the
                    // flag is forced off, so setting true and then reading back gives false.
                    FShadowMaps = false;
                }
            }
        }

        

        /// <summary>
        /// Passes the matrix array to native code by address, and the result is whatever the native
        /// bind reports.
        /// </summary>
        public bool BindShadowMap(int textureStage, double[] mat)
        {
            unsafe
            {
                // The fixed statement pins the array so the garbage collector cannot move it
                // during the native call. The pointer is valid only inside this block, and a null
                // or empty array yields a null pointer.
                fixed(double *m=mat)
                {
                    return CloudLayerBindShadowMap(Layer,textureStage,m);
                }
            }
        }

        /// <summary>
        /// Returns the native result directly, with no check that a lightning listener exists.
        /// </summary>
        public bool ForceLightning()
        {
            return CloudLayerForceLightning(Layer);
        }

        

        //P/Invoke declarations
        [DllImport("SilverLiningInt.dll")]
        private static extern IntPtr CreateCloudLayer(
            int layerType,
            IntPtr atm
            );

        /// <summary>
        /// UnmanagedType.I1 marshals the bool as a single byte instead of the default four-byte
        /// Win32 BOOL, so it must match the native parameter size.
        /// </summary>
        [DllImport("SilverLiningInt.dll")]
        private static extern void CloudLayerSetEnabled(
            IntPtr lay, 
            [MarshalAs(UnmanagedType.I1)]bool enabled
            );

        /// <summary>
        /// The return value is also read as one byte, so only the low byte of the native result
        /// decides true or false.
        /// </summary>
        [DllImport("SilverLiningInt.dll")]
        [return:MarshalAs(UnmanagedType.I1)]
        private static extern bool CloudLayerGetEnabled(
            IntPtr lay
            );

        [DllImport("SilverLiningInt.dll")]
        private static extern void CloudLayerSetBaseWidth(
            IntPtr lay,
            double meters
            );

        [DllImport("SilverLiningInt.dll")]
        private static extern double CloudLayerGetBaseWidth(
            IntPtr lay
            );

        [DllImport("SilverLiningInt.dll")]
        private static extern void CloudLayerSetBaseLength(
            IntPtr lay,
            double meters
            );

        [DllImport("SilverLiningInt.dll")]
        private static extern double CloudLayerGetBaseLength(
            IntPtr lay
            );

        [DllImport("SilverLiningInt.dll")]
        private static extern void CloudLayerSetBaseAltitude(
            IntPtr lay,
            double meters
            );

        [DllImport("SilverLiningInt.dll")]
        private static extern double CloudLayerGetBaseAltitude(
            IntPtr lay
            );

        [DllImport("SilverLiningInt.dll")]
        private static extern void CloudLayerSetThickness(
            IntPtr lay,
            double meters
            );

        [DllImport("SilverLiningInt.dll")]
        private static extern double CloudLayerGetThickness(
            IntPtr lay
            );

        [DllImport("SilverLiningInt.dll")]
        private static extern void CloudLayerSetDensity(
            IntPtr lay,
            double coveragePercentage
            );

        [DllImport("SilverLiningInt.dll")]
        private static extern double CloudLayerGetDensity(
            IntPtr lay
            );

        [DllImport("SilverLiningInt.dll")]
        private static extern void SetCloudLayerPosition(
            IntPtr lay,
            double eastCoord,
            double southCoord
            );

        /// <summary>
        /// The native function writes through both pointers, so callers must supply writable
        /// storage for each one, as the East and South getters do with stack locals.
        /// </summary>
        [DllImport("SilverLiningInt.dll")]
        private static extern unsafe void GetCloudLayerPosition(
            IntPtr lay,
            double *eastCoord,
            double *southCoord	
            );

        [DllImport("SilverLiningInt.dll")]
        private static extern void CloudLayerSetIsInfinite(
            IntPtr lay,
            [MarshalAs(UnmanagedType.I1)]bool enabled
            );

        [DllImport("SilverLiningInt.dll")]
        [return:MarshalAs(UnmanagedType.I1)]
        private static extern bool CloudLayerGetIsInfinite(
            IntPtr lay
            );

        [DllImport("SilverLiningInt.dll")]
        private static extern void SeedCloudLayer(
            IntPtr lay, 
            IntPtr atm
            );

        [DllImport("SilverLiningInt.dll")]
        private static extern void SetCloudLayerWind(
            IntPtr lay,
            double eastCoord,
            double southCoord
            );

        [DllImport("SilverLiningInt.dll")]
        private static extern unsafe void GetCloudLayerWind(
            IntPtr lay,
            double *eastCoord,
            double *southCoord
            );

        [DllImport("SilverLiningInt.dll")]
        private static extern void CloudLayerSetWrapping(
            IntPtr lay, 
            [MarshalAs(UnmanagedType.I1)]bool enabled
            );

        [DllImport("SilverLiningInt.dll")]
        [return:MarshalAs(UnmanagedType.I1)]
        private static extern bool CloudLayerGetWrapping(
            IntPtr lay
            );

        [DllImport("SilverLiningInt.dll")]
        private static extern void CloudLayerSetFadeToEdges(
            IntPtr lay, 
            [MarshalAs(UnmanagedType.I1)]bool enabled
            );

        [DllImport("SilverLiningInt.dll")]
        [return:MarshalAs(UnmanagedType.I1)]
        private static extern bool CloudLayerGetFadeToEdges(
            IntPtr lay
            );

        [DllImport("SilverLiningInt.dll")]
        private static extern void CloudLayerSetPrecipitation(
            IntPtr lay,
            int type,
            double intensity,
            double nearClip,
            double farClip
            );

        [DllImport("SilverLiningInt.dll")]
        [return:MarshalAs(UnmanagedType.I1)]
        private static extern bool CloudLayerHasPrecipitation(
            IntPtr lay,
            double x,
            double y,
            double z
            );

        [DllImport("SilverLiningInt.dll")]
        [return:MarshalAs(UnmanagedType.I1)]
        private static extern bool IsInsideCloud(
            IntPtr lay,
            double x,
            double y,
            double z
            );

        [DllImport("SilverLiningInt.dll")]
        private static extern void CloudLayerSetAlpha(
            IntPtr lay,
            double alpha
            );

        [DllImport("SilverLiningInt.dll")]
        private static extern double CloudLayerGetAlpha(
            IntPtr lay
            );

        [DllImport("SilverLiningInt.dll")]
        [return:MarshalAs(UnmanagedType.I1)]
        private static extern bool CloudLayerSupportsShadowMaps(
            IntPtr lay
            );

        [DllImport("SilverLiningInt.dll")]
        private static extern void CloudLayerGenerateShadowMaps(
            IntPtr lay, 
            [MarshalAs(UnmanagedType.I1)]bool gen
            );

        /// <summary>
        /// The matrix pointer comes from the array pinned in BindShadowMap and is valid only for
        /// the duration of this call.
        /// </summary>
        [DllImport("SilverLiningInt.dll")]
        [return:MarshalAs(UnmanagedType.I1)]
        private static extern unsafe bool CloudLayerBindShadowMap(
            IntPtr lay,	
            int stage,	/* Texture stage to bind the map to */
            double *m	/* columns of the X, Y, and Z unit vectors of the world space coordinate system that can be
			mapped to texture space */
            );

        /// <summary>
        /// The listener is a separate native object from the layer and has its own create and
        /// delete calls.
        /// </summary>
        [DllImport("SilverLiningInt.dll")]
        private static extern IntPtr CreateLightningListener();

        [DllImport("SilverLiningInt.dll")]
        private static extern void DeleteLightningListener(IntPtr listener);

        /// <summary>
        /// The coordinates are written through the three pointers, and the result is returned as a
        /// one-byte bool.
        /// </summary>
        [DllImport("SilverLiningInt.dll")]
        [return:MarshalAs(UnmanagedType.I1)]
        private static extern unsafe bool PollLightning(IntPtr listener, double *x, double *y, double *z);

        /// <summary>
        /// Links a listener to a layer, which the constructor does once, immediately after creating
        /// the listener.
        /// </summary>
        [DllImport("SilverLiningInt.dll")]
        private static extern void AddLightningListener(IntPtr lay, IntPtr listener);

        [DllImport("SilverLiningInt.dll")]
        [return:MarshalAs(UnmanagedType.I1)]
        private static extern bool CloudLayerForceLightning(IntPtr lay);


        /// <summary>
        /// It is set once by the constructor and passed to every native call, so replacing it
        /// redirects all later property reads and writes.
        /// </summary>
        public IntPtr Layer = IntPtr.Zero; //The handle of the internal cloud layer object
        public int Handle;

        /// <summary>
        /// It holds the last value the ShadowMaps setter accepted, and it is set to false both at
        /// construction and whenever shadow maps are unsupported.
        /// </summary>
        private bool FShadowMaps;
        /// <summary>
        /// It stays IntPtr.Zero unless lightning listening was requested at construction.
        /// </summary>
        private IntPtr Listener = IntPtr.Zero;
    }
}
