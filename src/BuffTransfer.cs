/*
 * Animates a buff's sprite flying from the pickup point to the target part, growing and fading on
 * the way, and applies the buff once near the end. Initialize must come before the first Update to
 * set the sprite, target and size range. Start records the origin and start time, and the particle
 * system's start lifetime sets the whole duration.
 */
using UnityEngine;

public class BuffTransfer : MonoBehaviour
{

	const float SIZE_MUL = 4f;

	Buff buff;
    GameObject spriteGameObject;
    PartBase targetPart;

    Vector3 minSize;
    Vector3 maxSize;

    Vector3 origin;

    bool applied;

    float spawnTime;

    public void Initialize(Buff buff, PartBase target)
    {
		GameObject spriteGameObject = buff.spriteGameObject;
		this.buff = buff;
        this.spriteGameObject = spriteGameObject;
        this.targetPart = target;

        minSize = spriteGameObject.transform.lossyScale;
        // Grows x and y fourfold but keeps z.
        maxSize = minSize * SIZE_MUL;
        maxSize.z = minSize.z;

    }

    // Use this for initialization
    void Start()
    {
        spawnTime = Time.time;
        origin = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        if (spriteGameObject == null || targetPart == null)
        {
            Debug.Log("Missing variables!: " + spriteGameObject + ", " + targetPart);
            return;
        }

		// Animate

		float elapsedTime = Time.time - spawnTime;

		// Note: ParticleSystem is not added as a required component for Buff. Therefore, any buffs that aren't partnered with a ParticleSystem are sadly out of luck.
		ParticleSystem particleSystem = GetComponent<ParticleSystem>();
		float fadeTime = particleSystem.main.startLifetimeMultiplier;

		// Example with a 1 s lifetime: at 0.4 s the fraction is 1, so alpha reaches 0 and scale is
		// minSize plus about 0.69 (ln 2) of the growth; by 1 s the log factor is about 1.25, past
		// maxSize, because LerpUnclamped doesn't stop at 1.
		float elapsedFraction = (elapsedTime / fadeTime) * 2.5f;
		float elapsedFractionLogged = Mathf.Log(elapsedFraction + 1f);

		Vector3 newSize = Vector3.LerpUnclamped(minSize, maxSize, elapsedFractionLogged);
		spriteGameObject.transform.localScale = newSize;

		SpriteRenderer spriteRenderer = spriteGameObject.GetComponent<SpriteRenderer>();
		Color tempColor = spriteRenderer.color;
		tempColor.a = Mathf.Clamp01(1f - elapsedFraction);
		spriteRenderer.color = tempColor;

		// Follow player

		float moveFraction = elapsedTime / fadeTime;

		Vector3 targetPos = targetPart.GetComponent<Collider2D>().bounds.center;
		targetPos.z = origin.z;

		// Moves linearly and reaches the part's collider center when the lifetime ends; the target
		// is re-read each frame, so a moving part is followed.
		Vector3 newPos = Vector3.Lerp(origin, targetPos, moveFraction);
		transform.position = newPos;

		// Applies once, 0.08 s before the end, while this object still exists; applied blocks
		// repeats.
		if (elapsedTime > fadeTime - .08f && !applied)
		{
			applied = true;
			buff.Apply(targetPart);
		}

        if (elapsedTime > GetComponent<ParticleSystem>().main.startLifetimeMultiplier)
            Destroy(gameObject);
    }
}
