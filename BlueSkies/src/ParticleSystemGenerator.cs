using System;
using UnityEngine;

namespace BlueSkies
{
	/// <summary>
	/// This class takes in a geometry buffer and applies it to 
	/// the positions of the particles belonging to the gameobject
	/// passed in.
	/// </summary>
	public class ParticleSystemGenerator : IParticleSystemGenerator
	{
		private UnityEngine.Object _particleSystemPrefab;
		private bool _randomRotation;
		private float _particleSize = 1.0f;
		
		public ParticleSystemGenerator(){}
		
		/// <summary>
		/// Loads the prefab prefab into memory and set other variables.
		/// </summary>
		/// <param name="particlePrefab">
		/// A <see cref="System.String"/> - path to prefab to load
		/// </param>
		public void initialize(string particlePrefab, bool randomizeRotation = true)
		{
			//Load the prefab to generate our particle systems with
			_particleSystemPrefab = Resources.Load (particlePrefab);
			
			_randomRotation = randomizeRotation;
			
			if (_particleSystemPrefab == null)
			{
				Debug.LogError("Failed to load ParticleSystem Prefab '" + particlePrefab + "'");
			}		
		}
		
		/// <summary>
		/// Takes our generated geometry and converts it into a particle system,
		/// setting that particle system as the new object associated with the 
		/// cloud.  Any exisiting particle systems associated with the cloud are
		/// destroyed. 
		/// </summary>
		/// <param name="cloud">
		/// A <see cref="ICloud"/> to modify
		/// </param>
		/// <param name="points">
		/// A <see cref="Vector3"/>
		/// </param>
		public void generateParticleSystem(ref ICloud cloud, Vector3[] points)
		{
			//Check our params
			if (cloud == null || points == null || 
		    	points.Length == 0)
			{
				throw new BlueSkiesException("Invalid Parameters for Particle System Generation");
			}
			
			_particleSize = cloud.CloudDescriptor.PuffSize;
			
			//Generate our initial Particle System
			GameObject gameObj = UnityEngine.Object.Instantiate(_particleSystemPrefab, 
			    									cloud.Position, 
													Quaternion.identity) as GameObject;
			
			//Configure ParticleSystem
			if (gameObj != null)
			{
				configureParticleSystem(ref gameObj, (uint)points.Length);
				populateParticleSystem(ref gameObj, points, cloud.CloudDescriptor.Type);
			}			
			
			//Destroy any existing particle systems
			if (cloud.GameObject != null)
			{
				cloud.destroyCloud();	
			}
			
			//Set the new particle system in our cloud
			cloud.GameObject = gameObj;
			cloud.setParentage();
		}
			
		/// <summary>
		/// Overloaded method to create a Particle System that does not correspond
		/// to a currently generated Cloud. 
		/// </summary>
		/// <param name="obj">
		/// A <see cref="UnityEngine.Object"/> - should start as null, unless you want
		/// to modify an existing particle system
		/// </param>
		/// <param name="points">
		/// A <see cref="Vector3"/> - puff positions
		/// </param>
		/// <param name="type">
		/// A <see cref="System.UInt32"/> - type from AtmospherePlugin.h
		/// </param>
		/// <param name="particleSize">
		/// A <see cref="System.Single"/> - size of our particles for this one system
		/// </param>
		public void generateParticleSystem(ref GameObject obj, Vector3[] points, 
		    								uint type, float particleSize)
		{
			//Check our params
			if (points == null || points.Length == 0)
			{
				throw new BlueSkiesException("Invalid Parameters for Particle System Generation");
			}
			
			//Generate a starting particle system if we don't have one
			if (obj == null)
			{
				obj = UnityEngine.Object.Instantiate(_particleSystemPrefab, 
				    Vector3.zero, Quaternion.identity) as GameObject;
			}
			
			//Keep locally for particle generation
			_particleSize = particleSize;
			
			configureParticleSystem(ref obj, (uint)points.Length);
			populateParticleSystem(ref obj, points, type);
		}
		
		/// <summary>
		/// Overloaded method to create a Particle System that does not correspond
		/// to a currently generated Cloud. 
		/// </summary>
		///
		/// <param name="points">
		/// A <see cref="Vector3"/> - puff positions
		/// </param>
		/// <param name="particleSize">
		/// A <see cref="System.Single"/> - size of our particles for this one system
		/// </param>
		public GameObject generateParticleSystem(Vector3[] points, float particleSize)
		{
			//Check our params
			if (points == null || points.Length == 0)
			{
				throw new BlueSkiesException("Invalid Parameters for Particle System Generation");
			}
			
			//Create a new gameobject
			GameObject obj =  UnityEngine.Object.Instantiate(_particleSystemPrefab, 
				    Vector3.zero, Quaternion.identity) as GameObject;
			
			generateParticleSystem(ref obj, points, 0, particleSize);
			
			return obj;
		}
		
		/// <summary>
		/// Utility method - converts components to points
		/// </summary>
		/// <param name="components">
		/// A <see cref="System.Single"/> - list of floats
		/// </param>
		/// <returns>
		/// A <see cref="Vector3[]"/>
		/// </returns>
		public static Vector3[] componentsToPoints(float[] components)
		{
			Vector3[] points = null;
			
			//Silverlining gives back a non 0 terminated array sometimes
			if (components != null && (components.Length % 3) == 0)
			{
				points = new Vector3[components.Length / 3];
				
				for (int i = 0; i < components.Length; i += 3)
				{
					points[(i/3)] = new Vector3(components[i], components[i+1], components[i+2]);	
				}
			}
			
			return points;
		}
		
