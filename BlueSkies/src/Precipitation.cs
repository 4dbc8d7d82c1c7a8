using UnityEngine;

namespace BlueSkies
{
    /// <summary>
    /// Implementation of the IPrecipitation Interface common to all Precipitation Types.
    /// </summary>
    public abstract class Precipitation : IPrecipitation
    {
        //General purpose constants to calibrate the system
        private const float _CLOUD_LAYER_SHAPE_OFFSET = 0.14286f;
        private const float _PARTICLE_BOX_SHAPE_OFFSET = 0.02875f;

        // Instance variables
        protected float _visibility;
        protected float _fogDensity;
        protected float _intensity;
        protected float _nearClip;
        protected float _farClip;
        protected bool _useDepthBuffer;
        protected GameObject _particleSystemPrefab;
        protected ParticleSystem _particleSystem;
        protected float _lowParticleSize;
        protected float _highParticleSize;
        protected float _lowStartSpeed;
        protected float _highStartSpeed;
        protected float _lowEmissionRate;
        protected float _highEmissionRate;

        public float Intensity
        {
            get { return _intensity; }
            set { }
        }

        public float FogDensity
        {
            get { return _fogDensity; }
            set { }
        }

        public float Visibility
        {
            get { return _visibility; }
            set { }
        }

        public Vector3 Position
        {
            get
            {
                Vector3 pos = new Vector3();

                if(_particleSystemPrefab != null)
                {
                    pos = _particleSystemPrefab.transform.position;
                }

                return pos;
            }
            set
            {
                if(_particleSystemPrefab != null)
                {
                    _particleSystemPrefab.transform.position = value;
                }
            }
        }

        public Vector3 Shape
        {
            get
            {
                Vector3 box = new Vector3();

                if (_particleSystem != null)
                {
                    box = _particleSystem.shape.box;
                }

                return box;
            }
            set
            {
                if (_particleSystem != null)
                {
                    Vector3 shape = new Vector3();
                    shape.x = value.x * _PARTICLE_BOX_SHAPE_OFFSET;
                    shape.y = value.z;
                    shape.z = _particleSystem.shape.box.z;

                    ParticleSystem.ShapeModule sm = _particleSystem.shape;
                    sm.box = shape;
                }
            }
        }

        private int maxNumParticles;

        //Constructor
        public Precipitation (string prefab) 
        {
            _visibility = 0f;
            _fogDensity = 0f;
            _intensity = 0f;
            _nearClip = 0.5f;
            _farClip = 8f;
            _useDepthBuffer = false;
            
            //Initialize our GameObject
            _particleSystemPrefab = UnityEngine.Object.Instantiate(Resources.Load(prefab)) as GameObject;

            if (_particleSystemPrefab != null)
            {
                _particleSystem = _particleSystemPrefab.GetComponent<ParticleSystem>();
                var em = _particleSystem.emission;
                em.enabled = false;
            }
        }
		
        /// <summary>
        /// Updates the position and shape of the precipitation
        /// </summary>
        /// <param name="_currentCloud">
        /// The cloud that the precipitation is coming out of
        /// </param>
		public void update (ICloud _currentCloud)
        {
            if (_currentCloud != null)
            {
                if (_currentCloud.ParentCloudLayer == null)
                {
                    Position = _currentCloud.Position;
                    Shape = _currentCloud.CloudDescriptor.Dimensions;
                }
                else
                {
                   Position = _currentCloud.ParentCloudLayer.getLayerPosition();
                   ICloudLayerDescriptor layerDescriptor = _currentCloud.ParentCloudLayer.getLayerDescriptor();
                   Shape = layerDescriptor.Dimensions * _CLOUD_LAYER_SHAPE_OFFSET;
                }
            }
        }

        /// <summary>
        /// Set actual Precipitation intensity
        /// </summary>
        /// <param name="intensity">
        /// A <see cref="System.Single"/>
        /// </param>
		public void setIntensity(float intensity)
		{
            if (_particleSystem != null)
            {
                var em = _particleSystem.emission;

                if (em.enabled == true)
                {
                    float interpolator = intensity / 30f;
                    _particleSystem.startSize = Mathf.Lerp(_lowParticleSize, _highParticleSize, interpolator);
                    _particleSystem.startSpeed = Mathf.Lerp(_lowStartSpeed, _highStartSpeed, interpolator);
                    _particleSystem.startLifetime = Mathf.Abs(_particleSystemPrefab.transform.position.y / _particleSystem.startSpeed);
                    ParticleSystem.MinMaxCurve emissionRate = new ParticleSystem.MinMaxCurve();
                    
                    if(intensity == 0f)
                    {
                        emissionRate.constantMax = 0f;
                    }
                    else
                    {
                        emissionRate.constantMax = Mathf.Lerp(_lowEmissionRate, _highEmissionRate, interpolator);
                    }
                    em.rate = emissionRate;
                    
                    if(_particleSystem.particleCount > maxNumParticles)
                    {
                        maxNumParticles = _particleSystem.particleCount;
                    }
                }
            }            
        }
        
        /// <summary>
        /// Updates the particle simulation by "delta". The particle system is
        /// simulated by the engine, so nothing is done here.
        /// </summary>
        /// <param name="delta">
        /// A <see cref="System.Single"/>
        /// </param>
		public void render (float delta)
        {				
				
        }

        /// <summary>
        /// Sets the depth range and properties of the precipitation effect.
        /// </summary>
        /// <param name="near">
        /// A <see cref="System.Single"/>
        /// </param>
        /// <param name="far">
        /// A <see cref="System.Single"/>
        /// </param>
        /// <param name="useDepth">
        /// A <see cref="System.Boolean"/>
        /// </param>
		public void setEffectRange (float near, float far, bool useDepth)
        {
            _nearClip = near;
            _farClip = far;
            _useDepthBuffer = useDepth;   				
        }

        /// <summary>
        /// Retrieves the depth range and properties of the precipitation effect.
        /// </summary>
        /// <param name="near">
        /// A <see cref="System.Single"/>
        /// </param>
        /// <param name="far">
        /// A <see cref="System.Single"/>
        /// </param>
        /// <param name="useDepth">
        /// A <see cref="System.Boolean"/>
        /// </param>
		public void getEffectRange (out float near, out float far, out bool useDepth)
        {
            near = _nearClip;
            far = _farClip;
            useDepth = _useDepthBuffer;          
        }

		public void setEnabled (bool enabled)
        {
            if (_particleSystem != null)
            {
                var em = _particleSystem.emission;
                em.enabled = enabled;
            }                   
        }       
    }
}
