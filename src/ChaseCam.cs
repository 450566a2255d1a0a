/*
 * A follow camera for an orthographic view. Each physics step, a spring with damping pulls
 * regularPos toward the target, and a decaying oscillation adds shake on top to form actualPos.
 * Chromatic aberration fades, and the orthographic size eases toward a size that grows with camera
 * velocity, unless build mode holds it at the base size. Peek temporarily blends position and size
 * toward a given point. With simulateUpdate set, Update also steps on unscaled time without the
 * coin pre-update. ViewportToRegularWorldPoint converts using the unshaken, unpeeked pose.
 */
using System;
using UnityEngine;
using UnityEngine.PostProcessing;

public class ChaseCam : MonoBehaviour {

	/// <summary>
	/// Kp is the spring gain toward dest and Kd the damping on vel.
	/// </summary>
	private const float Kp = 40f;

	private const float Kd = 10f;
	  
	private const float absoluteMaxSize = 10f;

	private const float sizeMaxExpectedVel = 10f;

	private const float zoomOutRate = 3f;

	private const float zoomInRate = 3f;

	private const float maxSize = 10f;

	public GameObject target;

	public Vector2 vel;

	/// <summary>
	/// The camera's starting orthographic size, used as the base zoom.
	/// </summary>
	private float minSize;

	private Vector2 dest = Vector2.zero;

	private Vector2 shakeVel = Vector2.zero;
	
	private const float shakeDampen = 5f;

	private const float shakeSpeed = 85f;

	private float aberration;
	
	private const float aberrationDampen = 20f;
	
	private bool buildMode;

	private bool started;

	private float peekSize;

	private float peekTransTime;

	private float peekHoldTime;

	private float peekStartTime;

	private Action peekOnFinish;

	/// <summary>
	/// regularPos is the smoothed follow position. actualPos adds shake and peek and is written to
	/// the transform.
	/// </summary>
	public Vector2 regularPos = Vector2.zero;

	public Vector3 actualPos = Vector2.zero;

	public Vector2 shakePos { get; private set; }

	public float regularSize;

	public bool isPeeking { get; private set; }

	public Vector3 peekPos { get; private set; }

	private void Start() {
		// The guard lets Snap call Start early without a later Unity Start resetting the snapped
		// position.
		if (!this.started) {
			if (this.target != null) {
				this.dest = this.target.transform.position;
			}
			base.transform.position = new Vector3(this.dest.x, this.dest.y, base.transform.position.z);
			this.minSize = base.GetComponent<Camera>().orthographicSize;
			this.regularPos = base.transform.position;
			this.actualPos = base.transform.position;
			this.started = true;
		}
	}
		
	public void Shake(Vector2 addVel,bool aberrate = false) {
		// Flipping shakes into the positive-y half-plane makes successive kicks add up instead of
		// cancelling.
		if (addVel.y < 0f) {
			addVel *= -1f;
		}
		this.shakeVel += addVel;
		if (aberrate) {
			// Aberration is raised to 0.3 × the shake magnitude, never lowered, by a new shake.
			this.aberration = Mathf.Max(this.aberration, addVel.magnitude * 0.3f);
		}
	}

	public bool Peek(Vector2 pos,float size,float transTime,float holdTime) {
		// A new peek is refused while one is running; the peek keeps the current z.
		if (this.isPeeking) {
			return false;
		}
		this.isPeeking = true;
		this.peekStartTime = Time.unscaledTime;
		peekPos = new Vector3(pos.x,pos.y,actualPos.z);
		peekSize = size;
		peekTransTime = transTime;
		peekHoldTime = holdTime;
		return true;
	}

	public void Snap(GameObject target,Vector2 pos,Vector2 vel) {
		this.Start();
		this.target = target;
		this.dest = target.transform.position;
		this.regularPos = pos;
		this.actualPos.z = base.transform.position.z;
		base.transform.position = pos;
		this.vel = vel;
		this.buildMode = false;
		// Snap also clears shake, so the teleport does not carry leftover jitter.
		base.GetComponent<Camera>().orthographicSize = this.CalculateDestSize();
		this.shakeVel = Vector2.zero;
		this.shakePos = Vector2.zero;
	}

	private void FixedUpdate() {
		this.ForceUpdate(Time.time, Time.fixedDeltaTime,false);
	}

	public bool simulateUpdate = false;
	private void Update() {
		if (this.simulateUpdate) {
			this.ForceUpdate(Time.unscaledTime, Time.unscaledDeltaTime, true);
		}
	}

