/*
 * Plays sound effects through one of two back ends, chosen once in Init. On Android, clip loading
 * and playback go to the native sound pool library; elsewhere, a fixed pool of AudioSources is
 * created under a container object. Clips are referred to by integer IDs and running sounds by
 * integer stream IDs, which callers pass back to Pause, Resume, Stop, SetVolume and SetRate. A
 * Channel allows one stream at a time, because starting a new sound on it stops the previous one.
 * Init must run before any other member, since it creates every dictionary they use.
 */
using UnityEngine;
using System.Collections.Generic;
using PelviNia.AndroidNativeAudio;

public class Audio
{
	/// <summary>
	/// Fractional spread for varied rates: with varyRate, a base rate of 1 becomes a random value
	/// between 0.92 and 1.08.
	/// </summary>
	const float rateVariance = 0.08f;
	
	/// <summary>
	/// Shared channels, so that a new sound on one of them cuts off the sound still running there
	/// instead of overlapping it.
	/// </summary>
	public static Channel channelConnect = new Channel();
    public static Channel channelHeartbeat = new Channel();
	public static Channel channelCoinActivate = new Channel();
	public static Channel channelButtonClick = new Channel();
	
	public static int[] clipsConnect;
    public static int clipThruster;
    public static int clipHeartbeat;
    public static int clipCoin;
    public static int clipCoinCutoff;
    public static int clipShotMiss;
    public static int clipShotHit;
    public static int clipShotMissMuffled;
    public static int clipShotHitMuffled;
    public static int clipDeepPop;
    public static int clipBassExplosion;
    public static int clipButtonClick;
	public static int clipRadarBeep;
	public static int clipSlamDown;
	public static int clipError;
	
    static int nextClipID = 0;
    const string fileExtension = ".wav";

    /// <summary>
    /// Set once in Init from the running platform; every method branches on it, and the non-Android
    /// collections stay null on Android.
    /// </summary>
    static bool ANDROID;

    // Mapping of channels to streams
    static Dictionary<Channel, int> mapChannelToStream;

    // Mapping of clip IDs to clips
    static Dictionary<int, AudioClip> mapIDToClip;

    // Normal audio stuff
    static AudioSource[] normalSources;
    /// <summary>
    /// Streams that currently hold a pooled source. A source counts as free when its clip is null;
    /// Stop and the reclaim step in PlayOnChannel both clear the clip and remove the entry.
    /// </summary>
    static Dictionary<int, AudioSource> normalMapStreamToSource;
    /// <summary>
    /// Sources paused one at a time through Pause; they are not reclaimed while silent, and
    /// ResumeAll leaves them paused.
    /// </summary>
    static HashSet<AudioSource> normalPausedSources;
    /// <summary>
    /// Stream IDs paused by PauseAll; ResumeAll unpauses them and then empties the set.
    /// </summary>
    static HashSet<int> normalPauseAllPaused;
    /// <summary>
    /// Highest 1-based pool slot handed out so far, used only to log a new peak.
    /// </summary>
    static int normalMostStreamsUsed = 0;

    /// <summary>
    /// Handed out in increasing order and not reused, so an old stream ID does not match a later
    /// sound.
    /// </summary>
    static int nextStreamID = 0;

