/*
 * Records recent positions of a point on a moving body and turns them into a fading line whose
 * brightness follows how fast that point moves along a given direction. Update appends one sample
 * per call, and Draw recolours the samples before passing the line to MultiLineRenderer. Both
 * methods drop expired samples first. Samples are added, removed and cleared in pairs, so the Nth
 * point always pairs with the Nth line node.
 */
using System.Collections.Generic;
using UnityEngine;

public class AirTrail
{
    class Point
    {
        public readonly Vector2 pos;
        public readonly float time;

        public Point(Vector2 pos, float time)
        {
            this.pos = pos;
            this.time = time;
        }
    }

    LinkedList<Point> points = new LinkedList<Point>();
    LinkedList<MultiLineRenderer.LineNode> lineNodes = new LinkedList<MultiLineRenderer.LineNode>();

    const float maxThickness = 0.08f;
    const float maxLife = 0.15f;
    const float minSpeed = 3;
    const float maxSpeed = 10;
    const float exterpolation = 0.02f;

    static readonly Color baseColor = new Color(1, 1, 1, 0.7f);

    bool debugNextFrame = false;

    public void Update(Vector2 pos, Rigidbody2D rb)
    {
        // Projects the sample 0.02 s ahead along the body's velocity at that point; at 10 units/s
        // it shifts by 0.2 units.
        pos += rb.GetPointVelocity(pos) * exterpolation;

        Point newPoint = new Point(pos, Time.time);
        if (points.Last != null)
        {
            float dist = Vector2.Distance(newPoint.pos, points.Last.Value.pos);
            if (dist > 0.5f || debugNextFrame)
            {
                debugNextFrame = !debugNextFrame;
            }
        }

        points.AddLast(newPoint);
        lineNodes.AddLast(new MultiLineRenderer.LineNode(newPoint.pos, Color.white, 0.1f));

        RemoveOldNodes();
    }

    public void Draw(Rigidbody2D rb, Vector2 posDir)
    {
        RemoveOldNodes();

        if (points.Count > 0)
        {
            LinkedListNode<Point> pNode = points.First;
            LinkedListNode<MultiLineRenderer.LineNode> lNode = lineNodes.First;

            Vector2 vel = rb.GetPointVelocity(pNode.Value.pos);
            // Weights speed by how closely the motion lines up with posDir turned into world
            // space. An absolute dot of 1 gives 2, which is clamped to 1; about 0.55 gives 0; and
            // 0 gives -2.4, so sideways motion pushes the trail below minSpeed.
            float alignment = Mathf.Lerp(-2.4f, 2, Mathf.Abs(Vector2.Dot(vel.normalized, rb.transform.TransformDirection(posDir))));
            if (alignment > 1) alignment = 1;

            float speed = vel.magnitude * alignment;
            // Below minSpeed the trail is cleared rather than faded, so it starts again from the
            // next sample.
            if (speed < minSpeed)
            {
                points.Clear();
                lineNodes.Clear();
                return;
            }
            speed -= minSpeed;
            // Maps 3..10 onto 0..1; for example, a weighted speed of 8 gives (8 - 3) / 7, about
            // 0.71.
            speed /= maxSpeed - minSpeed;
            if (speed > 1) speed = 1;

            while (pNode != null)
            {
                // Fraction of life left: a sample 0.075 s old gives 0.5, which means half of
                // maxThickness and an alpha of 0.7 × 0.5 × speed.
                float timeFactor = 1 - (Time.time - pNode.Value.time) / maxLife;
                float colorFactor = timeFactor * speed;

                MultiLineRenderer.LineNode lineNode = lNode.Value;

                Color c = baseColor;
                c.a *= colorFactor;
                lineNode.color = c;

                lineNode.thickness = maxThickness * timeFactor;

                if (lineNode.thickness > maxThickness)
                {
                    Debug.Log(timeFactor);
                }

                pNode = pNode.Next;
                lNode = lNode.Next;
            }

            MultiLineRenderer.DrawLine(lineNodes, false);
        }
    }

    /// <summary>
    /// Samples are appended in time order, so only the front can be expired, and the paired line
    /// node goes at the same time.
    /// </summary>
    void RemoveOldNodes()
    {
        float timestamp = Time.time - maxLife;

        LinkedListNode<Point> pNode = points.First;
        LinkedListNode<MultiLineRenderer.LineNode> lNode = lineNodes.First;

        while (pNode != null)
        {
            if (pNode.Value.time < timestamp)
            {
                points.Remove(pNode);
                lineNodes.Remove(lNode);
            }
            else
            {
                break;
            }

            pNode = points.First;
            lNode = lineNodes.First;
        }
    }
}
