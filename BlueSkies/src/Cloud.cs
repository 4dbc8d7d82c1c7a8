/*
 * Represents one SilverLining cloud in the scene, tying its SilverLining id and descriptor to a
 * GameObject whose ParticleSystem draws it. After construction, initialize fetches the cloud's
 * points (skipped for types 5 and 7) so that update can later have a generator build the particle
 * system from them. Each update moves the cloud with the wind manager and optionally bends it down
 * toward the horizon, decides visibility, shrinks aging puffs and relights particles at the
 * manager's refresh interval. While the renderer is enabled it also copies lighting, fog and shape
 * values into the cloud material, sending each only when it differs from the last value sent. All
 * shared state comes through BlueSkiesManager.Instance().
 */
using UnityEngine;
using System;

namespace BlueSkies
{
    public class Cloud : ICloud
    {
        /// <summary>
        /// Key for getCloudPoints and getCloudVoxels; the parameterless constructor leaves it 0
        /// with no descriptor, so initialize, update and setParentage need the two-argument
        /// constructor.
        /// </summary>
        private readonly ulong _uid; // SilverLining generated uid for transport queries
        /// <summary>
        /// update does nothing until this holds a GameObject with a ParticleSystem; setParentage
        /// and the shader helpers expect it to be set.
        /// </summary>
        private GameObject _cloudObject; // The cloudObject created for rendering by the CloudManager
        private ICloudDescriptor _cloudDescriptor; // Type information about the cloud
        private ICloudLayer _parentCloudLayer; // These clouds will be attached to a cloud layer, but the layer itself will not
        private Vector3 _position = new Vector3(0, 0, 0);
        private Vector3 _windVelocity= new Vector3();
        private Color _startingColor = new Color(0, 0, 0, 255);// color assigned from the SilverLining dll.
        private float _extinction; // For language binding convinience
        private float _fade;
        private float _minPhase;
        private float _maxPhase;
        private Color _ambientColor = new Color(0, 0, 0, 0);
        private Color _lightColor = new Color(0, 0, 0, 0);
        private Vector3 _lightDirection = new Vector3();
        private Vector3 _cloudPosition = new Vector3();
        private Vector3 _cloudBounds = new Vector3();
        private Vector4 _fog = new Vector4();
        private bool _cloudGenerated = false; // assume cloud has not converted points to visible particle systems
        private int _textureAtlas; // _Texture Atlas column used to select the appropriate sprite to render
        /// <summary>
        /// Starts at 0 and holds the Time.time of the last relighting pass in updateVoxels.
        /// </summary>
        private float _lastLightUpdate; // Last time lighting was updated
        /// <summary>
        /// Accumulates deltaTime times the manager's _advanceTimeRate, so it counts sky seconds and
        /// is compared against the descriptor's Lifetime.
        /// </summary>
        private float _timeAlive = 0.0f; // Timer used to determine when aging clouds are completely dissipated
        private float _currentPuffSize = 0.0f; // Used temporarily in the event we age a cloud puff
        private bool _isPrecipitating = true;
        private float[] _points; // Cloud geometry description
        /// <summary>
        /// Set from Time.time when the object is constructed; updateVisibility keeps the cloud
        /// visible for its first half second after this.
        /// </summary>
        private float _birth = Time.time;
        /// <summary>
        /// Becomes true the first time updateVoxels sees two seconds since the last relight while
        /// it is still false.
        /// </summary>
        private bool _initialUpdate;
        /// <summary>
        /// Cleared after the ambient boost has been sent once.
        /// </summary>
        private bool _updateAmbient = true;
        private bool _isStatic; // If cloud is a tunable priority cloud, is there any reason to continue querying once no changes have occurred?
        private Vector3[] _voxelPoints;
        /// <summary>
        /// Allocated and filled from the particle system on the first relight, then edited in place
        /// and written back on each later pass.
        /// </summary>
        private ParticleSystem.Particle[] _particles;

        // Constructor
        public Cloud()
        {
        }