    /// <summary>
    /// maxStreams sets how many sounds can play at once: the size of the AudioSource pool, or the
    /// native pool size on Android. Every clip is loaded before Init returns.
    /// </summary>
    public static void Init(GameObject audioSourceContainer, int maxStreams)
    {
        ANDROID = Application.platform == RuntimePlatform.Android;

        mapChannelToStream = new Dictionary<Channel, int>();
        mapIDToClip = new Dictionary<int, AudioClip>();

        if (!ANDROID)
        {
            normalSources = new AudioSource[maxStreams];
            normalMapStreamToSource = new Dictionary<int, AudioSource>();
            normalPausedSources = new HashSet<AudioSource>();
            normalPauseAllPaused = new HashSet<int>();

            for (int i = 0; i < maxStreams; i++)
            {
                GameObject sourceObj = new GameObject();
                sourceObj.transform.SetParent(audioSourceContainer.transform);
                sourceObj.name = "Audio Stream";

                AudioSource source = sourceObj.AddComponent<AudioSource>();
                source.bypassEffects = true;
                source.bypassListenerEffects = true;
                source.bypassReverbZones = true;

                normalSources[i] = source;
            }
        }
        else
        {
            AndroidNativeAudio.makePool(maxStreams);
        }

        Debug.Log("Loading audio clips");
		
        // Loads the five files connect/connect 0 through connect/connect 4 and keeps one ID per
        // file.
        clipsConnect = LoadRange("connect/connect ", 5);
        clipThruster = Load("thruster");
        clipHeartbeat = Load("heartbeat");
        clipCoin = Load("coin");
        clipCoinCutoff = Load("coin cut-off");
		clipRadarBeep = Load("radar beep");
		
        clipShotMiss = Load("fire/shot miss");
        clipShotHit = Load("fire/shot hit");
        clipShotMissMuffled = Load("fire/shot miss muffled");
        clipShotHitMuffled = Load("fire/shot hit muffled");

        clipDeepPop = Load("explosion/deep pop");
        clipBassExplosion = Load("explosion/bass explosion");
		
		clipSlamDown = Load("slam down");
		
        clipButtonClick = Load("low impact");
		
		clipError = Load("error");
    }

    /// <summary>
    /// Turns name into Sound/&lt;name&gt;.wav and returns a clip ID. On Android the ID comes from
    /// the native load; elsewhere it comes from the counter. On both paths the same file is also
    /// read from streaming assets into an AudioClip stored under that ID, and GetClipDuration reads
    /// that clip.
    /// </summary>
    public static int Load(string name)
    {
        string fileURL = "Sound/" + name + fileExtension;

        int id;
		if (!ANDROID){
            id = nextClipID;
            ++nextClipID;
        }else{
			id = AndroidNativeAudio.load(fileURL);
		}

        // The empty loop waits until the read finishes, so each Load blocks its caller until the
        // file is decoded.
        WWW loader = new WWW("file:" + Application.streamingAssetsPath + "/" + fileURL);
        while (!loader.isDone) ;
        // Dictionary.Add throws if the ID is already present, so one ID never maps to two clips.
        mapIDToClip.Add(id, loader.GetAudioClip(false, false, AudioType.WAV));
        nextClipID++;

        return id;
    }

    public static int[] LoadRange(string baseName, int count)
    {
        int[] result = new int[count];
        for (int i = 0; i < count; i++)
        {
            result[i] = Load(baseName + i);
        }
        return result;
    }

    /// <summary>
    /// Length in seconds of the decoded .wav; the indexer throws for an ID that Load never
    /// returned.
    /// </summary>
    public static float GetClipDuration(int clip)
    {
        return mapIDToClip[clip].length;
    }

    /// <summary>
    /// Plays without a channel, so this sound never cuts off another.
    /// </summary>
    public static int Play(int index, bool varyRate = false, float volume = 1, float rate = 1, bool loop = false)
    {
        return PlayOnChannel(index, varyRate, null, volume, rate, loop);
    }

