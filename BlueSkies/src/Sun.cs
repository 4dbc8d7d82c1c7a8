/*
 * Keeps the sun in step with the SilverLining sky model and shows it as the first particle of a
 * particle system. initialize reads the base size and the "Sunlight" light object, and takes the
 * SunShafts effect from BlueSkiesManager. Each update reads the sun direction and works out its
 * angle from straight up. It then moves the light to the position that getPosition last cached.
 * The updateSize, updateColor and updateLighting overrides edit particle 0 in place.
 * updateLighting reads the _color that updateColor last fetched, and updateColor also passes the
 * sun's world position and final color to SunShafts.
 */
using UnityEngine;

namespace BlueSkies
{
	public class Sun : Celestial, ISun
	{
		#region Member Variables

		/// <summary>
		/// With the illusion on, lerpSize grows the sun to at most twice the configured size. For
		/// example, a base size of 10 reaches 20.
		/// </summary>
		protected static readonly float _SUN_ILLUSION_MULTIPLIER = 2.0f;
		/// <summary>
		/// Found by name in initialize. If it is null, update and updateLighting leave the light
		/// alone.
		/// </summary>
		private GameObject _sunLight;
		private Vector3 _sunDirection = new Vector3();
		/// <summary>
		/// Written only by getPosition and read by update, so the light sits wherever getPosition
		/// last put the sun.
		/// </summary>
		private Vector3 _sunPosition = new Vector3(0, 0, 0);
		/// <summary>
		/// Kept between 0 and 9 by lerpSize. Dividing by 9 gives the blend from base size to
		/// illusion size.
		/// </summary>
		private float _sunTimeRate;
		/// <summary>
		/// Angle in degrees between the sun direction and world up. Straight overhead is 0, the
		/// horizon is 90 and straight down is 180.
		/// </summary>
		private float _sunAngle;
		private SunShafts _sunShafts;
		private float _sunSetStartAngle = 85.0f;
		private float _sunSetStopAngle = 100.0f;

		#endregion Member Variables

		#region Constructors

		public Sun() { }

		~Sun() { }

		#endregion Constructors

		public Vector3 SunDirection { get { return _sunDirection; } set { _sunDirection = value; } }
		/// <summary>
		/// update overwrites this each frame, so a value set from outside lasts only until the next
		/// update.
		/// </summary>
		public float SunAngle { get { return _sunAngle; } set { _sunAngle = value; } }
		public float SunSetStartAngle { get { return _sunSetStartAngle; } set { _sunSetStartAngle = value; } }
		public float SunSetStopAngle { get { return _sunSetStopAngle; } set { _sunSetStopAngle = value; } }

		#region Main Methods

		/// <summary>
		/// Returns false if the base initialize fails or no "Sunlight" object exists. In the second
		/// case the size and SunShafts are still assigned.
		/// </summary>
		public override bool initialize(string prefab)
		{
			bool success = base.initialize(prefab);

			if (success)
			{
				// This base size is the lower end of the blend in lerpSize.
				_size = BlueSkiesManager.Instance()._sunSize;
				_sunLight = GameObject.Find("Sunlight");
				if (_sunLight == null)
				{
					Debug.LogError("Failed to locate 'Sunlight' GameObject");
					success = false;
				}
				// May be null. updateColor checks for that before writing to it.
				_sunShafts = BlueSkiesManager.Instance().SunShafts;
			}
			return success;
		}

		public override void update()
		{
			base.update();
			if (_gameObject.name != "Sun")
			{
				_gameObject.name = "Sun";
			}
			_sunDirection = BlueSkiesManager.Instance().SilverLining.getSunDirection();
			// acos of the dot product with (0,1,0) needs a unit-length direction. For example,
			// (1,0,0) gives 90 degrees.
			_sunAngle = (Mathf.Acos(Vector3.Dot(_sunDirection, new Vector3(0, 1, 0))) * Mathf.Rad2Deg);

			if (_sunLight)
			{
				// Uses _sunPosition from the last getPosition call, not a newly computed position.
				_sunLight.transform.position = _sunPosition;
				_sunLight.transform.LookAt(BlueSkiesManager.Instance().SilverLining.getSunDirection());
			}
		}

		/// <summary>
		/// lerpSize runs first so the size written to particle 0 is the current blended value. An
		/// empty system is left unchanged.
		/// </summary>
		protected override void updateSize()
		{
			if (_gameObject != null)
			{
				lerpSize();
				// The array is sized to the live particle count so GetParticles copies every live
				// particle.
				ParticleSystem.Particle[] currentParticles = new ParticleSystem.Particle[_gameObject.GetComponent<ParticleSystem>().particleCount];
				//Get current particles in particle system
				_gameObject.GetComponent<ParticleSystem>().GetParticles(currentParticles);
				if (currentParticles != null && currentParticles.Length > 0)
				{
					// Only particle 0 is resized. It alone stands for the sun disc.
					currentParticles[0].startSize = _size;
					//Respawn particles
					_gameObject.GetComponent<ParticleSystem>().SetParticles(currentParticles, currentParticles.Length);
				}
			}
		}

