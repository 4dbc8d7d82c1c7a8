/*
 * The star field: one particle per star, at star directions drawn at random over the celestial
 * sphere and built once from the star prefab. Each update keeps the field around the camera, shows
 * it only while the sun is below the horizon and, at most once per refresh period, turns it from
 * the equator's frame into the observer's sky for the local sidereal time of the sky clock and the
 * manager's longitude and latitude.
 */
using System;
using UnityEngine;

namespace BlueSkies
{
	public class Stars : IStars
	{
		#region Member Variables

		private static readonly int _STAR_COUNT = 500;
		private static readonly float _STAR_DISTANCE = 900.0f;
		private static readonly float _STAR_SIZE = 4.0f;

		private IBlueSkiesTime _time;
		private GameObject _gameObject;
		/// <summary>
		/// Unit directions in the equator's frame: x toward the vernal equinox, y toward right
		/// ascension 6h and z toward the north celestial pole.
		/// </summary>
		private Vector3[] _starDirections;
		/// <summary>
		/// Time.time of the last turn; the first update always turns the field.
		/// </summary>
		private float _lastUpdate = float.NegativeInfinity;

		#endregion Member Variables

		#region Constructors

		/// <summary>
		/// Keeps the sky clock, which the manager advances in place.
		/// </summary>
		public Stars(IBlueSkiesTime time)
		{
			_time = time;
		}

		#endregion Constructors

		#region Main Methods

		/// <summary>
		/// Draws the star directions with UnityEngine.Random and builds the particle system from
		/// them. Returns false when the prefab cannot be loaded.
		/// </summary>
		public bool initialize(string prefab)
		{
			IParticleSystemGenerator generator = new ParticleSystemGenerator();
			generator.initialize(prefab, false);

			_starDirections = new Vector3[_STAR_COUNT];
			Vector3[] points = new Vector3[_STAR_COUNT];
			for (int i = 0; i < _STAR_COUNT; ++i)
			{
				// A uniform spread over the sphere: the sine of the declination and the right
				// ascension are both uniform.
				float z = UnityEngine.Random.Range(-1.0f, 1.0f);
				float rightAscension = UnityEngine.Random.Range(0.0f, 2.0f * Mathf.PI);
				float r = Mathf.Sqrt(1.0f - z * z);
				_starDirections[i] = new Vector3(r * Mathf.Cos(rightAscension), r * Mathf.Sin(rightAscension), z);
				points[i] = _starDirections[i] * _STAR_DISTANCE;
			}

			try
			{
				_gameObject = generator.generateParticleSystem(points, _STAR_SIZE);
			}
			catch (ArgumentException)
			{
				// Instantiate refuses the missing prefab, which the generator has already logged.
				return false;
			}
			_gameObject.name = "Stars";
			return true;
		}

		public void update(float refreshRate)
		{
			if (_gameObject == null)
			{
				return;
			}

			_gameObject.transform.position = Camera.main.transform.position;
			enable(BlueSkiesManager.Instance().Atmosphere.isSunBelowHorizon());

			if (Time.time - _lastUpdate < refreshRate)
			{
				return;
			}
			_lastUpdate = Time.time;

			// Greenwich mean sidereal time in degrees from Julian centuries of universal time since
			// J2000, then local sidereal time with the longitude east.
			double t = _time.GetEpoch2000Centuries(false);
			double gmst = 280.46061837 + 360.98564736629 * t * 36525.0 + 0.000387933 * t * t - t * t * t / 38710000.0;
			double localSiderealTime = (gmst + BlueSkiesManager.Instance()._longitude) * Math.PI / 180.0;
			double latitude = BlueSkiesManager.Instance()._latitude * Math.PI / 180.0;

			// The sidereal turn about the pole gives x toward the meridian, y east and z the pole;
			// tipping the pole up to the latitude gives x up, y east and z north; the last matrix
			// swaps x and y into the scene's x east, y up and z north.
			Matrix3x3 siderealTurn = new Matrix3x3();
			siderealTurn.fromRz(localSiderealTime);
			Matrix3x3 latitudeTilt = new Matrix3x3();
			latitudeTilt.fromRy(-latitude);
			Matrix3x3 toScene = new Matrix3x3();
			toScene.setElement(0, 1, 1.0);
			toScene.setElement(1, 0, 1.0);
			toScene.setElement(2, 2, 1.0);
			Matrix3x3 rotation = toScene * latitudeTilt * siderealTurn;

			ParticleSystem particleSystem = _gameObject.GetComponent<ParticleSystem>();
			ParticleSystem.Particle[] particles = new ParticleSystem.Particle[particleSystem.particleCount];
			particleSystem.GetParticles(particles);
			for (int i = 0; i < particles.Length; ++i)
			{
				particles[i].position = (rotation * _starDirections[i]) * _STAR_DISTANCE;
			}
			particleSystem.SetParticles(particles, particles.Length);
		}

		/// <summary>
		/// Shows or hides the field by its renderer.
		/// </summary>
		public void enable(bool enabled)
		{
			if (_gameObject != null)
			{
				_gameObject.GetComponent<Renderer>().enabled = enabled;
			}
		}

		#endregion Main Methods
	}
}