    /// <summary>
    /// Returns the new stream ID. It returns -1 for a negative clip ID, a null clip, or a full
    /// pool; on Android it returns whatever the native play call returns.
    /// </summary>
    public static int PlayOnChannel(int index, bool varyRate, Channel channel, float volume = 1, float rate = 1, bool loop = false)
    {
        //Check if clip is loaded and can be played
        if (index <= -1)
        {
            Debug.Log("Tried to play unloaded clip");
            return -1;
        }

        // The old stream on this channel is stopped before the new sound starts, even if the new
        // sound then fails, which keeps the map at one stream per channel.
        if (channel != null)
        {
            if (mapChannelToStream.ContainsKey(channel))
            {
                //Stop old stream on same channel
                int oldStream = mapChannelToStream[channel];
                Stop(oldStream);
                mapChannelToStream.Remove(channel);
            }
        }

        //Vary rate
        if (varyRate)
        {
            // Example: rate 1.5 with a random draw of -0.05 becomes 1.5 - 0.075 = 1.425.
            rate = rate + rate * Random.Range(-rateVariance, rateVariance);
        }

        if (!ANDROID)
        {
            AudioClip clip = mapIDToClip[index];
            if (clip == null)
            {
                Debug.Log("Tried to playing null clip");
                return -1;
            }

            // Sources that finished on their own are reclaimed here, not through a callback. They
            // are collected first because the dictionary cannot be changed while it is being
            // enumerated.
            LinkedList<KeyValuePair<int, AudioSource>> toDelete = new LinkedList<KeyValuePair<int, AudioSource>>();

            foreach (KeyValuePair<int, AudioSource> entry in normalMapStreamToSource)
            {
                int stream = entry.Key;
                AudioSource source = entry.Value;

                // A source that is silent only because Pause or PauseAll stopped it still counts
                // as in use.
                if (!source.isPlaying && !normalPausedSources.Contains(source) && !normalPauseAllPaused.Contains(stream))
                {
                    toDelete.AddLast(entry);
                }
            }

            foreach (KeyValuePair<int, AudioSource> entry in toDelete)
            {
                int stream = entry.Key;
                AudioSource source = entry.Value;

                source.clip = null;
                normalMapStreamToSource.Remove(stream);

                if (normalPausedSources.Contains(source))
                {
                    normalPausedSources.Remove(source);
                }

                if (normalPauseAllPaused.Contains(stream))
                {
                    normalPauseAllPaused.Remove(stream);
                }
            }

            // When a source is found, i is its 1-based position; for example, 3 when the first two
            // sources are busy.
            int i = 0;
            AudioSource useSource = null;
            foreach (AudioSource source in normalSources)
            {
                i++;
                if (source.clip == null)
                {
                    useSource = source;
                    break;
                }
            }

            if (useSource != null)
            {
                if (i > normalMostStreamsUsed)
                {
                    normalMostStreamsUsed = i;
                    Debug.Log("Most streams at once: " + i);
                }

                useSource.clip = clip;
                useSource.loop = loop;

                useSource.volume = volume;
                useSource.pitch = rate;

                useSource.time = 0;

                float oldScale = Time.timeScale;
                Time.timeScale = 1;
                useSource.Play();
                Time.timeScale = oldScale;

                // The ID is registered before the counter moves on, so the first sound gets stream
                // 0.
                int streamID = nextStreamID;
                normalMapStreamToSource.Add(streamID, useSource);

                //Register the new sound on the channel
                if (channel != null)
                {
                    mapChannelToStream.Add(channel, streamID);
                }

                ++nextStreamID;

                return streamID;
            }
            else
            {
                Debug.Log("All audio sources are in use");
            }

            return -1;
        }
        else
        {
            // Left and right volume get the same value and priority is 1. Following Android's
            // SoundPool, loop -1 repeats until stopped and 0 plays once; this path has no
            // free-source search and no null-clip check.
            int stream = AndroidNativeAudio.play(index, volume, volume, 1, loop ? -1 : 0, rate);

            //Register the new sound on the channel
            if (channel != null)
            {
                mapChannelToStream.Add(channel, stream);
            }
            return stream;
        }
    }

    /// <summary>
    /// On the non-Android path, the source is marked as individually paused, so PlayOnChannel does
    /// not reclaim it and ResumeAll does not restart it.
    /// </summary>
    public static void Pause(int stream)
    {
        if (!ANDROID)
        {
            if (normalMapStreamToSource.ContainsKey(stream))
            {
                AudioSource source = normalMapStreamToSource[stream];

                if (source.isPlaying)
                {
                    source.Pause();

                    if (!normalPausedSources.Contains(source))
                    {
                        normalPausedSources.Add(source);
                    }
                }
                else
                {
                    Debug.Log("Tried to pause stopped stream");
                }
            }
            else
            {
                Debug.Log("Tried to pause non-existing stream");
            }
        }
        else
        {
            AndroidNativeAudio.pause(stream);
        }
    }

