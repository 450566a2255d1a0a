/*
 * Wraps one looping clip with its own playback state. Play starts it through Audio with looping on
 * and no rate variation, keeping the returned stream ID, and Stop ends it. Volume and rate changes
 * go straight to the live stream.
 */
using UnityEngine;

public class AudioLoop
{
    public readonly Channel channel;
    public readonly int clip;
    float _volume;
    float _rate;

    public AudioLoop(int clip, float volume = 1, float rate = 1, Channel channel = null)
    {
        this.clip = clip;
        this._volume = volume;
        this._rate = rate;
        this.channel = channel;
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
                // Setting a volume of 0 or less while playing stops the loop and stores 0, so the
                // next Play starts silent.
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

    public float rate
    {
        get
        {
            return _rate;
        }
        set
        {
            this._rate = value;
            Audio.SetRate(stream, value);
        }
    }

    public bool isPlaying { get; private set; }

    public int stream { get; private set; }

    /// <summary>
    /// Does nothing while already playing; if Audio returns -1, the loop stays marked as stopped.
    /// </summary>
    public void Play()
    {
        if (!isPlaying)
        {
            stream = Audio.PlayOnChannel(clip, false, channel, volume, rate, true);
            if (stream > -1)
            {
                isPlaying = true;
            }else
            {
                isPlaying = false;
            }
        }
    }

    public void Stop()
    {
        if (isPlaying)
        {
            Audio.Stop(stream);
            stream = -1;
            isPlaying = false;
        }
    }
}