        public Cloud(ICloudDescriptor descriptor, ulong uid)
        {
            _uid = uid;
            _cloudDescriptor = descriptor;
            _position = descriptor.Origin;
            // Position starts at the descriptor origin and the puff size at its full PuffSize;
            // updateSize shrinks this copy, never the descriptor.
            _currentPuffSize = descriptor.PuffSize;
        }

        // Properties
        /// <summary>
        /// Where the cloud is in 3d space
        /// </summary>
        public Vector3 Position
        {
            get{ return _position; }
            
            // A new value reaches the transform on the next update; with StretchToHorizon its y is
            // recomputed there from the descriptor origin.
            set{_position = value;}
        }

        
        /// <summary>
        /// Which layer the cloud belongs to
        /// </summary>
        public ICloudLayer ParentCloudLayer
        {
            get { return _parentCloudLayer; }
            set { _parentCloudLayer = value; }
        }
        
        /// <summary>
        /// Geometry and appearance description of the cloud
        /// </summary>
        public ICloudDescriptor CloudDescriptor { get { return _cloudDescriptor; } }
        

        /// <summary>
        /// UID by which SilverLining can query points etc. Read-only
        /// </summary>
        public ulong UID { get {return _uid;}}

        /// <summary>
        /// Gameobject associated with this cloud. New particle systems of points are swapped in
        /// </summary>
        public GameObject GameObject {
            get { return _cloudObject;}
            // The generator may replace this object during update, since update passes the field
            // by ref.
            set { _cloudObject = value;}
        }

        /// <summary>
        /// Is cloud precipitating _Intensity?
        /// </summary>
        public bool IsPrecipitating
        {
            get { return _isPrecipitating; }
            set { _isPrecipitating = value; }
        }

        /// <summary>
        /// Static clouds are clouds tuned for high accuracy, and are not dynamically rendered
        /// </summary>
        public bool IsStatic
        {
            get { return _isStatic; }
            set { _isStatic = value; }
        }

        /// <summary>
        /// Points that describe the geometry of the cloud.
        /// </summary>
        public float[] Points
        {
            get { return _points; }
            set { _points = value; }
        }
        
        /// <summary>
        /// Points in float form that describe geometry of the cloud.
        /// </summary>
        public Vector3[] VoxelPoints
        {
            get {return _voxelPoints;}
            set {_voxelPoints = value;}
        }

        /// <summary>
        /// Current windvelocity this cloud has
        /// </summary>
        public Vector3 WindVelocity
        {
            get { return _windVelocity; }
            set { _windVelocity = value; }
        }
        
        /// <summary>
        /// When a particle system is generated, what texture from the 
        /// atlast did it pick
        /// </summary>
        public int TextureAtlas
        {
            get { return _textureAtlas; }
            set { _textureAtlas = value; }
        }

        /// <summary>
        /// The base color of the cloud
        /// </summary>
        public Color StartingColor
        {
            get { return _startingColor; }
            set { _startingColor = value; }
        }

        /// <summary>
        /// Get information from SilverLining about cloud points on generation
        /// </summary>
        public void initialize()
        {
            // Retrieve points from SilverLining
            if (_cloudDescriptor.Type != (uint)CloudType.CIRRUS && _cloudDescriptor.Type != (uint)CloudType.NO_CLOUD_TYPE)
            {
                // Fetched points leave _cloudGenerated false, so update has the generator build
                // the particles from them; without points there is nothing to build.
                _cloudGenerated = !BlueSkiesManager.Instance().SilverLining.getCloudPoints(_uid, _cloudDescriptor.Origin, out _points);
                // Turns the flat component array into Vector3 points for the particle generator;
                // these stay after _points is cleared.
                _voxelPoints = CloudParticleSystemGenerator.componentsToPoints(_points); // Convert the points to floats we can use to generate a particle system
            }

            else
            {
                // Types 5 and 7 are marked as generated, so update never builds a particle system
                // for them.
                _cloudGenerated = true;
            }
        }

