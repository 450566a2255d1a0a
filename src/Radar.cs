/*
 * Periodically pings a randomly chosen AI ship that has no target. The ping is an expanding,
 * fading pair of rings drawn through MultiLineRenderer, plus a beep sound. Timing state is static.
 * A ping is tried every 9–14 s but is skipped when any AI ship has a target or no local ship
 * exists.
 */
using UnityEngine;
using System.Collections.Generic;
public class Radar : MonoBehaviour {
    const float beepMaxLife = 4f;
    const float beepMaxRad = 50f;
    const float lineThickness = 0.03f;
    public Color color;

    const float minDelay = 9;
    const float maxDelay = 14;

    static Vector2 beepPos;
    static float beepTime;
    
    static float nextBeep;

    static void AdvanceNextBeep() {
        nextBeep = Time.time + Random.Range(minDelay, maxDelay);
    }

	void Start () {
        AdvanceNextBeep();
        // Five seconds in the past exceeds beepMaxLife of 4, so no ring is drawn at start.
        beepTime = -5; // Hack to make it so it doesnt beep at time 0!
	}
	
	void Update () {
        var time = Time.time - beepTime;
        if(time < beepMaxLife) {
            var t = time / beepMaxLife;
            var c = color;
            // 1 - t^10 stays near full until late: t=0.5 gives about 0.999, t=0.9 about 0.65, and
            // t=1 gives 0. The radius grows linearly to 50.
            c.a *= 1 - Mathf.Pow(t, 10);
            float rad = t * beepMaxRad;
            MultiLineRenderer.DrawCircle(beepPos, rad, lineThickness, c);
            // The inner ring trails by 1 unit at 40% of the outer alpha and appears once the
            // radius passes 1, after 0.08 s.
            float innerRad = rad - 1;
            if (innerRad > 0) {
                c.a *= 0.4f;
                MultiLineRenderer.DrawCircle(beepPos, innerRad, lineThickness, c);
            }
        }
        // Without a local ship the schedule keeps sliding, so the first ping comes 9–14 s after
        // one appears.
        if(Ship.local == null) {
            AdvanceNextBeep();
            return;
        }
        if (Time.time >= nextBeep) {
            var ships = GameObject.FindGameObjectsWithTag("Ship");
            var possibleBeepTargets = new List<GameObject>();
            bool cancel = false;
            foreach(var ship in ships) {
                if(ship != Ship.local) {
                    AI ai = ship.GetComponent<AI>();
                    if(ai != null) {
                        if(ai.target == null) {
                            possibleBeepTargets.Add(ship);
                        } else {
                            // One AI ship with a target cancels this ping; ships without an AI
                            // component are ignored.
                            cancel = true;
                            break;
                        }
                    }
                }
            }
            if(!cancel && possibleBeepTargets.Count >= 1) {
                var shipBeepingOn = Util.PickRandomly(possibleBeepTargets.ToArray());
                beepPos = shipBeepingOn.transform.position;
                beepTime = Time.time;
                Audio.Play(Audio.clipRadarBeep);
            }
            // Rescheduled whether or not a ping fired.
            AdvanceNextBeep();
        }
	}
}
