/*
 * Spawns, scrolls, recycles and tints a strip of clouds for one parallax layer. Start scales the
 * speed by the layer's parallax factor and fills the strip in advance. A coroutine then adds a
 * cloud at random intervals, and Cleanup parks clouds that passed m_xEnd in a queue for reuse.
 * Clouds move together because Update translates only their shared container. Every
 * m_colorUpdateFrequency seconds, active clouds are tinted from gradients sampled at
 * TimeOfDay.halfDayTime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(ParallaxLayer))]
public class CloudBucket : MonoBehaviour {
    /// <summary>
    /// Extra distance filled beyond the strip width at start, so the far edge is covered.
    /// </summary>
    private const float WIDEST_CLOUD = 15.0f;
        
    public GameObject[] m_cloudPrefabs;
    public Gradient m_topColor;
    public Gradient m_bottomColor;
    public float m_height;
    public float m_speed;
    public float m_xStart;
    public float m_xEnd;
    public float m_minSpawnDelay = 0.10f;
    public float m_maxSpawnDelay = 2.00f;
    public float m_colorUpdateFrequency = 0.1f;
    public float m_nextColorUpdate;

    private List<Cloud> m_clouds = new List<Cloud>();
    private Queue<Cloud> m_inactiveClouds = new Queue<Cloud>();
    private Transform m_cloudContainer;

    private void Start()
    {
        m_nextColorUpdate = Time.timeSinceLevelLoad + m_colorUpdateFrequency;

        ParallaxLayer layer = gameObject.GetComponent<ParallaxLayer>();
        m_cloudContainer = transform.FindChild("container");
        // Example: a speed of 2 with a parallax factor of 0.25 becomes 1.5; a factor of 1 gives 0,
        // which stops both scrolling and spawning.
        m_speed = m_speed * (1.0f - layer.m_factor);

        // The fill covers the strip width plus WIDEST_CLOUD.
        float stripWidth = Mathf.Abs(m_xEnd - m_xStart);
        float x = 0.0f;
        float speed = m_speed;

        // With no speed, spacing uses a speed of 1 so the loop still advances and ends.
        if (speed <= 0.0001) speed = 1.0f;

        while (x < stripWidth + WIDEST_CLOUD)
        {
            // Gaps match what the spawn coroutine produces, a random delay times the speed; for
            // example, delays of 0.1 to 2 at speed 1.5 give gaps of 0.15 to 3 units.
            x += Random.Range(m_minSpawnDelay, m_maxSpawnDelay) * speed;
            AddCloud(x);
        }

        // A stopped layer keeps only the clouds placed above.
        if (m_speed >= 0.0001)
        {
            StartCoroutine(AddClouds());
        }
    }

    private IEnumerator AddClouds()
    {
        while (gameObject != null)
        {
            Cleanup();
            AddCloud();
            yield return new WaitForSeconds(Random.Range(m_minSpawnDelay, m_maxSpawnDelay));
        }
    }

    private void AddCloud(float xOffset = 0.0f)
    {
        Cloud cloud = null;
        if (m_inactiveClouds.Count == 0)
        {
            GameObject newCloud = Instantiate(m_cloudPrefabs[Random.Range(0, m_cloudPrefabs.Length)]) as GameObject;
            cloud = newCloud.GetComponent<Cloud>();
            m_clouds.Add(cloud);
        }
        else
        {
            cloud = m_inactiveClouds.Dequeue();
            cloud.gameObject.SetActive(true);
            cloud.gameObject.transform.parent = null;
        }

        // Parenting to this object first places the cloud relative to the bucket, ignoring how far
        // the container has moved. Re-parenting to the container then keeps that world position,
        // so new clouds always appear at m_xStart.
        cloud.gameObject.transform.parent = transform;
        cloud.gameObject.transform.localPosition = new Vector3(m_xStart + xOffset, Random.Range(0, m_height), 0.0f);
        cloud.gameObject.transform.parent = m_cloudContainer;
    }

    private void Cleanup()
    {
        // Clouds are compared in container-local x, so m_xEnd is shifted by how far the container
        // has moved.
        float boundPos = m_xEnd - m_cloudContainer.localPosition.x;
        foreach (Cloud cloud in m_clouds)
        {
            // The activeSelf check keeps a parked cloud from being queued twice.
            if (cloud.gameObject.transform.localPosition.x > boundPos && cloud.gameObject.activeSelf)
            {
                cloud.gameObject.SetActive(false);
                m_inactiveClouds.Enqueue(cloud);
            }
        }
    }

    private void Update()
    {
        if (m_nextColorUpdate <= Time.timeSinceLevelLoad)
        {
            Color topColor = m_topColor.Evaluate(TimeOfDay.halfDayTime);
            Color bottomColor = m_bottomColor.Evaluate(TimeOfDay.halfDayTime);

            foreach (Cloud cloud in m_clouds)
            {
                if (cloud.gameObject.activeSelf)
                {
                    cloud.SetColor(topColor, bottomColor);
                }
            }

            m_nextColorUpdate = Time.timeSinceLevelLoad + m_colorUpdateFrequency;
        }

        // Only the container moves; the clouds keep fixed local positions inside it.
        m_cloudContainer.Translate(Time.deltaTime * m_speed, 0, 0);
    }
}