        /// <summary>
        /// Update cloud position, aging and shader parameters
        /// </summary>
        public void update(ref ICloudParticleSystemGenerator generator)
        {
            // Verify the cloud was created out of Unity
            if (_cloudObject != null && _cloudObject.GetComponent<ParticleSystem>() != null)
            {
              // These four run on every update whether or not the cloud is rendered: position
              // first because visibility tests it, size before voxels so a relight uses the
              // current puff size.
              updatePosition();
              updateVisibility();
              updateSize();
              updateVoxels();
              
              // Update all shader properties of cloud material
              if (_cloudObject.GetComponent<Renderer>().enabled)
              {
                  // Material values and particle generation happen only while updateVisibility has
                  // left the renderer enabled.
                  updateAmbientBoost();
                  updateAmbientColor();
                  updateLightColor();
                  updateLightDirection();
                  updateExtinction();
                  updateFog();
                  updateFade();
                  updateCloudPosition();
                  updateMinPhase();
                  updateMaxPhase();
                  updateCloudBounds();

                  // Cirrus clouds are skipped. Otherwise build the particle system once the points are available
                  if (_cloudDescriptor.Type != (uint)CloudType.CIRRUS && !_cloudGenerated)
                  {
                      // SilverLining had all of the cloud points generated, clouds are being generated and getCloudVertices is working
                      // overlay a cloud particle system on top of the billboard cluser for visuals.
                      if (generator.populateCloudParticleSystem(ref _cloudObject, _voxelPoints, _cloudDescriptor.Type))
                      {
                          // _cloudObject goes in by ref, so a replacement GameObject from the
                          // generator is kept; a false result leaves the flag unset and the build
                          // is retried on the next visible update.
                          _cloudGenerated = true;
                          _points = null; // points no longer needed after they've been copied into the particle system
                      }
                  }
              }
            }
          }

        /// <summary>
        /// Destroy the game object of this cloud
        /// </summary>
        public void destroyCloud()
        {
            // Unity destroys the object after the current update loop; clearing the field makes
            // update skip this cloud from now on.
            UnityEngine.Object.Destroy(_cloudObject);
            _cloudObject = null;
        }

        public void setParentage()
        {
            // Type 5 goes under the cirrus parent, type 4 under the stratus parent and every other
            // type under the cumulus parent; the GameObject must already be set.
            if (_cloudDescriptor.Type == (uint)CloudType.CIRRUS)
            {
                _cloudObject.transform.parent = BlueSkiesManager.Instance().CloudManager.getCirrusParent().transform;
            }
            else if (_cloudDescriptor.Type == (uint)CloudType.STRATUS)
            {
                _cloudObject.transform.parent = BlueSkiesManager.Instance().CloudManager.getStratusParent().transform;
            }  
            else
            {
                _cloudObject.transform.parent = BlueSkiesManager.Instance().CloudManager.getCumulusParent().transform;
            }
        }

        /// <summary>
        /// Please define in child class. For now just put the cloud a 100 meters in front of the camera.
        /// </summary>
        protected virtual void placeInfrontOfCamera()
        {
            // Camera forward is a unit vector, so the cloud lands exactly this many meters from
            // the camera along its view direction.
            float distance = 100.0F;
            // place a 100 meters in front of camera
            Vector3 updatedPosition = Camera.main.transform.forward * distance;

            _cloudObject.GetComponent<ParticleSystem>().transform.position = Camera.main.transform.position + updatedPosition;
           
        }
       
       /// <summary>
       /// Shrink puff size over time if aging is selected
       /// </summary>
        private void updateSize()
        {
            // Only aging clouds shrink, and only while the manager advances time; at rate 0 the
            // age stays put.
            if (_cloudDescriptor.IsAging && BlueSkiesManager.Instance()._advanceTime)
            {
                _timeAlive += Time.deltaTime * BlueSkiesManager.Instance()._advanceTimeRate;
                // Example: PuffSize 100, Lifetime 600 and rate 300 give 300 sky seconds per real
                // second, so size 50 after one second and 0 after two; Lerp clamps, so it then
                // stays 0. Lifetime must be positive for the ratio to mean anything.
                _currentPuffSize = Mathf.Lerp(_cloudDescriptor.PuffSize, 0, _timeAlive / _cloudDescriptor.Lifetime);
            }
        }