		protected override void updateColor()
		{
			if (_gameObject != null)
			{
				// The bool result is ignored. _color keeps whatever the call writes, and
				// updateLighting later applies it to the light.
				BlueSkiesManager.Instance().SilverLining.getSunColor(out _color);

				ParticleSystem.Particle[] currentParticles = new ParticleSystem.Particle[_gameObject.GetComponent<ParticleSystem>().particleCount];
				//Get current particles in particle system
				_gameObject.GetComponent<ParticleSystem>().GetParticles(currentParticles);
				if (currentParticles != null && currentParticles.Length > 0)
				{
					currentParticles[0].startColor = _color;
	
					// startColor holds 0–255 channels. If any channel is exactly 0 or 255, the
					// whole color becomes a fixed fallback. For example, pure white fails here.
					// The fallback's channels are all between 1 and 254, so the later checks leave
					// it as it is.
					if (currentParticles[0].startColor.r <= 0 || currentParticles[0].startColor.r >= 255)
					{
						currentParticles[0].startColor = new Color32(0x68, 0x42, 0x1a, 0xff);
					}
					if (currentParticles[0].startColor.g <= 0 || currentParticles[0].startColor.g >= 255)
					{
						currentParticles[0].startColor = new Color32(0x68, 0x42, 0x1a, 0xff);
					}
					if (currentParticles[0].startColor.b <= 0 || currentParticles[0].startColor.b >= 255)
					{
						currentParticles[0].startColor = new Color32(0x68, 0x42, 0x1a, 0xff);
					}

					// This is the particle's local position. The -25 test below compares its y
					// value.
					_position = currentParticles[0].position;
					// While the sun is setting, or not rising, and its particle sits below y =
					// -25, the fallback color is used whatever SilverLining reports.
					if (!BlueSkiesManager.Instance().Atmosphere.isSunRising() && _position.y < -25.0f)
					{
						currentParticles[0].startColor = new Color32(0x68, 0x42, 0x1a, 0xff);
					}
					//Respawn particles
					_gameObject.GetComponent<ParticleSystem>().SetParticles(currentParticles, currentParticles.Length);

					if (_sunShafts != null)
					{
						// TransformPoint turns the particle's local position into world space.
						// SunShafts then projects that point through its camera.
						_sunShafts.SunPosition = _gameObject.transform.TransformPoint(currentParticles[0].position);
						_sunShafts.SunColor = currentParticles[0].startColor;
					}
				}
			}
		}

		/// <summary>
		/// Uses the raw SilverLining color, not the fallback shown on the particle. The light is on
		/// only while the green channel is above zero, so a color with green 0 turns it off.
		/// </summary>
		protected override void updateLighting()
		{
			if (_gameObject != null && _sunLight != null)
			{
				_sunLight.GetComponent<Light>().color = _color;
				if (_color.g > 0.0f)
				{
					_sunLight.GetComponent<Light>().enabled = true;
				}
				else
				{
					_sunLight.GetComponent<Light>().enabled = false;
				}
			}
		}

		/// <summary>
		/// Asks SilverLining for the point at Celestial._CELESTIAL_DISTANCE along the sun
		/// direction, and caches it for update to place the light.
		/// </summary>
		protected override Vector3 getPosition()
		{
			_sunPosition = BlueSkiesManager.Instance().SilverLining.getSunPosition(Celestial._CELESTIAL_DISTANCE);

			return _sunPosition;
		}

		/// <summary>
		/// Runs only when the manager's _moonIllusion is set and particles exist. While rising with
		/// y ≥ 200 the counter shrinks by frame time. While not rising with y ≤ 400 it grows by frame
		/// time divided by _advanceTimeRate/1000. With a rate of 1000 the divisor is 1, so 4.5
		/// seconds below 400 gives 4.5/9 = 0.5 and a size of 1.5 × base. In the other height ranges
		/// the counter holds its value.
		/// </summary>
		void lerpSize()
		{
			ParticleSystem.Particle[] currentParticles = new ParticleSystem.Particle[_gameObject.GetComponent<ParticleSystem>().particleCount];
			_gameObject.GetComponent<ParticleSystem>().GetParticles(currentParticles);

			if (BlueSkiesManager.Instance()._moonIllusion && currentParticles.Length > 0)
			{
				if (BlueSkiesManager.Instance().Atmosphere.isSunRising())
				{
					if (currentParticles[0].position.y >= 200.0f)
					{
						_sunTimeRate -= Time.deltaTime;
					}
				}
				else if (currentParticles[0].position.y <= 400.0f)
				{
					_sunTimeRate += Time.deltaTime / (BlueSkiesManager.Instance()._advanceTimeRate / 1000.0f);
				}

				if (_sunTimeRate < 0.0f)
				{
					_sunTimeRate = 0.0f;
				}
				else if (_sunTimeRate > 9.0f)
				{
					_sunTimeRate = 9.0f;
				}

				_size = Mathf.Lerp(BlueSkiesManager.Instance()._sunSize, BlueSkiesManager.Instance()._sunSize * _SUN_ILLUSION_MULTIPLIER, _sunTimeRate / 9.0f);
			}
		}

		#endregion Main Methods
	}

}
