/*
 * Gives clouds a GameObject with the legacy ParticleEmitter component and places one particle per
 * point straight away. Each generate call instantiates the prefab or reuses a given object,
 * configures the emitter for the point count, sets mesh bounds from the points and writes the
 * particles. Invalid points throw BlueSkiesException instead of returning. initialize must run
 * first to load the prefab and set the rotation choice.
 */
using System;
using UnityEngine;

namespace BlueSkies
{
public class ParticleEmitterGenerator
{ 
  private UnityEngine.Object _particleEmitterPrefab;
  private Boolean            _randomRotation;
  private float              _particleSize = 1.0f;
  
  public ParticleEmitterGenerator()
  {
  }
  
  public void initialize(string particlePrefab, Boolean randomizeRotation = true )
  {
    _particleEmitterPrefab = Resources.Load(particlePrefab);
    _randomRotation        = randomizeRotation;
    
    if ( _particleEmitterPrefab == null ) 
  	{
  		Debug.LogError("Failed to load ParticleEmitter Prefab '" + particlePrefab + "'");
  	}
  }
  
  /// <summary>
  /// Throws on a null cloud or on empty points. Configuring and populating are skipped if the
  /// instantiated object is null, but the cloud still receives that object.
  /// </summary>
  public void generateParticleEmitter(ref ICloud cloud, Vector3[] points)
	{
		if ( (cloud == null) || (points == null || points.Length == 0 ) )
		{
			throw new BlueSkiesException( "Invalid Parameters for Particle System Generation" );
		}

		_particleSize       = cloud.CloudDescriptor.PuffSize;

		GameObject psObject = UnityEngine.Object.Instantiate(_particleEmitterPrefab, cloud.Position, Quaternion.identity) as GameObject;
		
		if (psObject != null)
		{
			configureParticleEmitter(ref psObject, (UInt32)points.Length );
			
			populateParticleEmitter( ref psObject, points, cloud.CloudDescriptor.Type );
		}

		// Any existing cloud object is destroyed before the new emitter object is assigned and
		// parented.
		if ( cloud.GameObject != null )
		{
		  cloud.destroyCloud();
		}

		cloud.GameObject    = psObject;
    cloud.setParentage();		
  }
  
  /// <summary>
  /// Reuses obj when one is given. It also updates _particleSize before populating, so the
  /// particles take the size passed in.
  /// </summary>
  public void generateParticleEmitter( ref GameObject obj, Vector3[] points, UInt32 type, float particleSize)
  {
    if ( points == null || points.Length == 0 ) 
		{
			throw new BlueSkiesException( "Invalid Parameters for Particle Emitter Generation" );
		}

		if ( obj == null )
		{
		  obj = UnityEngine.Object.Instantiate(_particleEmitterPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		}
		
	  _particleSize       = particleSize;

		configureParticleEmitter( ref obj, (UInt32)points.Length );
		
		populateParticleEmitter( ref obj, points, type );
  }
  
  
  public GameObject generateParticleEmitter(Vector3[] points, float particleSize)
  {
    if ( points == null || points.Length == 0 ) 
		{
			throw new BlueSkiesException( "Invalid Parameters for Particle Emitter Generation" );
		}

    // Instantiating here means the overload receives a non-null object and does not instantiate a
    // second one.
    GameObject emitter =  UnityEngine.Object.Instantiate(_particleEmitterPrefab, Vector3.zero, Quaternion.identity) as GameObject;
    
    generateParticleEmitter(ref emitter, points, 0, particleSize);
    
    return emitter;
  }
  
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
	/// Adds a ParticleEmitter when the object has none, then enables emission with maximum emission
	/// and velocity scale both set to the point count.
	/// </summary>
	private void configureParticleEmitter(ref GameObject obj, UInt32 numParticles)
	{
		ParticleEmitter particleEmitter = obj.GetComponent<ParticleEmitter>();

		if ( particleEmitter == null )
		{
			obj.AddComponent<ParticleEmitter>();
			particleEmitter               = obj.GetComponent<ParticleEmitter>();
		}
		
		obj.GetComponent<ParticleEmitter>().enabled             = true;

		// set the number of clouds in the emitter
		obj.GetComponent<ParticleEmitter>().emit                  = true;
		obj.GetComponent<ParticleEmitter>().maxEmission           = numParticles;
		obj.GetComponent<ParticleEmitter>().emitterVelocityScale  = numParticles;
	}
	
	
	private void populateParticleEmitter(ref GameObject obj, Vector3[] points, UInt32 type)
	{
		if ( points == null || points.Length == 0 || obj == null )
		{
			return;
		}

    // Bounds are set before the particles are assigned. Both steps read the same points.
    calculateBounds(ref obj, points);
    
		Particle[] particles                  = generateParticles( points, type );

		if( particles != null )
		{
			obj.GetComponent<ParticleEmitter>().particles = particles;
		}
	}
	
	
	/// <summary>
	/// Creates one white particle per point at the point's position, sized by _particleSize, with a
	/// random rotation from 0 to 360 degrees when rotation is enabled.
	/// </summary>
	private Particle[] generateParticles(Vector3[] points, UInt32 type)
	{
		if ( points == null || points.Length == 0 )
		{
			return null;
		}

		Particle[] particles = new Particle[ points.Length ];

    for (UInt32 i = 0; i < particles.Length ; ++i )
    {
			particles[ i ]                  = new Particle();
			particles[ i ].position         = points[ i ];
			particles[ i ].size             = _particleSize;
			particles[ i ].color            = new Color32( 255, 255, 255, 255 );

			if ( _randomRotation == true )
			{
				particles[ i ].rotation         = UnityEngine.Random.value * 360;
			}
		}
		
		return particles;
  }
	
	/// <summary>
	/// Takes the per-axis maximum of the points, then its absolute value. For example, the points
	/// (-3,2,5) and (1,-4,2) give (1,2,5). A single point (-3,-1,-2) gives (3,1,2). Starting at
	/// Single.MinValue lets the first point set every axis.
	/// </summary>
	private void calculateBounds(ref GameObject obj, Vector3[] points)
	{
	  Vector3 dimensions = new Vector3(Single.MinValue, Single.MinValue, Single.MinValue);
	
    foreach (Vector3 point in points)
    {
      if (point.x > dimensions.x)
      {
        dimensions.x = point.x;
      }
      if (point.y > dimensions.y)
      {
        dimensions.y = point.y;
      }
      if (point.z > dimensions.z)
      {
        dimensions.z = point.z;
      }
    }
      
    dimensions.x = Mathf.Abs(dimensions.x);
    dimensions.y = Mathf.Abs(dimensions.y);
    dimensions.z = Mathf.Abs(dimensions.z);
    
    // The mesh bounds are centred on the object's position, with the size computed above. Nothing
    // changes when no MeshFilter is found.
    MeshFilter f = obj.GetComponent<Renderer>().GetComponent<MeshFilter>();
    
    if ( f != null )
    {
      f.sharedMesh.bounds = new Bounds( obj.transform.position, dimensions );
    }
  }
}
}
