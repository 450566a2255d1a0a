/*
 * Fades a full-screen Image that stays alive across scenes. Start begins loading the demo scene
 * but holds activation. Transition starts the fade-in. At full opacity the scene may activate; once
 * it has, the fade reverses, then the object destroys itself at zero.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TransitionScene : MonoBehaviour
{
	private enum TransitioningDir
	{
		NOT,
		IN,
		OUT
	}

	public const string SCENE_NAME = "demo";

	private const float SPEED = 2f;

	private const float DELAY = 2f;

	private AsyncOperation loader;

	private float opacity;

	private TransitioningDir dir;

	private void Awake()
	{
		Object.DontDestroyOnLoad(gameObject);
	}

	private void Start()
	{
		Preload();
	}

	public void Preload()
	{
		loader = SceneManager.LoadSceneAsync(SCENE_NAME, LoadSceneMode.Single);
		loader.allowSceneActivation = false;
	}

	public void Transition()
	{
		// Ignored while a fade is already running.
		if (dir == TransitioningDir.NOT)
		{
			if (loader == null)
			{
				Preload();
			}
			dir = TransitioningDir.IN;
		}
	}

	private void Update()
	{
		if (dir == TransitioningDir.IN)
		{
			// Unscaled time keeps fading when timeScale is 0; at speed 2 each half lasts 0.5 s.
			opacity += SPEED * Time.unscaledDeltaTime;
			if (opacity >= 1f)
			{
				opacity = 1f;
				loader.allowSceneActivation = true;
				if (loader.isDone)
				{
					dir = TransitioningDir.OUT;
				}
			}
		}
		else if (dir == TransitioningDir.OUT)
		{
			opacity -= SPEED * Time.unscaledDeltaTime;
			if (opacity <= 0f)
			{
				opacity = 0f;
				dir = TransitioningDir.NOT;
				Object.Destroy(gameObject);
			}
		}
		Image image = GetComponent<Image>();
		Color color = image.color;
		color.a = opacity;
		image.color = color;
	}
}
