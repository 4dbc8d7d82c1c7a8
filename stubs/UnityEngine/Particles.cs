// Stand-in for the Unity engine: particle systems and the legacy particle emitter, holding what is set on them (no simulation).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component
	{
		// Replaced, never changed in place, so an instantiated copy may share it.
		private List<Particle> _particles = new List<Particle>();
		private int _maxParticles = 1000;
		private bool _emissionEnabled = true;
		private MinMaxCurve _rate = new MinMaxCurve { constantMax = 10f };
		private Vector3 _box = Vector3.one;
		private int _rowIndex;

		public Color startColor { get; set; } = Color.white;
		public float startSize { get; set; } = 1f;
		public float startSpeed { get; set; } = 5f;
		public float startLifetime { get; set; } = 5f;
		public float startRotation { get; set; }
		public float gravityModifier { get; set; }
		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;

		public int maxParticles
		{
			get { return _maxParticles; }
			set { _maxParticles = Math.Max(0, value); }
		}

		public int particleCount { get { return _particles.Count; } }

		public MainModule main { get { return new MainModule(this); } }
		public EmissionModule emission { get { return new EmissionModule(this); } }
		public ShapeModule shape { get { return new ShapeModule(this); } }
		public TextureSheetAnimationModule textureSheetAnimation { get { return new TextureSheetAnimationModule(this); } }

		/// <summary>
		/// Nothing is simulated, so the particles stay as set.
		/// </summary>
		public void Play()
		{
		}

		/// <summary>
		/// The live particles become the first size entries of the array, at most maxParticles.
		/// </summary>
		public void SetParticles(Particle[] particles, int size)
		{
			int count = Math.Min(Math.Min(size, particles.Length), _maxParticles);
			_particles = new List<Particle>(count);
			for (int i = 0; i < count; i++)
			{
				_particles.Add(particles[i]);
			}
		}

		/// <summary>
		/// Copies the live particles into the array (as many as fit) and returns how many.
		/// </summary>
		public int GetParticles(Particle[] particles)
		{
			int count = Math.Min(particles.Length, _particles.Count);
			_particles.CopyTo(0, particles, 0, count);
			return count;
		}

		public struct Particle
		{
			public Vector3 position;
			public Vector3 axisOfRotation;
			public float rotation;
			public float startSize;
			public Color32 startColor;
			public float startLifetime;
			public float remainingLifetime;
		}

		public struct MinMaxCurve
		{
			public float constantMax;
		}

		public struct MainModule
		{
			private readonly ParticleSystem _system;

			internal MainModule(ParticleSystem system) { _system = system; }

			public int maxParticles { get { return _system.maxParticles; } set { _system.maxParticles = value; } }
		}

		public struct EmissionModule
		{
			private readonly ParticleSystem _system;

			internal EmissionModule(ParticleSystem system) { _system = system; }

			public bool enabled { get { return _system._emissionEnabled; } set { _system._emissionEnabled = value; } }
			public MinMaxCurve rate { get { return _system._rate; } set { _system._rate = value; } }
		}

		public struct ShapeModule
		{
			private readonly ParticleSystem _system;

			internal ShapeModule(ParticleSystem system) { _system = system; }

			public Vector3 box { get { return _system._box; } set { _system._box = value; } }
		}

		public struct TextureSheetAnimationModule
		{
			private readonly ParticleSystem _system;

			internal TextureSheetAnimationModule(ParticleSystem system) { _system = system; }

			public int rowIndex { get { return _system._rowIndex; } set { _system._rowIndex = value; } }
		}
	}

	public class ParticleSystemRenderer : Renderer
	{
	}

	/// <summary>
	/// A particle of the legacy emitter.
	/// </summary>
	public struct Particle
	{
		public Vector3 position;
		public float size;
		public float rotation;
		public Color color;
	}

	/// <summary>
	/// The legacy particle emitter: it keeps its settings and the particles set on it.
	/// </summary>
	public class ParticleEmitter : Component
	{
		private Particle[] _particles = new Particle[0];

		public bool enabled { get; set; } = true;
		public bool emit { get; set; } = true;
		public float maxEmission { get; set; }
		public float emitterVelocityScale { get; set; }

		public Particle[] particles
		{
			get { return (Particle[])_particles.Clone(); }
			set { _particles = (Particle[])value.Clone(); }
		}
	}
}
