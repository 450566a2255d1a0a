/*
 * Teaches the player to attach parts. Each physics step FindPart keeps or chooses a nearby loose
 * part, and while fewer than two parts have been connected this game, a single drag tip animates
 * from that part to the player's ship; the tip is destroyed when no part qualifies. The static Add
 * helpers build drag, touch and UI-touch tips from prefabs with a repeat count and animation
 * length; UI tips go under the container copied in Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

// Shows tips to the player which explain the game's mechanics.
// Placed on Main.
public class Guide : MonoBehaviour
{
	public GameObject tipsUIContainer;
	/// <summary>
	/// Static copy of tipsUIContainer so the static AddTipUI can reach it; null until Start has
	/// run.
	/// </summary>
	public static GameObject tipsUIContainerS;
	/// <summary>
	/// Shared across instances; holds the part currently shown in the drag tip.
	/// </summary>
	static PartBase part;
	TipDrag tip;

	static Tip AddTip(int reps, float duration, GameObject prefab)
	{
		float startZ = -3f; // magic number that doesn't affect the depth of tips' Tip script but nonetheless looks better than any other number tried

		GameObject newTipInst = Instantiate(prefab, new Vector3(0, 0, startZ), Quaternion.identity);
		// The prefab must carry the Tip subtype the caller casts to, or the cast throws
		// InvalidCastException.
		Tip tip = newTipInst.GetComponent<Tip>();
		tip.repsTotal = reps;
		tip.animationDuration = duration;

		return tip;
	}

	public static TipDrag AddDragging(int reps, System.Func<Vector2> start, System.Func<Vector2> end)
	{
		TipDrag tip = (TipDrag)AddTip(reps, 1f, ResourceLoader.tipDragPrefab);
		tip.start = start;
		tip.end = end;

		return tip;
	}

	public static TipTouch AddTouch(int reps, System.Func<Vector2> pos)
	{
		TipTouch tip = (TipTouch)AddTip(reps, 1f, ResourceLoader.tipTouchPrefab);
		tip.pos = pos;

		return tip;
	}

	public static Tip AddTipUI(int reps, float duration, GameObject prefab)
	{
		GameObject newTipInst = Instantiate(prefab, tipsUIContainerS.transform);
		Tip tip = newTipInst.GetComponent<Tip>();
		tip.repsTotal = reps;
		tip.animationDuration = duration;

		return tip;
	}

	public static TipUITouch AddUITouch(int reps, System.Func<Vector2> pos)
	{
		TipUITouch tip = (TipUITouch)AddTipUI(reps, 1f, ResourceLoader.tipUITouchPrefab);
		tip.pos = pos;

		return tip;
	}

	private void Start()
	{
		tipsUIContainerS = tipsUIContainer;
	}

	void FixedUpdate()
    {
        FindPart();

        if (part != null)
        {
            if (SaveLoad.numPartsConnectedThisGame < 2 && tip == null)
            {
                // The delegates are read on every draw, so the tip follows the part and the ship
                // as they move.
                tip = AddDragging(
                    reps: 1,
                    start: () =>
                    {
                        return part.transform.position;
                    },
                    end: () =>
                    {
                        Vector2 start = part.transform.position;
                        Vector2 end = Ship.local.transform.position;
                        Vector2 dir = (end - start).normalized;
                        // Stops 0.5 units short of the ship's center along the line from the part,
                        // e.g. a part at (0,0) and ship at (4,0) give (3.5,0).
                        return end - dir * 0.5f;
                    }
                );
            }
        } else
        {
            // A destroyed tip compares equal to null under Unity's equality, so a later step can
            // create a new one.
            if (tip != null)
            {
                Destroy(tip.gameObject);
            }
        }
    }

    /// <summary>
    /// Keeps the chosen part while GetIsLone holds; otherwise picks the nearest scene root object
    /// with a PartBlock. The result is kept only within 6 units of the player's core, and is null
    /// when there is no player ship or core.
    /// </summary>
    static void FindPart()
    {
        // Invalidate part from previous frame if it's not a locker part anymore
        if (part != null)
        {
            if (!part.GetIsLone())
            {
                part = null;
            }
        }

        Ship playerShip = Ship.local;
        if (playerShip != null)
        {
            PartCore playerShipCore = playerShip.core;
            if (playerShipCore != null)
            {
                // Check for potential different part
                if (part == null)
                {
                    // Only root objects are scanned, so parts parented under another object are
                    // never candidates.
                    GameObject[] gameObjects = UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects();

                    PartBase nearestPart = null;
                    float shortestDist = 0f;
                    foreach (GameObject rootObject in gameObjects)
                    {
                        if (rootObject.GetComponent<PartBlock>() != null)
                        {
                            // Select part if it's a locker part, and if it's the least distant so far

                            float candidateDist = Vector2.Distance(rootObject.transform.position, playerShipCore.transform.position);

                            // The first candidate is always taken; later ones replace it only when
                            // strictly closer, so ties keep the earlier one.
                            if (nearestPart == null || candidateDist < shortestDist)
                            {
                                nearestPart = rootObject.GetComponent<PartBase>();
                                shortestDist = candidateDist;
                            }
                        }
                    }
                    part = nearestPart;
                }

                // Validate selected part
                if (part != null)
                {
                    float dist = Vector2.Distance(part.transform.position, playerShipCore.transform.position);
                    if (dist < 6f)
                    {
                        return; 
                    }
                }
            }
        }

        // No part to use
        part = null;
    }
}
