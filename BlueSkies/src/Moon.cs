/*
 * Moon body that adds a phase texture, a size illusion and a directional moonlight to the shared
 * particle behaviour. initialize loads thirty phase textures and finds the Moonlight object.
 * update picks the texture from SilverLining's moon day for the manager's date. The size grows
 * toward 1.5 times the configured size as the moon sinks and shrinks back as it climbs, driven by
 * a timer carried across frames.
 */
using UnityEngine;

namespace BlueSkies
{
	public class Moon : Celestial, IMoon
	{
		protected static readonly float _MOON_ILLUSION_MULTIPLIER = 1.5f;
		private GameObject _moonLight = null;
		/// <summary>
		/// Seconds of illusion build-up, clamped to 0..5 in lerpSize and mapped to a 0..1 lerp
		/// factor.
		/// </summary>
		private float _moonTimeRate = 0.0f;
		private int _moonDay = 0;
		/// <summary>
		/// Indexed by moon day, so entry 0 holds moonday1 and entry 29 holds moonday30.
		/// </summary>
		private Texture[] _moonTextures = null;

		public Moon() 
		{
		}

		~Moon()
		{
		}

		public override bool initialize(string prefab)
		{
			bool success = base.initialize(prefab);
			if(success)
			{
				_size = BlueSkiesManager.Instance()._moonSize;
				_moonLight = GameObject.Find("Moonlight");
				if(null == _moonLight)
				{
					Debug.LogError("Failed to locate 'Moonlight' GameObject");
					success = false;
				}

				_moonTextures = new Texture[30];
				for(int i = 0; i < 30; ++i)
				{
					string textureName = "Textures/moonday" + (i + 1);
					_moonTextures[i] = (Texture)Resources.Load(textureName);
					if(null == _moonTextures[i])
					{
						Debug.LogError("Unable to load texture " + textureName);
					}
				}
			}	
			return success;
		}

		public override void update()
		{
			// The base update must run first because it creates the GameObject that the lines
			// below rename and retexture.
			base.update();

			if(_gameObject.name != "Moon")
			{
				_gameObject.name = "Moon";
			}
			_moonDay = BlueSkiesManager.Instance().SilverLining.getMoonDay(BlueSkiesManager.Instance()._year, 
				                                                            BlueSkiesManager.Instance()._month, 
				                                                            BlueSkiesManager.Instance()._day);
			_gameObject.GetComponent<ParticleSystemRenderer>().material.mainTexture = _moonTextures[_moonDay];
		}

		protected override void updateSize()
		{
			if(null != _gameObject)
			{
				lerpSize();
				ParticleSystem.Particle[] particles = new ParticleSystem.Particle[_gameObject.GetComponent<ParticleSystem>().particleCount];
				_gameObject.GetComponent<ParticleSystem>().GetParticles(particles);
				if (null != particles && particles.Length > 0)
			    {
			        // Only the first particle is resized, since the system is generated from a
			        // single position.
			        particles[0].startSize = _size;
			        _gameObject.GetComponent<ParticleSystem>().SetParticles(particles, particles.Length);
			    }
			}
		}

		protected override void updateColor()
		{
			if(null != _gameObject)
			{
				if(BlueSkiesManager.Instance().SilverLining.getMoonColor(out _color))
				{
					_gameObject.GetComponent<ParticleSystem>().startColor = _color;
				}
				else
				{
					_color = Color.white;
				}
			}
		}

		protected override void updateLighting()
		{			
			if(null != _gameObject && null != _moonLight)
			{
				_moonLight.GetComponent<Light>().color = _color;
				// The light is switched off whenever the moon colour has no green component.
				_moonLight.GetComponent<Light>().enabled = _color.g > 0.0f;
				// Brightness follows a half sine over the phase cycle: day 0 gives 0, day 15 gives
				// sin(π/2) = 1, and day 29 gives about 0.1.
				_moonLight.GetComponent<Light>().intensity = Mathf.Sin(_moonDay * Mathf.PI / _moonTextures.Length);
				_moonLight.transform.position = this.getPosition();
				_moonLight.transform.LookAt(BlueSkiesManager.Instance().SilverLining.getMoonDirection());
			}
		}

		protected override Vector3 getPosition()
		{
			_position = BlueSkiesManager.Instance().SilverLining.getMoonPosition(_CELESTIAL_DISTANCE);
			return _position;
		}

		private void lerpSize()
		{
			ParticleSystem.Particle[] particles = new ParticleSystem.Particle[_gameObject.GetComponent<ParticleSystem>().particleCount];
			_gameObject.GetComponent<ParticleSystem>().GetParticles(particles);

			if(BlueSkiesManager.Instance()._moonIllusion && particles.Length > 0)
			{
				// While rising, the timer drains only once the first particle is at or above y =
				// 150; while setting, it fills only at or below y = 300.
				if(BlueSkiesManager.Instance().Atmosphere.isMoonRising())
				{
					if(particles[0].position.y >= 150.0f)
					{
						_moonTimeRate -= Time.deltaTime;
					}
				}
				else
				{
					if(particles[0].position.y <= 300.0f)
					{
						_moonTimeRate += Time.deltaTime;
					}
				}
			
				if(_moonTimeRate < 0.0f)
				{ 
					_moonTimeRate = 0.0f; 
				}
				else if(_moonTimeRate > 5.0f)
				{
					_moonTimeRate = 5.0f;
				}
			
				// Example: with a configured size of 10 and a timer of 2.5, Lerp(10, 15, 0.5)
				// gives 12.5.
				_size = Mathf.Lerp(BlueSkiesManager.Instance()._moonSize, BlueSkiesManager.Instance()._moonSize * _MOON_ILLUSION_MULTIPLIER, _moonTimeRate / 5.0f);
			}
		}
	}
}