		/// <summary>
		/// Configures our ParticleSystem for Cloud Use
		/// </summary>
		private void configureParticleSystem(ref GameObject obj, uint numParticles)
		{
			//Set all of our params for our emitter.  Most of this is handled
			//by the particle system prefab
			ParticleSystem particleSystem = obj.GetComponent<ParticleSystem>();
			
			if (particleSystem == null)
			{
				obj.AddComponent<ParticleSystem>();
				particleSystem = obj.GetComponent<ParticleSystem>();
			}
			
			particleSystem.loop = false;
			particleSystem.playOnAwake = false;
			
			particleSystem.maxParticles = (int)numParticles;
			particleSystem.startLifetime = 10f;
			
			particleSystem.startSpeed = 0f;
			particleSystem.startRotation = 0f;
			particleSystem.gravityModifier = 0;
			
			//Get our emitter and ensure it isn't emitting any puffs
			var em = particleSystem.emission;
			em.rate = new ParticleSystem.MinMaxCurve() { constantMax = numParticles };
			em.enabled = false;
		
			particleSystem.Play();
		}
		
		/// <summary>
		/// Populates our Particle System with Point Data
		/// </summary>
		/// <param name="points">
		/// A <see cref="Vector3"/> -points we want to populate our system with
		/// </param>
		private void populateParticleSystem(ref GameObject obj, Vector3[] points, uint type)
		{
			//Exit if we don't have something to work with
			if (points == null || points.Length == 0 || obj == null)
			{
				return;
			}
			
			//Calculate our bounds so that we don't cull our particle system
			//in view, since we aren't using an emitter, and that messes up
			//the auto calculated bounds
			calculateBounds(ref obj, points);
			
			//Extract our particles for population
			ParticleSystem.Particle[] particles = generateParticles(points, type);
			
			//Set our particles if we have them
			if (particles != null)
			{
				obj.GetComponent<ParticleSystem>().SetParticles(particles, particles.Length);	
			}
		}
		
		/// <summary>
		/// Generates a list of particles given a list of points in 3D space
		/// </summary>
		/// <param name="points">
		/// A <see cref="Vector3"/> - 3D points.  Must not be null
		/// </param>
		/// <returns>
		/// A <see cref="ParticleSystem.Particle"/>[]
		/// </returns>
		private ParticleSystem.Particle[] generateParticles(Vector3[] points, uint type)
		{
			//Check our params
			if (points == null || points.Length == 0)
			{
				return null;
			}
			
			ParticleSystem.Particle[] particles = new ParticleSystem.Particle[points.Length];
			
			for (uint i = 0; i < particles.Length; ++i)
			{
				particles[i] = new ParticleSystem.Particle();
				
				particles[i].position = points[i];
				particles[i].startSize = _particleSize;
				particles[i].startColor = new Color32(255,255,255,255);
				particles[i].startLifetime = 100;
				particles[i].remainingLifetime = 200f;
				
				//Hack because Unity's not reading the global UV map right - particle systems
				//don't work well with the dome.
				if (type == (uint)CloudType.CIRRUS /*drawn as a dome*/)
				{
					particles[i].axisOfRotation = Vector3.right;
					particles[i].rotation = -90f;
				}
				
				
				else if (_randomRotation == true)
				{ 
					particles[i].rotation = UnityEngine.Random.value * 360.0f;
				}
			}
			
			
			return particles;
		}
		
		/// <summary>
		/// Sets the bounds of our Particle System.  By default, particle systems
		/// are culled as if they comprise only one point (where they are placed in
		/// the scene) when not using an emitter.  Therefore, we need to set our bounds
		/// based on our cloud size, otherwise more and more of our cloud will get culled
		/// as we look at it.
		/// </summary>
		/// <param name="obj">
		/// A <see cref="GameObject"/> - needs to be a particle system
		/// </param>
		/// <param name="points">
		/// A <see cref="Vector3"/> - list of points in particle system
		/// </param>
		private void calculateBounds(ref GameObject obj, Vector3[] points)
		{
			//Set initial bounds - assume cloud points centered around 0,0,0
			Vector3 maxBounds = new Vector3(float.MinValue, float.MinValue, float.MinValue);
			
			//Loop through the points until we've found the max
			foreach (Vector3 pt in points)
			{
				if (pt.x > maxBounds.x)
				{
					maxBounds.x = pt.x;
				}
				
				if (pt.y > maxBounds.y)
				{
					maxBounds.y = pt.y;
				}
				
				if (pt.z > maxBounds.z)
				{
					maxBounds.z = pt.z;
				}
			}
			
			//Compute the bounds as absolute values - since they are calculated
			//from a 0,0,0 origin point, we have to create the bounds from our center 
			//point (the particle system's own origin), twice as large as these extents.
			maxBounds.x = Mathf.Abs(maxBounds.x);
			maxBounds.y = Mathf.Abs(maxBounds.y);
			maxBounds.z = Mathf.Abs(maxBounds.z);
			
			//Set the bounds
			MeshFilter meshFilter = obj.GetComponent<Renderer>().GetComponent<MeshFilter>();
			
			if (meshFilter != null)
			{
				meshFilter.sharedMesh.bounds = new Bounds(Vector3.zero, maxBounds * 2.0f);	
			}
		}
	}
}
