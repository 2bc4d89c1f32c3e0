using UnityEngine;

// This class shows a puff of smoke particles (and plays a sound) when something is removed from the game.
public class SmokeParticles : MonoBehaviour {

    protected static SmokeParticles  s_instance;    // Singleton instance of the SmokeParticles class.
    private bool m_playedEffectThisFrame = false;   // Used to make sure we only ever play the sound once per frame.
    
    public int m_deathEffectCount = 20; // Number of particles to emit

    void Awake()
    {
        s_instance = this;
    }

    void Update()
    {
        // Reset this boolean so we can play a sound again next frame.
        m_playedEffectThisFrame = false;
    }

    public static void DeathEffect(Vector3 position, float radius, bool playAudio = true)
    {
        if (s_instance)
        {
            s_instance.OnDeathEffect(position, radius, playAudio);
        }
    }

    void OnDeathEffect(Vector3 pos, float rad, bool playAudio = true)
    {
        // Play a poof if this is our first time this frame.
        if (playAudio && !m_playedEffectThisFrame)
        {
            AudioController.PlaySoundEffectAtLocation(pos, "Poof");
            m_playedEffectThisFrame = true;
        }

        Vector3 random  = Vector3.zero;
        Vector3 offset  = pos;
        Vector3 force   = Vector3.zero;

        // Loop over each of our particles and emit some smoke. Having random particle effects looks more natural.
        for (int i = 0; i < m_deathEffectCount; i ++)
        {
            random      = Random.insideUnitSphere;
            offset      = pos + random * rad;
            offset.z    = 0.0f;

            force.x     = 2.0f * random.x;
            force.y     = 2.0f * random.y;
            particleSystem.Emit(offset, force, 2.0f, 0.75f, Color.white);
        }
    }

}
