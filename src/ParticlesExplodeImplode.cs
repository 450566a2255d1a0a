using UnityEngine;

// This needs to be placed on an object that has a Particle System
[RequireComponent(typeof(ParticleSystem))] 
public class ParticlesExplodeImplode : MonoBehaviour {

    private ParticleSystem ps;
    private ParticleSystem.Particle[] particles;

    void Start() {
        particles = new ParticleSystem.Particle[GetComponent<ParticleSystem>().main.maxParticles];
    }

    void LateUpdate() {

        float dT = Time.deltaTime;

        InitializeIfNeeded();

        // GetParticles is allocation free because we reuse the particles buffer between updates
        ParticleSystem p = GetComponent<ParticleSystem>();
        int numParticlesAlive = p.GetParticles(particles);
        float dv = dT / p.main.startLifetimeMultiplier * p.main.startSpeedMultiplier * 2;

        // Change only the particles that are alive
        for (int i = 0; i < numParticlesAlive; i++) {

            var dir = particles[i].position.normalized;
            particles[i].velocity -= dir * dv;
        }

        // Apply the particle changes to the Particle System
        p.SetParticles(particles, numParticlesAlive);

        // Expand (But this is kind of hard to look at)
        var zTurn = 90;
        var rot = transform.eulerAngles;
        rot.z -= zTurn * dT;
        transform.eulerAngles = rot;
    }

    void InitializeIfNeeded() {

        if (ps == null)
            ps = GetComponent<ParticleSystem>();

        if (particles == null || particles.Length != ps.main.maxParticles)
            particles = new ParticleSystem.Particle[ps.main.maxParticles];
    }
}