    /// <summary>
    /// Clears both pause marks, so a stream paused by Pause and then by PauseAll restarts with a
    /// single Resume.
    /// </summary>
    public static void Resume(int stream)
    {
        if (!ANDROID)
        {
            if (normalMapStreamToSource.ContainsKey(stream))
            {
                AudioSource source = normalMapStreamToSource[stream];
                source.UnPause();

                if (normalPausedSources.Contains(source))
                {
                    normalPausedSources.Remove(source);
                }

                if (normalPauseAllPaused.Contains(stream))
                {
                    normalPauseAllPaused.Remove(stream);
                }
            }
            else
            {
                Debug.Log("Tried to resume non-existing stream");
            }
        }
        else
        {
            AndroidNativeAudio.resume(stream);
        }
    }

    /// <summary>
    /// Unknown IDs are ignored without a log. The channel map keeps its entry, and the later Stop
    /// of that ID from PlayOnChannel then finds nothing to do.
    /// </summary>
    public static void Stop(int stream)
    {
        if (!ANDROID)
        {
            if (normalMapStreamToSource.ContainsKey(stream))
            {
                AudioSource source = normalMapStreamToSource[stream];
                normalMapStreamToSource.Remove(stream);

                source.Stop();
                // Clearing the clip puts the source back into the free pool.
                source.clip = null;

                if (normalPausedSources.Contains(source))
                {
                    normalPausedSources.Remove(source);
                }

                if (normalPauseAllPaused.Contains(stream))
                {
                    normalPauseAllPaused.Remove(stream);
                }
            }
        }
        else
        {
            AndroidNativeAudio.stop(stream);
        }
    }

    /// <summary>
    /// Applies only to a live stream; on the non-Android path an unknown ID is logged and otherwise
    /// ignored.
    /// </summary>
    public static void SetVolume(int stream, float volume)
    {
        if (!ANDROID)
        {
            if (normalMapStreamToSource.ContainsKey(stream))
            {
                normalMapStreamToSource[stream].volume = volume;
            }
            else
            {
                Debug.Log("Tried to set volume of non-existing stream");
            }
        }
        else
        {
            AndroidNativeAudio.setVolume(stream, volume);
        }
    }

    public static void SetRate(int stream, float rate)
    {
        if (!ANDROID)
        {
            if (normalMapStreamToSource.ContainsKey(stream))
            {
                normalMapStreamToSource[stream].pitch = rate;
            }
            else
            {
                Debug.Log("Tried to set rate of non-existing stream");
            }
        }
        else
        {
            AndroidNativeAudio.setRate(stream, rate);
        }
    }

    /// <summary>
    /// Pauses every playing stream and records it for ResumeAll. Streams recorded by an earlier
    /// PauseAll are paused again and stay recorded, so two PauseAll calls need only one ResumeAll.
    /// </summary>
    public static void PauseAll()
    {
        if (!ANDROID)
        {
            foreach (KeyValuePair<int, AudioSource> entry in normalMapStreamToSource)
            {
                int stream = entry.Key;
                AudioSource source = entry.Value;

                if (source.isPlaying || normalPauseAllPaused.Contains(stream))
                {
                    source.Pause();

                    normalPauseAllPaused.Add(stream);
                }
            }
        }
        else
        {
            AndroidNativeAudio.pauseAll();
        }
    }

    /// <summary>
    /// Restarts only the streams that PauseAll recorded, leaves individually paused ones paused,
    /// and then forgets the whole set.
    /// </summary>
    public static void ResumeAll()
    {
        if (!ANDROID)
        {
            foreach (int stream in normalPauseAllPaused)
            {
                AudioSource source = normalMapStreamToSource[stream];

                if (!normalPausedSources.Contains(source))
                {
                    source.UnPause();
                }
            }

            normalPauseAllPaused.Clear();
        }
        else
        {
            AndroidNativeAudio.resumeAll();
        }
    }
}
