using UnityEngine;
using System.Collections.Generic;

public class Spawner : MonoBehaviour
{
	public string m_name 		= "default";	// how we look up this spawner
	public int m_maxSpawns 		= 80;			// maximum number of projectiles on screen at once
	public float m_spawnFrequency = 1.0f;		// seconds between spawns
    public float m_startDelay   = 0.0f;         // seconds to wait before starting to spawn
	public float m_spawnAngle;            		// what angle we are spawning at
	public float m_spawnSpeed;                  // What velocity we are spawning at; is in polar coordinates, and is converted to cartesian in UpdateVelocity()
	public Object m_spawnPrefab;				// what we are spawning from
	public Transform[] m_spawnTransforms;       // where to spawn at
    public Vector3 m_spawnScale = Vector3.one;  // what size we should be
    protected float m_spawnMass = 1f;           // what mass to give the instances of the prefab we spawn
	protected float m_nextSpawnTime;			// when to spawn the next projectile
	protected GameObject[] m_spawns;			// the actual projectiles that are spawning
    protected int m_nextSpawn;                  // next spawn index
    protected Vector2 m_spawnVelocity;          // cartesian coordinates of what velocity the projectiles spawn at
	protected List<GameObject> m_manualSpawns = new List<GameObject>();  // prefabs that are spawned manually e.g. for menu
    public string m_spawnSound;               // What sound to play when we spawn
    protected bool m_flipXVelocity = true;		// if velocity vector should be mirrored on x

    // Use this for initialization
    protected virtual void Awake()
    {                                   
        if(m_spawnTransforms.Length == 0)
        {
            m_spawnTransforms = new Transform[]{this.transform};
        }
		// create the spawns
		m_spawns = new GameObject[m_maxSpawns];
		Init();
    }
	
	protected void Init()
	{
		for( int index = 0; index < m_maxSpawns; index++ )
		{
            m_spawns[index] = (GameObject)Instantiate(m_spawnPrefab);
			m_spawns[index].SetActive(false);
		}
        
        UpdateVelocity();

        m_nextSpawnTime = Time.timeSinceLevelLoad + m_startDelay;  // you get a lovely Unity error if you don't do this at first
        
        if( m_spawnSound != null && m_spawnSound != string.Empty )
        {
            AudioSource spawnSound = AudioController.AttachSoundToObject(gameObject, m_spawnSound);
            spawnSound.loop = false;
            spawnSound.Pause();
        }
	}
	
	public void Reset()
	{
		// hide all pooled spawns
		for( int index = 0; index < m_maxSpawns; index++ )
			m_spawns[index].SetActive(false);
		
		// destroy all manual spawns
		for( int spawn = 0; spawn < m_manualSpawns.Count; spawn++ )
			Destroy(m_manualSpawns[spawn]);
		
		// start next spawn the same time next round
		m_manualSpawns = new List<GameObject>();
        m_nextSpawnTime = Time.timeSinceLevelLoad + m_spawnFrequency;
	}

    // Spawn everything that is due, called at a fixed timestep
    protected virtual void FixedUpdate()
	{
		while( m_nextSpawnTime <= Time.timeSinceLevelLoad )
        {
            foreach(Transform spawnerT in m_spawnTransforms)
            {
    			GameObject nextSpawn = m_spawns[m_nextSpawn];
                Spawn(nextSpawn, spawnerT);

                // Find the next active spawn, wrapping around. This isn't totally robust.
                ++m_nextSpawn;
                if (m_nextSpawn >= m_maxSpawns)
                    m_nextSpawn = 0;
            }
            m_nextSpawnTime += m_spawnFrequency;
        }

	}
	
	protected virtual void Spawn(GameObject ball, Transform spawnTransform = null, bool manualShot = false)
	{
        if (spawnTransform == null)
        {
            spawnTransform = transform;
        }

		float spawnTimeOffset = Time.timeSinceLevelLoad - m_nextSpawnTime;
		ball.SetActive(false);
		ball.SetActive(true);
		ball.collider2D.enabled = true;
		Vector2 velocity = spawnTransform.rotation * m_spawnVelocity;
		ball.rigidbody2D.velocity = velocity;

        if( manualShot )
        {
            ball.transform.position = new Vector3(spawnTransform.position.x, spawnTransform.position.y, ball.transform.localPosition.z);
            m_manualSpawns.Add(ball);
            if( m_spawnScale.x >= 1.0f )
                ball.transform.localScale = m_spawnScale;
            else
                ball.transform.localScale = Vector3.one;
        }
        else
        {
            ball.transform.position = new Vector3(spawnTransform.position.x + velocity.x * spawnTimeOffset,
                 spawnTransform.position.y + velocity.y * spawnTimeOffset,
                                                  ball.transform.localPosition.z);
            ball.transform.localScale = m_spawnScale;
        }

        ball.transform.rotation = spawnTransform.rotation;
        ball.rigidbody2D.mass = m_spawnMass;

        if (spawnTransform.gameObject != null && !spawnTransform.gameObject.activeSelf)
        {
            spawnTransform.gameObject.SetActive(true);
        }

        if (m_spawnSound != null && m_spawnSound != string.Empty)
        {
            AudioController.PlaySoundEffectAtLocation(spawnTransform.position, m_spawnSound);
        }
	}

	public virtual void SpawnManual(GameObject prefab)
	{
        foreach (Transform spawnerT in m_spawnTransforms)
        {
            GameObject ball = (GameObject)Instantiate(prefab);
            Spawn(ball, spawnerT, true);
        }
	}

    public virtual void UpdateVelocity()
    {                                        
        m_spawnVelocity.x = m_spawnSpeed * Mathf.Cos(m_spawnAngle);
        if (m_flipXVelocity)
        m_spawnVelocity.x = -m_spawnVelocity.x;
        m_spawnVelocity.y = m_spawnSpeed * Mathf.Sin(m_spawnAngle);
    }

    protected virtual void OnDestroy()
    {           
		// cleanup
		for( int index = 0; index < m_maxSpawns; index++ )
		{
			Destroy(m_spawns[index]);
		}
	}
}