        /// <summary>
        /// Update the world position of a cloud
        /// </summary>
        private void updatePosition()
        {
            // The wind manager gets this cloud before the horizon correction and the transform
            // copy below, so any drift it applies is included in both.
            IWindManager manager = BlueSkiesManager.Instance().WindManager;
            if (manager != null)
            {
                manager.moveCloud(this);
            }
            
            // If the cirrus cloud layer has expanded to the point that it is no longer then a theoretical plane
            // start calculating where the over curvature of the earth would place the corners of the cloud better 
            // model the spherical paraboloid.
            if (_cloudDescriptor.StretchToHorizon)
            {
                // How far away from the cameras y elevation does the cloud lie
                Vector3 cloudOrigin = _position;
                Vector3 cameraOrigin = Camera.main.transform.position;
                
                // earth radius
                float r = 6.378137e+6f; // meters

                // y value of camera
                float cameraMSL = cameraOrigin.y;

                // Heights under 50 m are raised to 50 m, so the horizon distance never drops below
                // roughly 25 km.
                if(cameraMSL < 50)
                {
                    cameraMSL = 50;
                }

                //camera distance from the earth's center calculated from cameraHeight
                float cameraDistanceFromEarthCenter = r + cameraMSL;
                // Distance to the horizon from height h is sqrt((r + h)^2 - r^2); at the 50 m
                // floor that is roughly 25 km, making deltaD roughly 50 km.
                float horizonDistance = Mathf.Sqrt((cameraDistanceFromEarthCenter * cameraDistanceFromEarthCenter) - (r * r));
                // get Delta D by multiplying total distance by 2
                float deltaD = horizonDistance * 2;

                // calculate how far away corners of cloud are from camera on xz axis.
                float distance = Mathf.Sqrt(Mathf.Pow((cloudOrigin.x - cameraOrigin.x), 2) + Mathf.Pow((cloudOrigin.z - cameraOrigin.z), 2));

                // lerp the y value from the cloud origin down below the horizon, using deltaD as the range
                float start = _cloudDescriptor.Origin.y;
                float end = -(_cloudDescriptor.Origin.y + _cloudDescriptor.Dimensions.y);

                // Interpolates from the descriptor origin height, not the current y, by horizontal
                // distance over deltaD. Example: Origin.y 8000 and Dimensions.y 200 give a range
                // of 8000 to -8200; at half of deltaD the cloud sits at -100, and from deltaD
                // outward Lerp clamps it to -8200, where updateVisibility hides it.
                _position.y = Mathf.Lerp(start,end, distance / deltaD);
            }
            // Written on every update, so Position changes and the horizon drop reach the
            // GameObject here.
            _cloudObject.transform.position = _position;
        }

        /// <summary>
        /// Clouds that are behind the camera are classified as invisible, which the culling mask
        /// in the CloudManager deals with.
        /// Clouds that are existing below the zero meter MSL mark in the Unity World are not rendered
        /// as we cannot see rain cast up, nor will the atmosphere show color directly above camera.
        /// </summary>
        private void updateVisibility()
        {
            bool visible = true; // Visible is the default, unless explicit cases of invisibility apply

            // When the cloud is created it is up and away, but not visible to the camera even though
            // it should be visible. Give it some extra time before testing visibility

            if (Time.time - _birth > .5F)
            {
                // If we are below ground, it is not visible
                if (_position.y + _cloudDescriptor.Dimensions.y < 0)
                {
                    // Uses the cloud's top edge: at y -300 with height 200 the top is -100, so the
                    // cloud is hidden.
                    visible = false;
                }

                // If the cloud is not within the far clip diameter it's not visible either
                else if (Vector3.Distance(Camera.main.transform.position, _position) > Camera.main.farClipPlane)
                {
                    visible = false;
                }
            }

            // Every later step in update that touches the material is skipped while this is false.
            _cloudObject.GetComponent<Renderer>().enabled = visible;
        }

