/*
 * Scene component that owns the sky subsystems and steps them every frame from its inspector
 * fields. Awake builds the SilverLining wrapper and the cloud, atmosphere, precipitation, wind and
 * time objects, attaches sun shafts to the main camera, reads the license file and then
 * initializes the wrapper, clouds and atmosphere. Update pushes precipitation settings, advances
 * the clock and hands time and observer position to SilverLining. LateUpdate then refreshes
 * clouds, atmosphere and sun shafts. Other classes reach the subsystems and the shared tuning
 * fields through the static Instance() lookup.
 */
using UnityEngine;
using System.IO;

namespace BlueSkies
{
    public class BlueSkiesManager : MonoBehaviour, IWeatherManager
    {
        private const float _MOON_ILLUSION_MULTIPLIER = 3f;

        // Public Properties
        public bool _setRandomSeed = false;
        public int _randomSeed = 0; //Seed for the random wind orientation

        [Header("Time")]
        // Wind
        public float _windBearing = 0.0f;		// horizontal wind bearing in degrees from North, clockwise: east 90 etc.
        public int _hour = 0;				// number of the hour in 24-hour style
        public int _minute = 0;				// number of the minute
        public double _seconds = 0.0;			// number of the second, including fractions of second as needed
        /// <summary>
        /// Besides the sky clock, this flag and _advanceTimeRate drive cloud aging:
        /// Cloud.updateSize adds deltaTime multiplied by the rate to each aging cloud's age, so a
        /// rate of 0 also freezes aging.
        /// </summary>
        public bool _advanceTime;	// whether time should be automatically advanced over time to create day/night cycle
        public float _advanceTimeRate = 0.0f; // if advanceTime, then increment the time during each update by the elapsed update time multiplied by this rate. 1.0 is normal speed, 300 2 seconds real time is 10 minutes cloudLayer time

        // Observer position passed to SilverLining on every update
        public double _latitude;
        /// <summary>
        /// updateTime narrows these to float and packs them as x = latitude, y = longitude, z =
        /// altitude for SilverLining.update.
        /// </summary>
        public double _longitude;
        public double _altitude;

        // Moon
        public bool _moonIllusion; // setting this to true will have the moon boost slightly in size at moon rise. Setting it back to false will have it fall back to normal size at moon fall.
        
        // Interaction
        public float _lightingRefreshRate = 0.1f; // Set to 10hz to avoid any unnecessary drawing when lighting can be cached.
        public float _atmosphereRefreshRate = 0.1f; // Set to 10hz to avoid any unnecessary drawing when atmosphere does not need to be redrawn
        
        // Precipitation
        public bool _hasPrecipitation = false;
        /// <summary>
        /// updatePrecipitation pushes this field and the next three to the precipitation manager
        /// every frame, so inspector edits apply on the following Update.
        /// </summary>
        public PRECIPITATION_TYPE _precipitationType;
        public float _intensity; // _intensity of the precipitation, higher numbers are more intense

        public bool _allowPrecipitationFog;
        
        /// <summary>
        /// Read only in Awake, where it is handed to SilverLining.initialize; later changes are not
        /// passed on by this class.
        /// </summary>
        public bool _rightHanded;

        [Header("Lights")]
        // Lighting
        public GameObject _sun;
        public GameObject _sunLight;
        public GameObject _moon;
        public GameObject _moonLight;
        public GameObject _skyDome;

        // All time is expected to be delivered in local time, and then corrected based on the below two parameters.
        public Vector3 _windVelocity = Vector3.zero;
        /// <summary>
        /// Together with _hour, _minute and _seconds these seed _time in Awake; while time
        /// advances, updateTime copies the clock back into them every frame, so they show the
        /// current sky date and a manual edit is overwritten.
        /// </summary>
        public int _year = 2011;
        public int _month = 1;
        public int _day = 1;
        public double _timeZone = -8; // number of hours East from Greenwich Mean Time, in the range of -12 through 12
        public bool _daylightSavingsTime = true; // is daylight savings time in effect?

