/*
 * Renders the camera into a screen-sized texture with a 24-bit depth buffer and shows that texture
 * through the material.
 */
using UnityEngine;

public class PBWindow : MonoBehaviour
{
	public Material mat;

	public Camera cam;

	private void Start()
	{
		RenderTexture texture = new RenderTexture(Screen.width, Screen.height, 24);
		mat.mainTexture = texture;
		cam.targetTexture = texture;
	}

	private void Update()
	{
	}

	private void OnDestroy()
	{
		Destroy(mat.mainTexture);
	}
}
