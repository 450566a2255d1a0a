// Jobs of the audio, the native audio path and the smaller scripts outside the menu.
using System.Linq;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

public class ScriptTests {
    [Fact]
    public void AudioPlaysOnPooledSourcesWithChannelsVolumeRatePausesAndStops() {
        Play.Start("mainmenu");
        Play.Do("frames 2");
        AudioSource[] pool = GameObject.FindGameObjectWithTag("Cross Scene").GetComponentsInChildren<AudioSource>();
        // The cross-scene object holds a pool of 16 audio sources, and every later lookup searches
        // this same array.
        Assert.Equal(16, pool.Length);
        Channel channel = new Channel();
        Audio.PlayOnChannel(Audio.clipThruster, false, channel, 1, 1, true);
        Assert.True(Play.Playing("thruster"));
        // Playing a second sound on the same channel stops the first, as the next assertion
        // checks.
        int beat = Audio.PlayOnChannel(Audio.clipHeartbeat, false, channel);
        Assert.False(Play.Playing("thruster"));
        // Single requires exactly one playing heartbeat source, so the sound's id must map to one
        // pooled source.
        AudioSource source = pool.Single(s => s.isPlaying && s.clip.name == "heartbeat");
        Audio.SetVolume(beat, 0.3f);
        Audio.SetRate(beat, 2);
        Assert.Equal(0.3f, source.volume);
        Assert.Equal(2f, source.pitch);
        Audio.Pause(beat);
        Play.Do("frames 60");
        Assert.False(source.isPlaying);
        Audio.Resume(beat);
        Assert.True(source.isPlaying);
        Audio.Stop(beat);
        Assert.False(source.isPlaying);
        // Stop also clears the source's clip, which frees the source for reuse.
        Assert.Null(source.clip);

        int a = Audio.Play(Audio.clipThruster, false, 1, 1, true), b = Audio.Play(Audio.clipThruster, false, 1, 1, true);
        Audio.PauseAll();
        Assert.False(Play.Playing("thruster"));
        Audio.ResumeAll();
        Assert.Equal(2, pool.Count(s => s.isPlaying && s.clip.name == "thruster"));
        Audio.PauseAll();
        // A sound stopped while paused must not come back on ResumeAll, so only b is counted as
        // playing afterwards.
        Audio.Stop(a);
        Audio.ResumeAll();
        Assert.Equal(1, pool.Count(s => s.isPlaying && s.clip.name == "thruster"));
        Audio.Stop(b);

        // At double rate a single sound is over in half its length and can be played again.
        AudioSingle beatTwice = new AudioSingle(Audio.clipHeartbeat, false, 1, 2);
        beatTwice.Play();
        // Waits the clip's full-rate duration times 30, plus 3 frames, so a 2 s clip gives 63
        // frames, well past the halved length.
        Play.Do("frames " + (int)(Audio.GetClipDuration(Audio.clipHeartbeat) * 30 + 3));
        Assert.False(beatTwice.isPlaying);
        Play.NoErrors();
    }

    [Fact]
    public void OnAndroidTheClipsLoadIntoTheSoundPoolAndPlayThere() {
        // A new start on Android: the cross-scene object, whose Awake loads the audio, is made again.
        Object.DestroyImmediate(GameObject.FindGameObjectWithTag("Cross Scene"));
        try {
            Play.Start("demo", platform: "Android");
            // Last picks the SoundPool created by this start rather than any earlier instance.
            AndroidJavaObject soundPool = AndroidJavaObject.instances.Last(o => o.className == "android.media.SoundPool");
            // The first constructor argument, 16, matches the size of the source pool on the
            // desktop path.
            Assert.Equal(new object[] { 16, 3, 0 }, soundPool.constructorArgs);
            int[] clips = Audio.clipsConnect.Concat(new[] { Audio.clipThruster, Audio.clipCoin, Audio.clipShotHit, Audio.clipButtonClick, Audio.clipError }).ToArray();
            // The clip ids must all differ, or two clips would share one SoundPool slot.
            Assert.Equal(clips.Length, clips.Distinct().Count());
            Assert.Contains(AndroidJavaObject.instances, o => o.calls.Contains("openFd") && o.callArgs.Any(a => "Sound/coin.wav".Equals(a[0])));

            Play.Do("frames 2", "click \"Canvas/Pause Button\"", "frames 2");
            // The last play call carries the button-click id, volumes 1, priority 1, no loop and
            // rate 1.
            Assert.Equal(new object[] { Audio.clipButtonClick, 1f, 1f, 1, 0, 1f }, soundPool.callArgs[soundPool.calls.LastIndexOf("play")]);
            Play.Do("click \"Canvas/Pause/Panel/Standard Buttons/Resume Button\"", "frames 2");
            Assert.Contains("stop", soundPool.calls);
            Play.NoErrors();
        } finally {
            // Cleanup runs even on failure, so later tests get a freshly built cross-scene object.
            Object.DestroyImmediate(GameObject.FindGameObjectWithTag("Cross Scene"));
        }
    }

    [Fact]
    public void WheelSpinsUnderTheArrowKeysAndFeedsItsMotion() {
        Play.Start("wheel");
        Play.Do("key up down", "frames 60", "key up up");
        Rigidbody wheel = Play.Get<Rigidbody>("Wheel");
        Assert.True(wheel.angularVelocity.x < -10);
        Material motion = Play.Get<SpriteRenderer>("Wheel/Motion Vectors").material;
        // Expected value is the negated x spin over 100, clamped to ±0.25 and compared to 2
        // decimals; for example, x = -30 gives 0.3, clamped to 0.25.
        Assert.Equal(Mathf.Clamp(-wheel.angularVelocity.x / 100f, -.25f, .25f), motion.GetFloat("_MotionAmount"), 2);
        Play.NoErrors();
    }

    [Fact]
    public void MaterialFactoryMakesOneMaterialPerShaderUntilDisposed() {
        MaterialFactory factory = new MaterialFactory();
        Material blur = factory.Get("Hidden/Post FX/Blur");
        // Get caches by shader name, so a repeated name returns the same material.
        Assert.Same(blur, factory.Get("Hidden/Post FX/Blur"));
        Assert.Equal("PostFX - Blur", blur.name);
        Assert.NotSame(blur, factory.Get("Hidden/Post FX/Grain"));
        factory.Dispose();
        // Unity's overloaded equality reports a destroyed material as null even though the
        // reference remains.
        Assert.True(blur == null);
        // After Dispose, the cache no longer holds the old material, so Get builds a new one.
        Assert.NotSame(blur, factory.Get("Hidden/Post FX/Blur"));
    }
}
