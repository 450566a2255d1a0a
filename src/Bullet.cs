/*
 * Holds one shot line from origin to destination that fades out over MAX_LIFE seconds;
 * remainingLife and color are computed from Time.time on every read.
 */
using System.Collections.Generic;
using UnityEngine;

public class Bullet
{
    public const float MAX_LIFE = 0.1f;

    public readonly LinkedList<Vector2> points = new LinkedList<Vector2>();
    public readonly float createdTime;
    Color _color;
    public readonly float visualIntensity;

    int hash;

    public Bullet(Vector2 origin, Vector2 dest, Color color, float visualIntensity)
    {
        points.AddLast(origin);
        points.AddLast(dest);
        createdTime = Time.time;
        this._color = color;
        this.visualIntensity = visualIntensity;
        // Each instance gets a random hash that does not depend on its points.
        this.hash = Random.Range(int.MinValue, int.MaxValue).GetHashCode();
    }

    public float remainingLife
    {
        get { return Bullet.MAX_LIFE - (Time.time - createdTime); }
    }

    public Color color
    {
        // Example: visualIntensity 2 gives alpha 1 at creation and 0.5 after 0.05 s; remainingLife
        // drops below zero after 0.1 s.
        get { return new Color(_color.r, _color.g, _color.b, Mathf.Min(visualIntensity, 1) * remainingLife / Bullet.MAX_LIFE); }
    }

    public float GetThickness()
    {
        return Mathf.Max(1, visualIntensity) * 0.04f;
    }

    public override int GetHashCode()
    {
        return hash.GetHashCode();
    }
}