        /// <summary>
        /// Controls the toggling of positon and color of visible particles in a particle system mapping the 
        /// density of the Atlas billboard sprites used for large, meso and cirrus category clouds.
        /// </summary>
        private void updateVoxels()
        {
            float currentTime = Time.time;
            float maxUpdateTime = 2;

            // Initially update lighting every two seconds until a consensus is reached on the
            // true interval between lighting updates retrieved from the SilverLining library
            if (_initialUpdate == false && ((currentTime - _lastLightUpdate) >= maxUpdateTime))
            {
                // Trace: with _lastLightUpdate 0 and a first call at Time.time 5, this branch
                // runs, keeps the 2 s limit and relights at once; on later calls this condition is
                // false, so the else branch uses _lightingRefreshRate, e.g. 0.1 s. A first call
                // before 2 s also takes the else branch.
                _initialUpdate = true;
            }
            // Lighting changes over time, so don't update so often that you catch SilverLining refreshing cached settings.
            else
            {
                maxUpdateTime = BlueSkiesManager.Instance()._lightingRefreshRate;
            }
            
            // When _LightingRefreshRate seconds have elapsed, update lighting for the current
            // Voxel's within each cloud
            if ((currentTime - _lastLightUpdate) >= maxUpdateTime)
            {
                ParticleSystem particleSystem = _cloudObject.GetComponent<ParticleSystem>();

                if (particleSystem != null)
                {
                    bool firstTime = _particles == null;
                    if (_particles == null)
                    {
                        // Sized to maxParticles and filled once from GetParticles; firstTime tells
                        // the static branch to set up particles only on this pass.
                        _particles = new ParticleSystem.Particle[particleSystem.main.maxParticles];
                        particleSystem.GetParticles(_particles);
                    }

                    // For Cumulus, mCongestus, and Cumulonimbus (the largest category of clouds)  we will apply the results of
                    // voxel sampling on a three dimensional grid.
                    // For very thin clouds, this method looks okay, but as greater sizes and decreased dithering occur artifacts
                    // are noticeable everywhere.
                    if (_cloudDescriptor.Type == (uint)CloudType.CUMULUS_CONGESTUS ||
                        _cloudDescriptor.Type == (uint)CloudType.CUMULUS_MEDIOCRIS ||
                        _cloudDescriptor.Type == (uint)CloudType.CUMULONIMBUS)
                    {
                        // Static clouds: Circumvent unproductive calls to SilverLining, and use sprite depths
                        // from the atlas for more accurate shading. 
                        if (_isStatic)
                        {
                            // Only create these points the first time
                            if (firstTime)
                            {
                                float randomSizeOffset = ((UnityEngine.Random.value - 0.5f) * (_currentPuffSize * 0.2f));
                                // One size for all particles: a puff size of 100 gives an offset
                                // between -10 and 10 and a size between about 254 and 311, or
                                // 282.8 with no offset.
                                float size = (_currentPuffSize + randomSizeOffset) * 1.414f * 2;

                                // Billboard point starting color and rotation.
                                for (int i = 0; i < _particles.Length; i++)
                                {
                                    _particles[i].rotation = UnityEngine.Random.value * 360f;
                                    // Set position to 0, let the game object handle it.

                                    _particles[i].startColor = _startingColor;
                                    // An infinite remaining lifetime keeps the particle system
                                    // from expiring these particles.
                                    _particles[i].remainingLifetime = float.PositiveInfinity;
                                    _particles[i].position = Vector3.zero;
                                    _particles[i].startSize = size;
                                }
                            }
                        }
                        // Map voxels to sprite puffs in the atlas.
                        else
                        {
                            Voxel[] voxels = null;

                            // Called on every relight at the same interval; a null result leaves
                            // the particles as they were, but they are still written back below.
                            BlueSkiesManager.Instance().SilverLining.getCloudVoxels(_uid, _cloudDescriptor.Origin, out voxels);

                            // If SilverLining knew what to do, update voxel lighting.
                            if (voxels != null)
                            {
                                // voxels must hold at least as many entries as the particle
                                // buffer, or the index throws IndexOutOfRangeException. Each pass
                                // here also applies the aged _currentPuffSize.
                                for (int i = 0; i < _particles.Length; i++)
                                {
                                    _particles[i].startColor = voxels[i].color;
                                    _particles[i].remainingLifetime = float.PositiveInfinity;
                                    _particles[i].startSize = _currentPuffSize;
                                    _particles[i].position = voxels[i].position;
                                }
                            }
                        }
                    }
                    // For all other cloud types mapping each particle 1:1 to the atlast covers all other use cases.
                    else
                    {
                        // Only the lifetime is refreshed; colors, sizes and positions keep what
                        // the particle system had when the buffer was filled.
                        for (int i = 0; i < _particles.Length; i++)
                        {
                            _particles[i].remainingLifetime = float.PositiveInfinity;
                        }
                    }

                    // Writes the buffer back on every pass for every type, then points the texture
                    // sheet at the atlas row in _textureAtlas.
                    particleSystem.SetParticles(_particles, particleSystem.main.maxParticles);
                    ParticleSystem.TextureSheetAnimationModule sa = particleSystem.textureSheetAnimation;
                    sa.rowIndex = _textureAtlas;
                }

                // Updated only after a relight, so the interval counts from the last pass.
                _lastLightUpdate = currentTime;
            }
        }

