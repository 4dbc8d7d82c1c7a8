/*
 * Loads a particle-system prefab from Resources and instantiates it so a cloud gets a
 * ParticleSystem whose capacity matches its point count. initialize must run before any generate
 * call, because it stores the prefab and the rotation choice. The generate methods only size and
 * configure the system. populateCloudParticleSystem later writes the points into live particles.
 * _particleSize is overwritten by each generate call and read when particles are filled, so it
 * holds the size from the most recent generate call.
 */
using System;
using UnityEngine;

namespace BlueSkies
{
public class CloudParticleSystemGenerator : ICloudParticleSystemGenerator
{ 
  private UnityEngine.Object _particleSystemPrefab;
  private Boolean            _randomRotation;
  /// <summary>
  /// Used until a generate call sets it from the puff size or from an argument.
  /// </summary>
  private float              _particleSize = 1.0f;
  
  public CloudParticleSystemGenerator()
  {
  }
  
  public void initialize(string particlePrefab, Boolean randomizeRotation = true )
  {
    // A missing prefab is logged, not thrown, so later Instantiate calls receive a null prefab.
    _particleSystemPrefab = Resources.Load(particlePrefab);
    _randomRotation       = randomizeRotation;
    
    if ( _particleSystemPrefab == null ) 
  	{
  		Debug.LogError("Failed to load ParticleSystem Prefab '" + particlePrefab + "'");
  	}

  }
  
  /// <summary>
  /// Null or empty input returns silently, with no change to the cloud. Only the number of points
  /// is used here; the positions are written later by populateCloudParticleSystem.
  /// </summary>
  public void generateCloudParticleSystem(ref ICloud cloud, Vector3[] points)
	{
		if ( (cloud == null) || (points == null || points.Length == 0 ) )
		{
			return;
		}
		
		// The puff size is a UInt32 widened to float, so particle sizes are whole numbers.
		_particleSize       = cloud.CloudDescriptor.PuffSize;

    GameObject psObject   = null;

		psObject = UnityEngine.Object.Instantiate(_particleSystemPrefab, cloud.Position, Quaternion.identity) as GameObject;

		if (psObject != null)
		{
			configureCloudParticleSystem(ref psObject, (UInt32)points.Length );
		}

		// Any existing cloud object is destroyed before the new one is assigned, so the cloud
		// never holds two systems. The cloud is then parented through setParentage.
		if ( cloud.GameObject != null )
		{
		  cloud.destroyCloud();
		}
		
		cloud.GameObject    = psObject;
    cloud.setParentage();		
  }
  
