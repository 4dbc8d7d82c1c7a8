/*
 * Shared base for one sky body drawn as a particle system. initialize builds the particle
 * generator but creates no GameObject; the first update creates it through generateParticleSystem,
 * so the GameObject exists only after that first update. Each update runs the position, size,
 * colour and lighting steps in that order. Subclasses supply size, colour, lighting and the world
 * position.
 */
using UnityEngine;

namespace BlueSkies
{
	public abstract class Celestial : ICelestial
	{
		/// <summary>
		/// Distance passed by subclasses to SilverLining's position queries, which multiply the
		/// direction by it, so a straight-up direction of (0, 1, 0) gives y = 900.
		/// </summary>
		static protected readonly float _CELESTIAL_DISTANCE = 900.0f;
		protected GameObject _gameObject;
		protected Color _color;
		protected float _size;
		protected Vector3 _position;
		protected string _name;
		protected IParticleSystemGenerator _generator;

		public Color Color { get{ return _color;} set{ _color = value;} }
		public float Size { get{ return _size;} set{ _size = value;} }
		public Vector3 Position { get { return _position; } }

		public Celestial() 
		{
		}

		~Celestial()
		{
		}

		/// <summary>
		/// Returns true only while no GameObject exists yet, that is before the first update; after
		/// that it builds nothing and returns false.
		/// </summary>
		public virtual bool initialize(string prefab)
		{
			bool success = false;

			if(null == _gameObject)
			{		
				_generator = new ParticleSystemGenerator();
				_generator.initialize(prefab, false);
				success = true;
			}
			return success;
		}

		public virtual void update()
		{
			updatePosition();
			updateSize();
			updateColor();
			updateLighting();

			if(null != _gameObject)
			{
				float distance = 5.0f;
				Vector3 position = Camera.main.transform.forward * distance;
				_gameObject.transform.position = Camera.main.transform.position + position;
			}
		}

		protected virtual void updatePosition()
		{
			generateParticleSystem();
			placeInfrontOfCamera();
		}

		protected virtual void generateParticleSystem()
		{
			Vector3[] positions = new Vector3[]
			{
				getPosition()
			};

			if(null == _gameObject)
			{
				// The first call creates the object through the ref argument and parents it under
				// the Sky child of the BlueSkies object. Later calls reuse the object and pass the
				// current size where this call passes 1000.
				_generator.generateParticleSystem(ref _gameObject, positions, 7, 1000);
				GameObject blueSkies = GameObject.Find("BlueSkies");
				if(null != blueSkies)
				{
					Transform child = blueSkies.transform.Find("Sky");
					if(null != child)
					{
						_gameObject.transform.parent = child;
					}
					else
					{
						Debug.LogError("Failed to find child \'Sky\' of GameObject \'SilverLining\'");
					}
				}
				else
				{
					Debug.LogError("Failed to find GameObject \'SilverLining\'");
				}
			}
			else
			{
				_generator.generateParticleSystem(ref _gameObject, positions, 7, _size);
			}
		}

		protected virtual void placeInfrontOfCamera()
		{
			float distance = 100.0f;
			Vector3 position = Camera.main.transform.forward * distance;
			_gameObject.transform.position = Camera.main.transform.position + position;
		}

		protected abstract void updateSize();

		protected abstract void updateColor();

		protected abstract void updateLighting();

		protected abstract Vector3 getPosition();
	}
}
