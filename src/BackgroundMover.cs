/*
 * Builds a grid of copies of one background layer. On each LateFixedUpdateAllBackgroundMovers
 * call, it rescales the grid with the camera zoom and moves it with the camera. Initialize must
 * run before any mover starts, because Start adds itself to the shared static list that the update
 * walks. Movement snaps to whole tiles, so the grid stays under the camera.
 */
using UnityEngine;
using System.Collections.Generic;

public class BackgroundMover : MonoBehaviour
{
    public float paralax;

    public GameObject layer;
    public float layerWidth;
    public float layerHeight;
    public int tileX;
    public int tileY;

    GameObject[,] layers;
    float totalWidth;
    float totalHeight;

    static LinkedList<BackgroundMover> backgroundMovers;
    Vector2 startOff;

    /// <summary>
    /// Also forgets any movers registered earlier.
    /// </summary>
    public static void Initialize()
    {
        backgroundMovers = new LinkedList<BackgroundMover>();
    }

    float startCamSize = 1;

    void Start()
    {
        startCamSize = Camera.main.orthographicSize;

        totalWidth = layerWidth * tileX;
        totalHeight = layerHeight * tileY;

        startOff = layer != null ? (Vector2)layer.transform.position : Vector2.zero;

        if (layer != null)
        {
            layers = new GameObject[tileX, tileY];
            layers[0, 0] = layer;

            float z = layer.transform.position.z;

            // Example: layerWidth 10 and tileX 3 give a total width of 30 and tile centres at -10,
            // 0 and 10 from the original position; the original layer becomes the first tile.
            layer.transform.position = (Vector3)startOff + new Vector3(-totalWidth / 2 + layerWidth / 2, -totalHeight / 2 + layerHeight / 2, z);

            for (int i = 0; i < tileX; i++)
            {
                for (int j = 0; j < tileY; j++)
                {
                    if (i != 0 || j != 0)
                    {
                        layers[i, j] = Instantiate(layer, (Vector3)startOff + new Vector3(-totalWidth / 2 + layerWidth * (0.5f + i), -totalHeight / 2 + layerHeight * (0.5f + j), z), layer.transform.rotation);
                        layers[i, j].transform.SetParent(transform);
                    }
                }
            }
        }

        backgroundMovers.AddLast(this);
    }

    void LateFixedUpdate()
    { 
        float scale = Camera.main.orthographicSize / startCamSize;

        // paralax 0 keeps scale 1, and 1 follows the zoom fully; a zoom from size 10 to 15 with
        // paralax 0.5 gives 1.25.
        float factor = Mathf.LerpUnclamped(1, scale, paralax);

        transform.localScale = new Vector3(factor, factor, factor);

        Vector3 camPos = Camera.main.transform.position;
        Vector3 pos = transform.position;

        Vector3 tileSize = new Vector2(layerWidth, layerHeight) * factor;
        Vector3 orig = Vector2.zero;
        orig += camPos * paralax;
        orig -= camPos * (factor - 1) * (1 - paralax);
        orig += tileSize / 2;

        // Example with factor 1 and paralax 0: a tile width of 10 puts orig.x at 5, so a camera at
        // x 23 snaps the grid to 25.
        pos.x = Mathf.Round((camPos.x - orig.x) / tileSize.x) * tileSize.x + orig.x;
        pos.y = Mathf.Round((camPos.y - orig.y) / tileSize.y) * tileSize.y + orig.y;

        transform.position = pos;
    }

    public static void LateFixedUpdateAllBackgroundMovers()
    {
        foreach (BackgroundMover back in backgroundMovers)
        {
            back.LateFixedUpdate();
        }
    }
}