  /// <summary>
  /// Unlike the cloud overload, this one throws on empty points. It reuses obj when one is given
  /// and instantiates at the world origin only when obj is null.
  /// </summary>
  public void generateCloudParticleSystem( ref GameObject obj, Vector3[] points, UInt32 type, float particleSize)
  {
    if ( points == null || points.Length == 0 ) 
		{
			throw new BlueSkiesException( "Invalid Parameters for Particle System Generation" );
		}

		if ( obj == null )
		{
		  obj = UnityEngine.Object.Instantiate(_particleSystemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		}
		
	  _particleSize       = particleSize;

		configureCloudParticleSystem( ref obj, (UInt32)points.Length );
  }
  
  public GameObject generateCloudParticleSystem(Vector3[] points, float particleSize)
  {
    if ( points == null || points.Length == 0 ) 
		{
			throw new BlueSkiesException( "Invalid Parameters for Particle System Generation" );
		}

    // Instantiating here means the overload receives a non-null object and skips its own
    // Instantiate.
    GameObject ps =  UnityEngine.Object.Instantiate(_particleSystemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
    
    generateCloudParticleSystem(ref ps, points, 0, particleSize);
    
    return ps;
  }
  
  /// <summary>
  /// Same rules as the CloudManager copy: it needs a length that is a multiple of 3, returns null
  /// otherwise, and turns an empty array into an empty result.
  /// </summary>
  public static Vector3[] componentsToPoints(float[] components)
	{
	  Vector3[] points = null;
	  
		if ( components != null && (components.Length % 3 == 0 ) )
		{
			points = new Vector3[ components.Length / 3 ];

			for ( int i = 0; i < components.Length; i += 3 )
			{
				points[ i / 3 ] = new Vector3(components[ i     ],
                                      components[ i + 1 ],
                                      components[ i + 2 ]);
			}
		}
		
		return points;
	}
	
	
	/// <summary>
	/// Adds a ParticleSystem when the object has none. The very long lifetime, together with zero
	/// speed and zero gravity, keeps particles where they are placed. Capacity and emission rate
	/// both equal the point count.
	/// </summary>
	private void configureCloudParticleSystem(ref GameObject obj, UInt32 numParticles)
	{
		ParticleSystem particleSystem = obj.GetComponent<ParticleSystem>();

		if ( particleSystem == null )
		{
			obj.AddComponent<ParticleSystem>();
			particleSystem            = obj.GetComponent<ParticleSystem>();
		}
		
		particleSystem.maxParticles           = (Int32)numParticles;
		particleSystem.startLifetime          = 1000000.0f;
		particleSystem.startSpeed             = 0.0f;
		particleSystem.startRotation          = 0.0f;
		particleSystem.gravityModifier        = 0.0f;
		
    // EmissionModule is a struct, but assigning its properties writes through to the particle
    // system.
    ParticleSystem.EmissionModule emission = particleSystem.emission;
    
    ParticleSystem.MinMaxCurve    curve     = new ParticleSystem.MinMaxCurve();
    
    curve.constantMax = numParticles;
    
    emission.rate  = curve;
	}
	
	
	/// <summary>
	/// Reads up to points.Length live particles and then rewrites their position, size, color and
	/// lifetime from the points. It returns false for missing input, or when the last slot shows
	/// the system has not yet emitted that many particles.
	/// </summary>
	public Boolean populateCloudParticleSystem(ref GameObject obj, Vector3[] points, UInt32 type)
	{
		if ( points == null || points.Length == 0 || obj == null )
		{
			return false;
		}

		ParticleSystem.Particle[] particles   = new ParticleSystem.Particle[ points.Length ];

		obj.GetComponent<ParticleSystem>().GetParticles(particles);

		if ( particles != null )
		{
		  // Slots that GetParticles did not fill keep a default Particle with zero alpha, so a
		  // nonzero alpha in the last slot is taken to mean the array is full.
		  if ( particles[ particles.Length - 1 ].startColor.a != 0 )
		  {
  			for ( int i = 0; i < particles.Length; ++i )
  			{
  				particles[ i ].position           = points[ i ];
  				particles[ i ].startSize          = _particleSize;
  				particles[ i ].startColor         = new Color32( 255, 255, 255, 255 );
  				// Remaining lifetime is set far above the 100-second start lifetime, so particles
  				// do not expire while the cloud exists.
  				particles[ i ].remainingLifetime  = 1000000.0f;
  				particles[ i ].startLifetime      = 100.0f;
  				
  				if ( _randomRotation == true )
  				{
  					particles[ i ].rotation       = UnityEngine.Random.value * 360;
  				}
  			}
  			
  			obj.GetComponent<ParticleSystem>().SetParticles(particles, particles.Length);
  			
  			return true;
  		}
  		else 
  		{
  		  return false;
  		}
		}
		else 
		{
		  return false;
		}
	}
	
	
	/// <summary>
	/// Builds particles from scratch without reading a ParticleSystem. Each particle gets a start
	/// lifetime of 100 and a remaining lifetime of 100 × 2 = 200.
	/// </summary>
	private ParticleSystem.Particle[] generateCloudParticles(Vector3[] points, UInt32 type)
	{
		if ( points == null || points.Length == 0 )
		{
			return null;
		}
		
		ParticleSystem.Particle[] particles = new ParticleSystem.Particle[ points.Length ];

    for (UInt32 i = 0; i < particles.Length ; ++i )
    {
			particles[ i ]                  = new ParticleSystem.Particle();
			particles[ i ].position         = points[ i ];
			particles[ i ].startSize        = _particleSize;
			particles[ i ].startColor       = new Color32( 255, 255, 255, 255 );
			particles[ i ].startLifetime    = 100.0f;
			particles[ i ].remainingLifetime= particles[ i ].startLifetime * 2.0f;

			if ( _randomRotation == true )
			{
				particles[ i ].rotation       = UnityEngine.Random.value * 360;
			}
		}
		
		return particles;
  }
}
}