        public float _sunSize = 200.0f;
        public float _moonSize = 170.0f;
        public Color _fogColor = new Color(0.5f, 0.5f, 0.5f, 0.0f);
        /// <summary>
        /// These two and _extinction are read by every visible Cloud on each update and sent to its
        /// material only when they differ from the value that cloud sent last.
        /// </summary>
        public float _minPhase = 0.75f;
        public float _maxPhase = 1.0f;
        public float _extinction = 1.0f;

        // Depending on the environment the author would like to flip this setting
        [Header("Set to true to use SilverLining with BlueSkies LH")]
        [Header("leave set to false to use BlueSkies RH")]
        [Header("You won't see any visual difference since")]
        [Header("BlueSkies is just taking care of transformations where necessary")]
        [Space]

        [Header("Required path to license and resources")]
        [Tooltip("Provide the path where SilverLining resources are located. Make sure it ends with SLPlugins/Resources in your Unity Project directory. ie ../MyProject/Assets/SLPlugins/Resources")]
        [Space]
        public string _resourcePath = string.Empty;

        // Private Variables
        private static BlueSkiesManager _blueSkiesManager;

        /// <summary>
        /// Created first in Awake; Update skips precipitation and time stepping while this is null.
        /// </summary>
        private ISilverLining _silverLiningInstance;
        private ICloudManager _cloudManagerInstance;
        private IAtmosphere _atmosphere; // Atmosphere system. Is a MonoBehaviour
        private IPrecipitationManager _precipitationManagerInstance;
        private IWindManager _windManager;
        /// <summary>
        /// One clock object shared with the atmosphere, which receives it in initialize, and with
        /// SilverLining, which receives it every frame; addSeconds changes it in place, so both see
        /// the advanced time.
        /// </summary>
        private IBlueSkiesTime _time;
        private float _lastAtmosphereRefresh = 0;
        
        [Header("Sun Shafts")]
        [Tooltip("optional. create godrays effect on camera")]
        [Space]
        public bool _hasSunShafts = false;
        private SunShafts _sunShafts;

        public enum SunShaftsResolution
        {
            Low = 0,
            Normal = 1,
            High = 2,
        }

        public enum ShaftsScreenBlendMode
        {
            Screen = 0,
            Add = 1,
        }

        public SunShaftsResolution _resolution = SunShaftsResolution.Normal;
        
        [Tooltip("Screen: similar to CoD4 godrays. Add: an alternative look, which is closersto U3 and Crysis1,2")]
        [Space]
        public ShaftsScreenBlendMode _screenBlendMode = ShaftsScreenBlendMode.Screen;

        public bool _useDepthTexture = false;
        
        [Tooltip("up to 4 iterations supported. the iterations parameter adds a bit more detail to the effect.")]
        [Space]
        public int _radialBlurIterations = 2;
        
        [Tooltip("do not set high values here since the needed effect hugly depends on the moon light. recommended values are 0.2/0.3 blue and 0.74 green")]
        [Space]
        public Color _sunThreshold = new Color(0.87f,0.74f,0.65f);
        
        [Tooltip("sample distance, make it dependent on the rotation (keep it small) weird effects otherwise")]
        [Space]
        public float _sunShaftBlurRadius = 2.5f;

        [Tooltip("1.0 standard intensity. use > 1 to exaggerate the effect. set < 1 to put it more into background")]
        [Space]
        public float _sunShaftIntensity = 1.15f;

        // distance to sun in terms of viewport uv space
        [Tooltip("maximum distance from the sun regardless of where it is located on screen. think of this as a distance threshold.")]
        [Space]
        public float _maxRadius = 0.75f;

        [Space]
        public Shader _sunShaftsShader;
        public Shader _simpleClearShader;

