using UnityEngine;

// This class shows a burst of explosion particles where something blows up; its callers play the sound.
public class ExplosionEffect : MonoBehaviour
{
    protected static ExplosionEffect s_instance;

    public int m_particleCount = 30;
    public float m_speed = 4.0f;

    void Awake()
    {
        s_instance = this;
    }

    public static void DeathEffect(Vector3 position)
    {
        if (s_instance)
        {
            s_instance.OnDeathEffect(position);
        }
    }

    void OnDeathEffect(Vector3 pos)
    {
        pos.z = 0.0f;

        for (int i = 0; i < m_particleCount; i++)
        {
            Vector3 force = Random.insideUnitSphere * m_speed;
            force.z = 0.0f;
            particleSystem.Emit(pos, force, 1.5f, 0.5f, Color.white);
        }
    }
}
