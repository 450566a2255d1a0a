/*
 * Plays a one-off explosion. The static GenerateExplosion overloads instantiate the explosion
 * prefab, tint its ring and particles, set its scale and start time, and play a sound. Update then
 * grows and fades the ring over maxLife seconds. Once life has run out, Update destroys the object
 * when 1.5 s have passed since start. SetUseUnscaledTime switches the clock to unscaled time and
 * removes the root ParticleSystem.
 */
using UnityEngine;

public class Explosion : MonoBehaviour {

    public float maxLife;
    public float maxSize;
    private float startTime = float.NegativeInfinity;
    private bool useUnscaledTime;

    public GameObject ringObject;

    private const float SELF_DESTRUCT_TIME = 1.5f;

    private const float maxAlpha = 0.5f;
    private const float startSize = 0;
    void Start() {
        ringObject.transform.localScale = Vector3.zero;
    }

    void Update() {
        float curTime;
        if (useUnscaledTime) {
            curTime = Time.unscaledTime;
        } else {
            curTime = Time.time;
        }

        float life = (maxLife - (curTime - startTime));
        if(life <= 0) {
            // With the default maxLife of 0.5, the ring is done at 0.5 s but the object is kept
            // until 1.5 s.
            if(curTime - startTime >= SELF_DESTRUCT_TIME) {
                Destroy(gameObject);
            }
            return;
        }
        
        float normalizeLife = life / maxLife; // from 1 to 0

        // log(1-x)/log(100)+1

        float mul = Mathf.Log(1 - normalizeLife) / Mathf.Log(100) + 1;

        // mul eases out with elapsed fraction e: log(e)/log(100) + 1 is 0 at e 0.01, 0.5 at 0.1,
        // 0.85 at 0.5 and 1 at the end. Before 1% it is negative, and Lerp clamps that to zero
        // size.
        ringObject.transform.localScale = Vector3.Lerp(new Vector3(startSize, startSize, startSize), new Vector3(maxSize, maxSize, maxSize), mul);
        
        SpriteRenderer renderer = ringObject.GetComponent<SpriteRenderer>();
        Color c = renderer.color;
        // Alpha stays capped at 0.5 until mul passes 0.5, about 10% into life, then falls to zero
        // at the end.
        c.a = Mathf.Min(maxAlpha, 1 - mul);
        renderer.color = c;
    }

    public void SetUseUnscaledTime() {
        startTime = Time.unscaledTime;
        useUnscaledTime = true;
        Destroy(GetComponent<ParticleSystem>());
    }

    void LateUpdate() {
    }

    public static Explosion GeneratePartExplosion(GameObject part) {
        PartBase partBase = part.GetComponent<PartBase>();

        Color solidColor = partBase.ColorSolid();
        float mass = partBase.GetMass();
        // Mass 0.25 or less gives 0.7 volume and 0.8 pitch; mass 1 or more gives full values. E.g.
        // mass 0.625 gives 0.85 and 0.9.
        float massFrac = Mathf.InverseLerp(0.25f, 1, mass);
        float volMul = Mathf.Lerp(0.7f, 1f, massFrac);
        float pitchMul = Mathf.Lerp(0.8f, 1f, massFrac);

        return GenerateExplosion(part.transform.position, 1, solidColor, solidColor, volMul, pitchMul, false);
    }

    public static Explosion GenerateExplosion(Vector2 pos, float size, Color color) {
        return GenerateExplosion(pos, size, color, color);
    }

    public static Explosion GenerateExplosion(Vector2 pos, float size, Color ringColor, Color particleColor) {
        return GenerateExplosion(pos, size, ringColor, particleColor, 1f);
    }

    public static Explosion GenerateExplosion(Vector2 pos, float size, Color ringColor, Color particleColor, float volume) {
        return GenerateExplosion(pos, size, ringColor, particleColor, volume, 1f, false);
    }

    public static Explosion GenerateExplosion(Vector2 pos, float size, Color ringColor, Color particleColor, float volume, float pitch, bool highBass = false) {
        GameObject explosionObject = GameObject.Instantiate(ResourceLoader.prefabExplosion, pos, Quaternion.identity);
        Explosion explosion = explosionObject.GetComponent<Explosion>();

        explosion.maxLife = 0.5f;
        explosion.maxSize = 1.5f;

        explosion.ringObject.GetComponent<SpriteRenderer>().color = ringColor;

        explosionObject.transform.localScale = new Vector3(size, size, size);

        // A scaled-time start; a later SetUseUnscaledTime call overrides it.
        explosion.startTime = Time.time;

        ParticleSystem[] systems = explosionObject.GetComponentsInChildren<ParticleSystem>();
        foreach (var system in systems) {
            // Particle alpha is fixed whatever alpha the passed color has.
            particleColor.a = 0.2745098f;
            Util.SetParticleSystemColor(system, particleColor);
        }
        
        Audio.Play(highBass ? Audio.clipBassExplosion : Audio.clipDeepPop, true, volume, pitch);

        return explosion;
    }
}