        // Shader Properties
        private void updateAmbientBoost()
        {
            if (_updateAmbient)
            {
                // Sent once per cloud. Renderer.material gives this renderer its own material
                // instance, so values set by these helpers affect only this cloud.
                float ambientBoost = 0.7f;
                _cloudObject.GetComponent<ParticleSystem>().GetComponent<Renderer>().material.SetFloat("ambientBoost", ambientBoost);
                _updateAmbient = false;
            }
        }

        /// <summary>
        /// Pass the ambient color of the atmosphere to the cloud material when it changes.
        /// </summary>
        private void updateAmbientColor()
        {
            Color updatedAmbientColor = BlueSkiesManager.Instance().Atmosphere.AmbientColor;
            // Each helper keeps the last value sent and calls the material only on a change; the
            // caches start at zero, so a first value of zero is not sent.
            if (_ambientColor != updatedAmbientColor)
            {
                // Alpha is dropped; SetVector widens the Vector3 to a Vector4 with w 0.
                Vector3 unityVec = new Vector3(updatedAmbientColor.r, updatedAmbientColor.g, updatedAmbientColor.b);
                _cloudObject.GetComponent<ParticleSystem>().GetComponent<Renderer>().material.SetVector("ambient", unityVec);
                _ambientColor = updatedAmbientColor;
            }
        }

        private void updateLightColor()
        {
            Color updatedColor;
            // Above the horizon the sun lights the cloud, otherwise the moon; updateLightDirection
            // makes the same choice, so color and direction match.
            if(!BlueSkiesManager.Instance().Atmosphere.isSunBelowHorizon())
            {
                updatedColor = BlueSkiesManager.Instance().Atmosphere.SunColor;
            }
            else
            {
                updatedColor = BlueSkiesManager.Instance().Atmosphere.MoonColor;
            }

            if (_lightColor != updatedColor)
            {
                Vector3 unityVec = new Vector3(updatedColor.r, updatedColor.g, updatedColor.b);
                _cloudObject.GetComponent<ParticleSystem>().GetComponent<Renderer>().material.SetVector("lightColor", unityVec);
                _lightColor = updatedColor;
            }
        }

