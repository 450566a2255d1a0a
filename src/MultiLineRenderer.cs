/*
 * Collects 2D line geometry from static draw calls into shared buffers, then uploads it as one
 * mesh that any instance with a material draws. The DrawLine overloads append vertices, colours,
 * UVs and triangle indices and advance vertOff and trigOff. The dotted and circle helpers build
 * node lists and pass them to the list-based DrawLine. OnRenderObject builds a Mesh from the
 * filled part of the buffers when none exists, resets the offsets and draws it. Update destroys
 * that mesh, so each frame's render rebuilds from whatever was drawn since the last build.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiLineRenderer : MonoBehaviour {
    private const int MAX_POINTS = 2048;
    private const int MAX_EDGES = MAX_POINTS * 4;
    /// <summary>
    /// Shared by every instance; null means the next OnRenderObject must build a fresh mesh from
    /// the buffers.
    /// </summary>
    static Mesh mesh;
    public Material mat;

    /// <summary>
    /// Holds 8192 vertices: a standalone segment uses 4, and each node of a list uses 2.
    /// </summary>
    static Vector3[] verts = new Vector3[MAX_POINTS * 4];
    static Color[] colors = new Color[MAX_POINTS * 4];
    static Vector2[] uvs = new Vector2[MAX_POINTS * 4];
    /// <summary>
    /// Holds 24576 indices; every quad emitted uses 6.
    /// </summary>
    static int[] trigs = new int[MAX_EDGES * 3];

    /// <summary>
    /// Next free slots in the buffers; they are reset only after OnRenderObject copies the geometry
    /// into a mesh.
    /// </summary>
    static int vertOff = 0;
    static int trigOff = 0;

    /// <summary>
    /// UV corners: x runs along the line (0 at the start, 1 at the end) and y runs across it.
    /// </summary>
    static readonly Vector2 vec00 = new Vector2(0, 0);
    static readonly Vector2 vec01 = new Vector2(0, 1);
    static readonly Vector2 vec10 = new Vector2(1, 0);
    static readonly Vector2 vec11 = new Vector2(1, 1);
    
    public class LineNode {
        public Vector2 pos;
        public Color color;
        public float thickness;
        
        public LineNode(Vector2 pos, Color color, float thickness){
            this.pos = pos;
            this.color = color;
            this.thickness = thickness;
        }

        /// <summary>
        /// Example: t = 0.5 between thicknesses 2 and 4 gives 3, unless an override is passed,
        /// which is used as given.
        /// </summary>
        public static LineNode Lerp(LineNode a, LineNode b, float t, float? thicknessOverrideP=null) {
            var pos = Vector2.Lerp(a.pos, b.pos, t);
            var col = Color.Lerp(a.color, b.color, t);
            float thickness = thicknessOverrideP ?? Mathf.Lerp(a.thickness, b.thickness, t);
            return new LineNode(pos, col, thickness);
        }
    }

    void Start() {

    }

    /// <summary>
    /// Discarding the mesh here forces the next OnRenderObject to rebuild from the geometry
    /// submitted this frame.
    /// </summary>
    void Update() {
        if(mesh != null){
            Destroy(mesh);
            mesh = null;
        }
    }

    /// <summary>
    /// Thickness is a half-width: each edge sits thickness away from the centre line. Example:
    /// a=(0,0), b=(2,0), thickness 1 gives dir (1,0), perp (0,-1) and corners (0,1), (0,-1),
    /// (2,-1), (2,1).
    /// </summary>
    public static void DrawLine(Vector3 a, Vector3 b, float thickness1, Color c1, Color? c2p=null, float? thickness2p=null){
        Color c2 = c2p ?? c1;
        float thickness2 = thickness2p ?? thickness1;
        Vector3 dir = (b - a).normalized;
        // Rotates dir 90° clockwise in the XY plane and drops z; if a equals b, dir is zero and
        // every corner collapses onto the point.
        Vector3 perp = new Vector3(dir.y, -dir.x);
        verts [vertOff + 0] = a - (perp * thickness1);
        verts [vertOff + 1] = a + (perp * thickness1);
        verts [vertOff + 2] = b + (perp * thickness2);
        verts [vertOff + 3] = b - (perp * thickness2);
        colors [vertOff + 0] = c1;
        colors [vertOff + 1] = c1;
        colors [vertOff + 2] = c2;
        colors [vertOff + 3] = c2;
        uvs [vertOff + 0] = vec00;
        uvs [vertOff + 1] = vec01;
        uvs [vertOff + 2] = vec11;
        uvs [vertOff + 3] = vec10;
        // Two triangles, (1,2,3) and (1,3,0), split the quad along its 1–3 diagonal.
        trigs [trigOff + 0] = vertOff + 1;
        trigs [trigOff + 1] = vertOff + 2;
        trigs [trigOff + 2] = vertOff + 3;
        trigs [trigOff + 3] = vertOff + 1;
        trigs [trigOff + 4] = vertOff + 3;
        trigs [trigOff + 5] = vertOff + 0;
        vertOff += 4;
        trigOff += 6;
    }

    /// <summary>
    /// Builds one strip with a pair of vertices per node, so consecutive segments share vertices.
    /// With wrap, a copy of the first node is appended to the caller's list itself, closing the
    /// loop.
    /// </summary>
    public static void DrawLine(LinkedList<LineNode> nodes, bool wrap=false){
        if(nodes.Count < 2) { return; }
        // Wrapping and connecting the ends doesnt make sense in the 2 point case
        if(nodes.Count == 2) { wrap = false; }
        if (wrap) {
            var n = nodes.First.Value;
            LineNode newLastNode = new LineNode(n.pos, n.color, n.thickness);
            nodes.AddLast(newLastNode);
        }

        // The first pair is offset along the first segment's direction; each later pair uses its
        // incoming segment's direction, so joints are not mitred.
        var (node, next) = (nodes.First.Value, nodes.First.Next.Value);
        var dir = (next.pos - node.pos).normalized;
        var perp = new Vector2(dir.y, -dir.x);
        verts [vertOff + 0] = node.pos - (perp * node.thickness);
        verts [vertOff + 1] = node.pos + (perp * node.thickness);
        colors [vertOff + 0] = node.color;
        colors [vertOff + 1] = node.color;
        uvs [vertOff + 0] = vec00;
        uvs [vertOff + 1] = vec01;
        vertOff += 2;

        var itt = nodes.First;
        // Runs Count-1 times, once per segment. Example: 3 nodes give 2 + 2·2 = 6 vertices and 12
        // indices.
        for(int i=1;i<nodes.Count;i++){
            var (curr, next_) = (itt, itt.Next);
            var (c, n) = (curr.Value, next_.Value);
            var dir2 = (n.pos - c.pos).normalized;
            var per = new Vector2(dir2.y, -dir2.x);
            var off = per * n.thickness;
            verts[vertOff + 0] = n.pos - off;
            verts[vertOff + 1] = n.pos + off;
            colors [vertOff + 0] = n.color;
            colors [vertOff + 1] = n.color;
            uvs [vertOff + 0] = vec10;
            uvs [vertOff + 1] = vec11;
            // Here vertOff-2 and vertOff-1 are the previous pair and vertOff and vertOff+1 the new
            // one, giving triangles (prev+, cur-, prev-) and (prev+, cur+, cur-).
            trigs[trigOff + 0] = vertOff - 1;
            trigs[trigOff + 1] = vertOff;
            trigs[trigOff + 2] = vertOff - 2;
            trigs[trigOff + 3] = vertOff - 1;
            trigs[trigOff + 4] = vertOff + 1;
            trigs[trigOff + 5] = vertOff;
            vertOff += 2;
            trigOff += 6;
            itt = next_;
        }
    }

    /// <summary>
    /// Splits the path into dashes and gaps of solidLen and spaceLen, measured along the path.
    /// Phase carries across node boundaries, and each dash becomes its own node list drawn by
    /// DrawLine. The path starts with a gap.
    /// </summary>
    public static void DrawLineDotted(LinkedList<LineNode> oldNodes, float solidLen, float spaceLen, bool wrap=false){
        if(wrap){  // connect ends
            var firstNode = oldNodes.First.Value;
            oldNodes.AddLast(new LineNode(firstNode.pos, firstNode.color, firstNode.thickness));
        }
        bool solid = false; // start by upsetting
        float phase = 0; // where in current upsettage we are
        
        // new nodes (in vector2 form) for the dotted line
        LinkedList<LinkedList<LineNode>> newNodes = new LinkedList<LinkedList<LineNode>>();
        LinkedList<LineNode> currList = null;
        for(var itt=oldNodes.First;itt.Next != null;itt = itt.Next){
            var itt2 = itt.Next;
            var node = itt.Value;
            var next = itt2.Value;
            float d = Vector2.Distance(node.pos, next.pos);

            // cursor is the distance already consumed along this segment.
            for(float cursor = 0; cursor < d; ){
                // this isnt accurate with a space of stuff
                // but we dont need top accuracy rn
                var targ = solid ? solidLen : spaceLen;
                float diff = targ - phase;
                var dir = (next.pos - node.pos).normalized;
                // The current dash or gap runs past this segment's end. Example: spaceLen 1,
                // solidLen 2, segment length 3: the gap ends at 1, a dash starts at t=1/3 and
                // reaches the end with phase 2. A following segment then closes that dash at its
                // start.
                if(diff >= d - cursor){
                    // Move phase up
                    phase += (d - cursor);
                    // Add last point if we are solid
                    if(currList != null) { currList.AddLast(next); }
                    break;
                }else{
                    // we have space remaining
                    cursor += diff;
                    phase = 0;
                    solid = !solid;
                    if (solid) {
                        currList = new LinkedList<LineNode>();
                        currList.AddLast(LineNode.Lerp(node, next, cursor/d));
                    } else {
                        currList.AddLast(LineNode.Lerp(node, next, cursor/d));
                        newNodes.AddLast(currList);
                        currList = null;
                    }
                }
            }
        }
        // A dash still open after the last segment ends at the final node.
        if (currList != null) {
            newNodes.AddLast(currList);
        }
        foreach(var list in newNodes) {
            DrawLine(list);
        }
    }

    /// <summary>
    /// Interpolated dash endpoints blend from c1 to c2 along the segment.
    /// </summary>
    public static void DrawLineDotted(Vector2 a, Vector2 b, float thickness, float solidLen, float spaceLen, Color c1, Color? c2p=null){
        Color c2 = c2p ?? c1;
        var nodes = new LinkedList<LineNode>();
        nodes.AddLast(new LineNode(a, c1, thickness));
        nodes.AddLast(new LineNode(b, c2, thickness));
        DrawLineDotted(nodes, solidLen, spaceLen);
    }

    /// <summary>
    /// With wrap, a circle is 101 nodes: 202 vertices and 600 indices.
    /// </summary>
    const int circleNumNodes = 100;
    public static void DrawCircle(Vector2 pos, float rad, float thickness, Color c){
        // 2π/100, about 0.0628 rad between nodes.
        float delT = (1f / circleNumNodes) * 2f * Mathf.PI;
        LinkedList<LineNode> nodes = new LinkedList<LineNode>();
        for(int i=0;i<circleNumNodes;i++) {
            float x = pos.x + Mathf.Cos(i * delT)*rad;
            float y = pos.y + Mathf.Sin(i * delT)*rad;
            nodes.AddLast(new LineNode(new Vector2(x, y), c, thickness));
        }
        DrawLine(nodes, true);
    }

    /// <summary>
    /// Only the first call after Update builds the mesh; later calls in the same frame, from other
    /// cameras or instances, redraw it. Geometry submitted after the build goes into the next mesh.
    /// </summary>
    void OnRenderObject(){
        
        if(mat == null) {
            Debug.Log("Error! Misisng material for line rendering");
            return;
        }
        // SetPass(0) binds the material's first pass for DrawMeshNow; on failure nothing is drawn.
        if(!mat.SetPass(0)) {
            Debug.Log("Failed to set the material!");
            return;
        }
        if(mesh == null){
            Vector3[] v = new Vector3[vertOff];
            Color[] c = new Color[vertOff];
            Vector2[] u = new Vector2[vertOff];
            int[] t = new int[trigOff];
            System.Array.Copy(verts, v, vertOff);
            System.Array.Copy(colors, c, vertOff);
            System.Array.Copy(uvs, u, vertOff);
            System.Array.Copy(trigs, t, trigOff);

            mesh = new Mesh();
            mesh.vertices = v;
            mesh.triangles = t;
            mesh.colors = c;
            mesh.uv = u;

            vertOff = 0;
            trigOff = 0;
        }
        // The mesh is drawn at the origin with no rotation, so vertex positions act as world
        // coordinates.
        Graphics.DrawMeshNow(mesh, Vector3.zero, Quaternion.identity);
    }
}
