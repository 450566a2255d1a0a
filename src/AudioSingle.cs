/*
 * Wraps one non-looping clip. Unlike AudioLoop, it infers whether the sound is still going from
 * the clock and the clip length, rather than staying marked until Stop.
 */
using UnityEngine;

public class AudioSingle
{
    public readonly Channel channel;
    public readonly int clip;
    float _volume;
    public readonly float rate;
    public readonly bool varyRate;

    public AudioSingle(int clip, bool varyRate, float volume = 1, float rate = 1, Channel channel = null)
    {
        this.clip = clip;
        this._volume = volume;
        this.rate = rate;
        this.channel = channel;
        this.varyRate = varyRate;
        this.stream = -1;
    }

    public float volume
    {
        get
        {
            return _volume;
        }
        set
        {
            this._volume = value;
            if (isPlaying)
            {
                if (value > 0)
                {
                    Audio.SetVolume(stream, value);
                }else
                {
                    this._volume = 0;
                    Stop();
                }
            }
        }
    }

    public bool isPlaying
    {
        get
        {
            // Uses unscaled time, so changes to Time.timeScale do not affect the result. Example:
            // a 2 s clip at rate 1 reads as playing until 2 s after Play.
            return started && Time.unscaledTime <= startTimeUnscaled + Audio.GetClipDuration(clip) / rate;
        }
    }

    public int stream { get; private set; }

    float startTimeUnscaled;
    bool started;

    /// <summary>
    /// Ignored until the estimated play time runs out, so repeated calls do not stack the same
    /// sound; with varyRate, each new Play draws a fresh rate.
    /// </summary>
    public void Play()
    {
        if (!isPlaying)
        {
            stream = Audio.PlayOnChannel(clip, varyRate, channel, volume, rate, false);

            if (stream > -1)
            {
                started = true;
                startTimeUnscaled = Time.unscaledTime;
            }else
            {
                started = false;
            }
        }
    }

    public void Stop()
    {
        if (isPlaying)
        {
            Audio.Stop(stream);
            stream = -1;
            started = false;
        }
    }
}