        private void updateLightDirection()
        {
            Vector3 updatedVec;

            if (!BlueSkiesManager.Instance().Atmosphere.isSunBelowHorizon())
            {
                updatedVec = BlueSkiesManager.Instance().SilverLining.getSunDirection();
            }
            else
            {
                updatedVec = BlueSkiesManager.Instance().SilverLining.getMoonDirection();
            }

            if (_lightDirection != updatedVec)
            {
                _cloudObject.GetComponent<ParticleSystem>().GetComponent<Renderer>().material.SetVector("lightDir", updatedVec);
                _lightDirection = updatedVec;
            }
        }

        /// <summary>
        /// Rarely will a user change this value, so just *shortcut* setting the value if it is the same as what has been
        /// previously used.
        /// </summary>
        private void updateExtinction()
        {
            // The manager's default of 1.0 differs from the cache's starting 0, so it is sent on
            // the first visible update.
            float updatedExtinction = BlueSkiesManager.Instance()._extinction;
            if (_extinction != updatedExtinction)
            {
                _cloudObject.GetComponent<ParticleSystem>().GetComponent<Renderer>().material.SetFloat("extinction", updatedExtinction);
                _extinction = updatedExtinction;
            }
        }

        private void updateFog()
        {
            Vector4 updatedFog = new Vector4();
            // The fog uniform is read from SilverLining on every visible update and sent as a
            // Color.
            BlueSkiesManager.Instance().SilverLining.getUniformVector4("fog",out updatedFog);

            if (_fog != updatedFog)
            {
                _cloudObject.GetComponent<ParticleSystem>().GetComponent<Renderer>().material.SetColor("fog", updatedFog);
                _fog = updatedFog;
            }
        }

        private void updateFade()
        {
            // Provided by Skylight guide
            // AirVisibility case
            
            // Measured at 18k into the atmosphere
            float newFade = 0.2414867f;

            // The value is fixed, so it is sent on the first visible update only.
            if (_fade != newFade)
            {
                _cloudObject.GetComponent<ParticleSystem>().GetComponent<Renderer>().material.SetFloat("fade", newFade);
                _fade = newFade;
            }
        }

        private void updateCloudPosition()
        {
            // updatePosition has already set this transform during this update, so the value
            // matches _position.
            Vector3 updatedPosition = _cloudObject.GetComponent<ParticleSystem>().transform.position;
            if (_cloudPosition != updatedPosition)
            {
                _cloudObject.GetComponent<ParticleSystem>().GetComponent<Renderer>().material.SetVector("cloudPos", updatedPosition);
                _cloudPosition = updatedPosition;
            }
            
        }

        private void updateMinPhase()
        {
            float updatedPhase = BlueSkiesManager.Instance()._minPhase;

            if (_minPhase != updatedPhase)
            {
                _cloudObject.GetComponent<ParticleSystem>().GetComponent<Renderer>().material.SetFloat("minPhase", updatedPhase);
                _minPhase = updatedPhase;
            }
        }

        private void updateMaxPhase()
        {
            float updatedPhase = BlueSkiesManager.Instance()._maxPhase;
            if (_maxPhase != updatedPhase)
            {
                _cloudObject.GetComponent<ParticleSystem>().GetComponent<Renderer>().material.SetFloat("maxPhase", updatedPhase);
                _maxPhase = updatedPhase;
            }
        }

        /// <summary>
        /// Used in the shader to determine cloud depth information when the
        /// particle system is having color depicted.
        /// </summary>
        private void updateCloudBounds()
        {
            Vector3 cloudBounds = _cloudDescriptor.Dimensions;

            // Measured by hand with shaderTutorial1 shader.
            // 500 meters is the maximum distance from center of cloud that particles can be without obscuring their position.
            cloudBounds.x += 500;
            // Example: dimensions 3000, 1000, 3000 are sent as 3500, 1500, 3500.
            cloudBounds.y += 500;
            cloudBounds.z += 500;

            if (_cloudBounds != cloudBounds)
            {
                _cloudObject.GetComponent<ParticleSystem>().GetComponent<Renderer>().material.SetVector("cloudBounds", cloudBounds);
                _cloudBounds = cloudBounds;
            }
        }
    }

}
