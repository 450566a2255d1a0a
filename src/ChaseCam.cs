using System;
using UnityEngine;
using UnityEngine.PostProcessing;

public class ChaseCam : MonoBehaviour {

	private const float Kp = 40f;

	private const float Kd = 10f;
	  
	private const float absoluteMaxSize = 10f;

	private const float sizeMaxExpectedVel = 10f;

	private const float zoomOutRate = 3f;

	private const float zoomInRate = 3f;

	private const float maxSize = 10f;

	public GameObject target;

	public Vector2 vel;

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

	public Vector2 regularPos = Vector2.zero;

	public Vector3 actualPos = Vector2.zero;

	public Vector2 shakePos { get; private set; }

	public float regularSize;

	public bool isPeeking { get; private set; }

	public Vector3 peekPos { get; private set; }

	private void Start() {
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
		if (addVel.y < 0f) {
			addVel *= -1f;
		}
		this.shakeVel += addVel;
		if (aberrate) {
			this.aberration = Mathf.Max(this.aberration, addVel.magnitude * 0.3f);
		}
	}

	public bool Peek(Vector2 pos,float size,float transTime,float holdTime) {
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
			var coins = GameObject.FindGameObjectsWithTag("Coin");
			foreach (var coin in coins) {
				coin.GetComponent<Coin>().UpdateBeforeCamera();
			}
		}
		float num = this.shakeVel.magnitude;
		num = Mathf.Max(0f, num - num * 5f * delta);
		this.shakeVel = this.shakeVel.normalized * num;
		float d = Mathf.Sin(time * 85f);
		this.shakePos = this.shakeVel * d;


		this.aberration = Mathf.Max(0f, this.aberration - this.aberration * 20f * delta);
		ChromaticAberrationModel chromaticAberration = Main.instance.GetComponent<PostProcessingBehaviour>().profile.chromaticAberration;
		var setting = chromaticAberration.settings;
		setting.intensity = Mathf.Clamp(aberration,0f,0.2f) / 0.2f * 30f;
		chromaticAberration.settings = setting;


		if (this.target != null) {
			this.dest = this.target.transform.position;
		}
		Vector2 b = this.dest - this.regularPos;
		this.vel -= this.vel * ChaseCam.Kd * delta;
		this.vel += b * ChaseCam.Kp * delta;
		this.regularPos += this.vel * delta;
		float z = this.actualPos.z;
		this.actualPos = (Vector3) this.regularPos + (Vector3) this.shakePos;
		this.actualPos.z = z;

		Camera component = base.GetComponent<Camera>();
		Ship local = Ship.local;
		if (local != null) {
			if (base.GetComponent<DraggingController>().isDraggingAnything) {
				this.buildMode = true;
			} else if (local.GetMovement() != Vector2.zero || local.GetFire()) {
				this.buildMode = false;
			}
		}
		this.regularSize = this.CalculateDestSize();
		float num2 = (this.regularSize <= component.orthographicSize) ? 3f : 3f;
		float num3 = Mathf.Lerp(component.orthographicSize, this.regularSize, num2 * delta);

		if (this.isPeeking) {
			float t = Time.unscaledTime - this.peekStartTime;
			float dur = this.peekTransTime * 2 + this.peekHoldTime;
			if (t >= dur) {
				this.isPeeking = false;
			} else {
				float peekness;
				if (t <= this.peekTransTime || t >= dur - this.peekTransTime) {
					if (t <= this.peekTransTime) {
						peekness = 0.5f - 0.5f * Mathf.Cos(t / this.peekTransTime * 3.1415927f);
					} else {
						peekness = 0.5f - 0.5f * Mathf.Cos((dur - t) / this.peekTransTime * 3.1415927f);
					}
				} else {
					peekness = 1;
				}
				this.actualPos = Vector3.Lerp(this.actualPos, this.peekPos, peekness);
				num3 = Mathf.Lerp(num3, this.peekSize, peekness);
			}
		}

		base.transform.position = this.actualPos;
		component.orthographicSize = num3;

		BackgroundMover.LateFixedUpdateAllBackgroundMovers();
	}
		
	private float CalculateDestSize() {
		float @float = SaveLoad.metaFile.GetFloat("optionZoom");
		if (this.buildMode) {
			return this.minSize * (1f + @float);
		}
		float num = vel.magnitude;
		return Mathf.Lerp(this.minSize * (1f + @float), 10f * (1f + @float * 0.2f), num / ChaseCam.sizeMaxExpectedVel);
	}
		
	public Vector3 ViewportToWorldPoint2(Vector2 viewport) {
		Camera c = base.GetComponent<Camera>();
		var pos = base.transform.position;
		var size = c.orthographicSize;

		base.transform.position = this.regularPos;
		c.orthographicSize = this.regularSize;
		var result = (Vector2) c.ViewportToWorldPoint(viewport);

		base.transform.position = pos;
		c.orthographicSize = size;
		return result;
	}
}
