/*
 * Fades a looping thruster sound in and out. Ship calls StartAudio and StopAudio, and Update ramps
 * the volume up to maxVolume or down to zero, covering the full range in 0.1 seconds.
 */
using UnityEngine;

public class ThrusterAudioEffect : MonoBehaviour
{
	private const float thrusterOnWaitTimeAI = 0.15f;

	private const float maxVolumeChangeTime = 0.1f;

	private bool thrusterShuttingDown;

	private AudioLoop loop;

	private float maxVolume = 0.5f;

	/// <summary>
	/// PositiveInfinity means no start request is pending.
	/// </summary>
	private float thrusterOnTime = float.PositiveInfinity;

	private Channel channel = new Channel();

	private void Start()
	{
		this.loop = new AudioLoop(Audio.clipThruster, 0f, 1f, this.channel);
	}

	public void StartAudio()
	{
		float waitTime;
		Ship ship = this.transform.root.GetComponent<Ship>();
		if (ship != null && !ship.isPlayer)
		{
			waitTime = thrusterOnWaitTimeAI;
		}
		else
		{
			waitTime = 0f;
		}
		// The first request only records its time, since Time.time minus infinity is below any
		// wait. A later request plays once waitTime has passed: 0.15 s for AI ships, at once for
		// the player.
		if (Time.time - this.thrusterOnTime >= waitTime)
		{
			this.loop.Play();
			if (this.thrusterShuttingDown)
			{
				this.thrusterShuttingDown = false;
			}
		}
		else if (this.thrusterOnTime == float.PositiveInfinity)
		{
			this.thrusterOnTime = Time.time;
		}
	}

	public void StopAudio()
	{
		if (this.loop.isPlaying)
		{
			this.thrusterShuttingDown = true;
			this.thrusterOnTime = float.PositiveInfinity;
		}
	}

	private void Update()
	{
		float deltaTime = Time.deltaTime;
		if (this.loop.isPlaying)
		{
			if (this.thrusterShuttingDown)
			{
				this.loop.volume -= this.maxVolume / maxVolumeChangeTime * deltaTime;
				if (this.loop.volume <= 0f)
				{
					this.thrusterShuttingDown = false;
				}
			}
			else if (this.loop.volume < this.maxVolume)
			{
				this.loop.volume += this.maxVolume / maxVolumeChangeTime * deltaTime;
				if (this.loop.volume > this.maxVolume)
				{
					this.loop.volume = this.maxVolume;
				}
			}
		}
	}

	private void OnDestroy()
	{
		if (this.loop != null)
		{
			this.loop.Stop();
		}
	}
}