	public void ForceUpdate(float time,float delta,bool forced = false) {
		if (!forced) {
			// Coins update before the camera moves, so they are positioned for this step's view.
			var coins = GameObject.FindGameObjectsWithTag("Coin");
			foreach (var coin in coins) {
				coin.GetComponent<Coin>().UpdateBeforeCamera();
			}
		}
		float shakeStrength = this.shakeVel.magnitude;
		// Shake strength decays by 5 per second, and sin(time × 85) makes it oscillate at about
		// 13.5 Hz.
		shakeStrength = Mathf.Max(0f, shakeStrength - shakeStrength * shakeDampen * delta);
		this.shakeVel = this.shakeVel.normalized * shakeStrength;
		float wave = Mathf.Sin(time * shakeSpeed);
		this.shakePos = this.shakeVel * wave;


		this.aberration = Mathf.Max(0f, this.aberration - this.aberration * aberrationDampen * delta);
		ChromaticAberrationModel chromaticAberration = Main.instance.GetComponent<PostProcessingBehaviour>().profile.chromaticAberration;
		var setting = chromaticAberration.settings;
		// Aberration is clamped to 0–0.2 and mapped to an intensity of 0–30. For example, a shake
		// of magnitude 0.5 gives aberration 0.15 and intensity 22.5.
		setting.intensity = Mathf.Clamp(aberration,0f,0.2f) / 0.2f * 30f;
		chromaticAberration.settings = setting;


		if (this.target != null) {
			this.dest = this.target.transform.position;
		}
		Vector2 toDest = this.dest - this.regularPos;
		// Damping is applied before the spring term and position is integrated with the new
		// velocity, which keeps the follow stable at fixed steps.
		this.vel -= this.vel * ChaseCam.Kd * delta;
		this.vel += toDest * ChaseCam.Kp * delta;
		this.regularPos += this.vel * delta;
		// z is preserved because regularPos and shakePos are 2D.
		float z = this.actualPos.z;
		this.actualPos = (Vector3) this.regularPos + (Vector3) this.shakePos;
		this.actualPos.z = z;

		Camera cam = base.GetComponent<Camera>();
		Ship ship = Ship.local;
		if (ship != null) {
			// Build mode turns on while anything is dragged and off once the ship moves or fires;
			// otherwise it keeps its last state.
			if (base.GetComponent<DraggingController>().isDraggingAnything) {
				this.buildMode = true;
			} else if (ship.GetMovement() != Vector2.zero || ship.GetFire()) {
				this.buildMode = false;
			}
		}
		this.regularSize = this.CalculateDestSize();
		float zoomRate = (this.regularSize <= cam.orthographicSize) ? zoomInRate : zoomOutRate;
		// Each step closes zoomRate × delta of the gap, about 6% at a 0.02 s step.
		float size = Mathf.Lerp(cam.orthographicSize, this.regularSize, zoomRate * delta);

		if (this.isPeeking) {
			// Peek timing always uses unscaled time, whatever time was passed in.
			float t = Time.unscaledTime - this.peekStartTime;
			float dur = this.peekTransTime * 2 + this.peekHoldTime;
			if (t >= dur) {
				this.isPeeking = false;
			} else {
				float peekness;
				// Peekness rises from 0 to 1 by a half-cosine over transTime, holds at 1, then
				// falls symmetrically. With transTime 0.5 and holdTime 1, dur is 2 and peekness is
				// 0.5 at t = 0.25.
				if (t <= this.peekTransTime || t >= dur - this.peekTransTime) {
					if (t <= this.peekTransTime) {
						peekness = 0.5f - 0.5f * Mathf.Cos(t / this.peekTransTime * Mathf.PI);
					} else {
						peekness = 0.5f - 0.5f * Mathf.Cos((dur - t) / this.peekTransTime * Mathf.PI);
					}
				} else {
					peekness = 1;
				}
				this.actualPos = Vector3.Lerp(this.actualPos, this.peekPos, peekness);
				size = Mathf.Lerp(size, this.peekSize, peekness);
			}
		}

		base.transform.position = this.actualPos;
		cam.orthographicSize = size;

		BackgroundMover.LateFixedUpdateAllBackgroundMovers();
	}
		
	private float CalculateDestSize() {
		// The zoom option scales both ends of the size range.
		float zoomOption = SaveLoad.metaFile.GetFloat("optionZoom");
		if (this.buildMode) {
			return this.minSize * (1f + zoomOption);
		}
		float speed = vel.magnitude;
		// Mathf.Lerp clamps, so the size is largest at speeds of 10 or more. For example, with
		// minSize 5, zoom 0 and speed 5, the size is 7.5.
		return Mathf.Lerp(this.minSize * (1f + zoomOption), maxSize * (1f + zoomOption * 0.2f), speed / ChaseCam.sizeMaxExpectedVel);
	}
		
	public Vector3 ViewportToRegularWorldPoint(Vector2 viewport) {
		Camera c = base.GetComponent<Camera>();
		var pos = base.transform.position;
		var size = c.orthographicSize;

		// The camera is moved to the regular pose for the conversion and restored afterwards, so
		// the rendered view does not change.
		base.transform.position = this.regularPos;
		c.orthographicSize = this.regularSize;
		var result = (Vector2) c.ViewportToWorldPoint(viewport);

		base.transform.position = pos;
		c.orthographicSize = size;
		return result;
	}
}
