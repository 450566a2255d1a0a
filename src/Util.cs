/*
 * Static helpers shared by the game: modulo and angle wrapping, noise and hit-flash colouring,
 * trigger toggling, rotation control, rigidbody setup and delayed actions in real time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Util {
    
    public static int Mod(int a, int b)
    {
        // a % b lies strictly between -|b| and |b|, so adding |b| makes the sum non-negative
        // without changing it modulo b. For a -3 and b 10: (-3 + 10) % 10 = 7.
        return (a%b + Mathf.Abs(b))%b;
    }

    public static int Sign(float x)
    {
        if (x == 0)
            return 0;
        if (x > 0)
            return 1;
        return -1;
    }

    public static float Mod(float a, float b)
    {
        // Floored modulo, so the result takes the sign of b: Mod(-30, 360) = -30 + 360 = 330.
        return a - b * Mathf.Floor(a / b);
    }
    public static Vector2 ModVec(Vector2 a, Vector2 b)
    {
        return new Vector2(Mod(a.x, b.x), Mod(a.y, b.y));
    }
    public static Vector3 ModVec(Vector3 a, Vector3 b)
    {
        return new Vector3(Mod(a.x, b.x), Mod(a.y, b.y), Mod(a.z, b.z));
    }

    public static float FixEulerAng(float ang) // makes angle between -180 and 180
    {
        // 270 becomes Mod(450, 360) - 180 = -90. 180 maps to -180, so the range is [-180, 180).
        return Mod(ang + 180, 360) - 180;
    }

    public static void SetParticleSystemColor(ParticleSystem ps, Color color)
    {
        // main is a struct, but its setters write through to the particle system, so setting the
        // copy is enough.
        var main = ps.main;
        main.startColor = color;
    }

    public static float Perlin1D(float x, int seed)
    {
        seed = Mod(seed, 10000);

        float seedf = seed * Mathf.PI;

        return Mathf.PerlinNoise(x + seedf, x * 0.5f + seedf);
    }

    static readonly Color hurtColor = new Color(1, 0.2f, 0.2f, 1);

    public static Color GenerateEntityColor(Color baseColor, float healthFraction, float lastDamagedTime)
    {
        float timeSinceDamage = Time.time - lastDamagedTime;
        // The flash fades linearly over 0.2 s after damage; 0.1 s after damage, hurtPercent is
        // 0.5.
        float hurtPercent = Mathf.Max(0, 1-timeSinceDamage*5);

        var color = Color.Lerp(baseColor, hurtColor, hurtPercent);

        healthFraction *= healthFraction;

        // With health squared as h, alpha is 0.2 plus a random value between h² and h + 0.2,
        // capped at 1, so it flickers on each call. Health 0.5 gives 0.26 to 0.65; full health
        // always gives 1.
        float alpha = 0.2f + Random.Range(healthFraction * healthFraction, healthFraction + 0.2f);
        if (alpha > 1) alpha = 1;

        color.a = alpha;

        return color;
    }

    public static Dictionary<Collider2D, bool> DisableAllTriggers(GameObject gameObject)
    {
        var result = new Dictionary<Collider2D, bool>();
        var colliders = gameObject.GetComponentsInChildren<Collider2D>();
        foreach (var collider in colliders)
        {
            if (collider.isTrigger)
            {
                // Keeps each trigger's earlier enabled state, so ReEnableAllTriggers restores it
                // instead of turning everything on.
                result.Add(collider, collider.enabled);
                collider.enabled = false;
            }
        }
        return result;
    }
    public static void ReEnableAllTriggers(Dictionary<Collider2D, bool> enabled)
    {
        foreach (var kv in enabled)
        {
            kv.Key.enabled = kv.Value;
        }
    }

    public static void TorqueTo(Rigidbody2D rb, float ang, float deltaP, float deltaD)
    {
        var diff = ang - rb.rotation;
        diff = FixEulerAng(diff);

        var currentAV = rb.angularVelocity;

        // A proportional step toward the wrapped angle difference, followed by damping of the new
        // velocity. With diff 10°, velocity 0 and both deltas 0.02: 20, minus 25%, gives 15.
        float avToUse = currentAV + diff*100*deltaP;
        avToUse -= avToUse * 12.5f*deltaD;

        rb.angularVelocity = avToUse;
    }

    public static void TorqueTo(Rigidbody2D rb, float ang, float delta)
    {
        TorqueTo(rb, ang, delta, delta);
    }

    public static T PickRandomly<T>(T[] a)
    {
        // Integer Random.Range excludes the maximum, so the index is valid for any non-empty
        // array.
        var i = Random.Range(0, a.Length);
        return a[i];
    }

    public static void AddRigRigidbody2D(GameObject rig)
    {
        // The physics material and drag come from the ship prefab's body. The mass comes from a
        // PartBase on the rig when one is present.
        Rigidbody2D prefabBody = ResourceLoader.prefabShip.GetComponent<Rigidbody2D>();
        Rigidbody2D body = rig.AddComponent<Rigidbody2D>();
        
        body.sharedMaterial = prefabBody.sharedMaterial;
        body.drag = prefabBody.drag;
        body.angularDrag = prefabBody.angularDrag;

        if (body.GetComponent<PartBase>() != null)
            body.mass = body.GetComponent<PartBase>().GetMass() * 1f;
    }

    public static int ClampInt(int x, int min, int max)
    {
        if (x > max)
            return max;
        if (x < min)
            return min;
        return x;
    }

    public static void DelayedAction(float delay, System.Action action)
    {
        // Runs as a coroutine on Main.instanceCode, so the caller does not need to stay active.
        Main.instanceCode.StartCoroutine(DelayedActionEnumerator(delay, action));
    }

    static IEnumerator DelayedActionEnumerator(float delay, System.Action action)
    {
        yield return WaitForRealSeconds(delay);
        action.Invoke();
    }

    static IEnumerator WaitForRealSeconds(float time)
    {
        float start = Time.realtimeSinceStartup;

        // Polls once per frame against realtimeSinceStartup, ignoring timeScale. The action runs
        // on the first frame after the delay has passed.
        while (Time.realtimeSinceStartup < start + time)
        {
            yield return null;
        }
    }
}
