/*
 * Owns the sky, sun, moon and stars objects and drives them as one unit. initialize must run
 * before update or any position or colour query, because it creates all four objects and the
 * getters read them. A failed init step is logged and the remaining steps still run. Each update
 * advances sky, sun and moon, pulls the ambient colour from the shared SilverLining instance, then
 * updates the stars. The horizon checks read the cached celestial positions, while the rising
 * checks ask SilverLining for live directions.
 */
using UnityEngine;

namespace BlueSkies
{
	public class Atmosphere : IAtmosphere
	{
		private static readonly string _SUN_PREFAB = "Prefabs/SunParticleSystem";
		private static readonly string _MOON_PREFAB = "Prefabs/MoonParticleSystem";
		private static readonly string _STARS_PREFAB = "Prefabs/StarParticleSystem";

		private ISky _sky;
		private ISun _sun;
		private IMoon _moon;
		private IStars _stars;
		/// <summary>
		/// Cached copy of SilverLining's ambient colour, opaque black until the first update
		/// refreshes it.
		/// </summary>
		private Color _ambientColor = new Color(0.0f,0.0f,0.0f,1.0f);

		public Atmosphere() 
		{
		}

		public Color SunColor { get { return _sun != null ? _sun.Color : new Color(0.0f, 0.0f, 0.0f,1.0f); } }
		public Color MoonColor { get { return _sun != null ? _moon.Color : new Color(0.0f, 0.0f, 0.0f,1.0f); } }
		public Color AmbientColor { get { return _ambientColor; } }
		public Vector3 SunPosition { get { return _sun.Position; } }
		public Vector3 MoonPosition { get { return _moon.Position; } }

		public ISun getSun { get { return _sun; } }

		public void initialize(IBlueSkiesTime time)
		{
			_sky = new Sky();
			_sun = new Sun();
			_moon = new Moon();
			_stars = new Stars(time);

			if(!_sky.initialize())
			{
				Debug.LogError("Failed to initialize Sky");
			}

			if(!_sun.initialize(_SUN_PREFAB))
			{
				Debug.LogError("Failed to initialize Sun");
			}

			if(!_moon.initialize(_MOON_PREFAB))
			{
				Debug.LogError("Failed to initialize Moon");
			}

			if(!_stars.initialize(_STARS_PREFAB))
			{
				Debug.LogError("Failed to initialize Stars");
			}
		}

		public void update(IBlueSkiesTime time, float refreshRate)
		{
			_sky.update();
			_sun.update();
			_moon.update();

			BlueSkiesManager.Instance().SilverLining.getAmbientColor(out _ambientColor);
			_stars.update(refreshRate);
		}

		public bool isSunBelowHorizon()
		{
			bool belowHorizon = false;

			if(_sun != null)
			{
				belowHorizon = _sun.Position.y < 0.0f;
			}
			return belowHorizon;
		}
		
		public bool isMoonBelowHorizon()
		{
			bool belowHorizon = false;
			
			if(_moon != null)
			{
				belowHorizon = (_moon.Position.y < 0.0f);
			}
			return belowHorizon;
		}
		
		/// <summary>
		/// Rising is judged only from the sign of the direction's x component: x = 0.3 counts as
		/// rising, x = 0 does not.
		/// </summary>
		public bool isSunRising()
		{
			return BlueSkiesManager.Instance().SilverLining.getSunDirection().x > 0.0f;
		}
		
		public bool isMoonRising()
		{
			return BlueSkiesManager.Instance().SilverLining.getMoonDirection().x > 0.0f;
		}

		public Color getSunOrMoonColor()
		{
			return isSunBelowHorizon() ? MoonColor : SunColor;
		}
	}
}