        /// <summary>
        /// Awake is called when the script instance is loaded.
        /// 
        /// </summary>
        void Awake()
        {
            // All subsystem objects exist before anything below uses them; Unity calls Awake
            // before this component's first Update or LateUpdate, so the per-frame steps find them
            // created.
            _silverLiningInstance = new SilverLining();
            _cloudManagerInstance = new CloudManager();
            _atmosphere = new Atmosphere();
            _precipitationManagerInstance = new PrecipitationManager();
            _windManager = new WindManager();
            _time = new BlueSkiesTime();

            // setDate and setTime return false and change nothing on out-of-range input, which
            // leaves a fresh BlueSkiesTime on 1 January 2000 at midnight; the results are ignored
            // here.
            _time.setDate(_year, _month, _day);
            _time.setTime(_hour, _minute, _seconds, _timeZone, _daylightSavingsTime);

            // Camera.main is the first enabled camera tagged MainCamera; without one this line
            // throws a NullReferenceException. The shaders are handed over before initialize is
            // called.
            _sunShafts = Camera.main.gameObject.AddComponent<SunShafts>();
            _sunShafts.initializeShaders(_simpleClearShader, _sunShaftsShader);
            _sunShafts.initialize();

            // Initialize SilverLining
            string name = "";
            string sl_license = "";
            string sk_license = "";
            // Offset from the colon to the key text: it skips the colon and one following
            // character, so for a line "SilverLining: ABC" the colon is at index 12 and
            // Substring(14) returns "ABC".
            int index = 2;
            // Path.GetFullPath resolves a relative _resourcePath against the process's current
            // working directory.
            string license_path = Path.GetFullPath(_resourcePath + "/license.txt");

            // With no license file all three strings stay empty and SilverLining.initialize is
            // still called with them.
            if (File.Exists(license_path))
            {
                StreamReader lic_file = new StreamReader(license_path);

                while (!lic_file.EndOfStream)
                {
                    string line = lic_file.ReadLine();

                    // Each line is tested separately, and a later match replaces an earlier one. A
                    // line without a colon gives IndexOf -1, so Substring(1) keeps all but its
                    // first character; a line whose colon is its last character makes Substring
                    // throw ArgumentOutOfRangeException.
                    if (line.Contains("Name"))
                    {
                        int start_index = line.IndexOf(":");
                        name = line.Substring(start_index + index);
                    }

                    // The two key markers exclude each other per line: a line containing both sets
                    // only sl_license, while the Name test above runs independently of them.
                    if (line.Contains("SilverLining"))
                    {
                        int start_index = line.IndexOf(":");
                        sl_license = line.Substring(start_index + index);
                    }
                    else if (line.Contains("LorvaRel"))
                    {
                        int start_index = line.IndexOf(":");
                        sk_license = line.Substring(start_index + index);
                    }
                }

                lic_file.Close();
            }

            // SilverLining is initialized before the cloud manager and atmosphere, with the same
            // resolved folder that held the license as its resource path.
            _silverLiningInstance.initialize(name, sl_license, sk_license, Path.GetFullPath(_resourcePath), _rightHanded);
            _cloudManagerInstance.initialize();
            _atmosphere.initialize(_time);

            // The seed is applied after the initialize calls above, so random values they draw are
            // not affected by it.
            if (_setRandomSeed)
            {
                UnityEngine.Random.seed = _randomSeed;
            }
        }

        public static BlueSkiesManager Instance()
        {
            if (_blueSkiesManager == null)
            {
                // Found by GameObject name and cached; the scene needs an object named exactly
                // BlueSkiesManager carrying this component, or GetComponent is called on null and
                // throws. Unity's == reports a destroyed component as null, so a stale cache
                // triggers a new lookup.
                _blueSkiesManager = (BlueSkiesManager)GameObject.Find("BlueSkiesManager").GetComponent("BlueSkiesManager");
            }
            return _blueSkiesManager;
        }
        
        // Accessors
        public ISilverLining SilverLining { get { return _silverLiningInstance; } }
        public ICloudManager CloudManager {  get { return _cloudManagerInstance; } }
        public IPrecipitationManager PrecipitationManager { get { return _precipitationManagerInstance; } }
        public IWindManager WindManager { get { return _windManager; } }
        public IAtmosphere Atmosphere { get { return _atmosphere; } }
        public SunShafts SunShafts { get { return _sunShafts; } }
        
        /// <summary>
        /// True only when advancing is on and the rate is positive; updateTime itself checks only
        /// _advanceTime.
        /// </summary>
        public bool isUpdatingTime()
        {
            bool updateTime = false;

            if (_advanceTime && _advanceTimeRate > 0.0f)
            {
                updateTime = true;
            }

            return updateTime;
}

        /// <summary>
        /// Sets the time for the current level
        /// </summary>
        private void setTime()
        {
            _time.setDate(_year, _month, _day);
            _time.setTime(_hour, _minute, _seconds,_timeZone,_daylightSavingsTime);
        }

        // Update is called once per frame
        void Update()
        {
            // If the user sets a value we don't like, set it to 1Hz to avoid errors further down the line.
            if (_lightingRefreshRate <= 0.0f)
            {
                UnityEngine.Debug.Log("BlueSkies Message: Cannot set lighting refresh rate less than or equal to 0");
                // Cloud.updateVoxels reads this field as the seconds between particle relighting
                // passes, so a non-positive value is replaced here before this frame's LateUpdate
                // uses it.
                _lightingRefreshRate = 1.0f;
            }

            // SilverLining is ready to go
            if (_silverLiningInstance != null)
            {
                // Precipitation is pushed before the clock advances, and both run only once the
                // SilverLining wrapper exists.
                updatePrecipitation();

                updateTime();
            }
        }

        /// <summary>
        /// Unity runs LateUpdate after every Update, so this frame's time and precipitation are
        /// already in place when clouds, atmosphere and sun shafts refresh.
        /// </summary>
        void LateUpdate()
        {
            updateClouds();

            // At this point all cloud updates have been applied, lets update the sky and lighting effects.
            updateAtmosphere();

            // Update any sun shafts, granted we want to pass the parameters like density on load.
            updateSunShafts();

        }

        /// <summary>
        /// Updates time based on the user settings. If the user has selected to advance time over time,
        /// this function will also increment the time based on the elapsed time since the last update.
        /// </summary>
        private void updateTime()
        {
            // Increment time based on the elapsed time since the last update, multiplied by the advanceTimeRate
            if (_advanceTime)
            {
                // Example: a rate of 300 at a 0.02 s frame adds 6 s of sky time; a rate of 0 adds
                // nothing, and a negative rate runs the clock backwards.
                float deltaIncrement = Time.deltaTime * _advanceTimeRate;
                _time.addSeconds(deltaIncrement);
                // The clock is copied back into the public fields after adding, which is how day,
                // month and year roll over in the inspector.
                _time.getDate(out _year, out _month, out _day);
                _time.getTime(out _hour, out _minute, out _seconds);
            }

            // Once all time is figured out, update time.
            _silverLiningInstance.update(_time, new Vector3((float)_latitude,(float)_longitude,(float)_altitude));
        }

        /// <summary>
        /// Update any cloud materials or particle systems.
        /// </summary>
        private void updateClouds()
        {
            if (_cloudManagerInstance != null)
            {
                _cloudManagerInstance.update();
            }
        }

        private void updateAtmosphere()
        {
            if (_atmosphere != null)
            {
                _atmosphere.update(_time, _atmosphereRefreshRate);
            }

            _lastAtmosphereRefresh = Time.time;
        }

        private void updateSunShafts()
        {
            if (_sunShafts != null)
            {
                // Settings are written every frame; with shafts off, the blur iterations, blur
                // radius, intensity and maximum radius are sent as zero while the component stays
                // on the camera.
                if (_hasSunShafts)
                {
                    _sunShafts.setSunShaftValues(_resolution, _screenBlendMode, _radialBlurIterations, _sunThreshold, _sunShaftBlurRadius, _sunShaftIntensity, _maxRadius, _useDepthTexture);
                }
                else
                {
                    _sunShafts.setSunShaftValues(_resolution, _screenBlendMode, 0, _sunThreshold, 0.0f, 0.0f, 0.0f, _useDepthTexture);
                }
            }
        }
        /// <summary>
        /// If precipitation is to be rendered, update values in the linked SilverLining library
        /// </summary>
        private void updatePrecipitation()
        {
            if (_precipitationManagerInstance != null)
            {
                _precipitationManagerInstance.hasPrecipitation(_hasPrecipitation);

                _precipitationManagerInstance.allowPrecipitationFog(_allowPrecipitationFog);

                _precipitationManagerInstance.setPrecipitationIntensity(_intensity);

                _precipitationManagerInstance.setPrecipitationType(_precipitationType);

                _precipitationManagerInstance.update();
            }
        }
    }
}
