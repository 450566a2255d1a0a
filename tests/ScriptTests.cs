// Jobs of the audio, the native audio path and the smaller scripts outside the menu.
using System.Linq;
using PelviNia.AndroidNativeAudio;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

public class ScriptTests {
    [Fact]
    public void AudioPlaysOnPooledSourcesWithChannelsVolumeRatePausesAndStops() {
        Play.Start("mainmenu");
        Play.Do("frames 2");
        AudioSource[] pool = GameObject.FindGameObjectWithTag("Cross Scene").GetComponentsInChildren<AudioSource>();
        Assert.Equal(16, pool.Length);
        Channel channel = new Channel();
        Audio.PlayOnChannel(Audio.clipThruster, false, channel, 1, 1, true);
        Assert.True(Play.Playing("thruster"));
        int beat = Audio.PlayOnChannel(Audio.clipHeartbeat, false, channel);
        Assert.False(Play.Playing("thruster"));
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
        Assert.Null(source.clip);

        int a = Audio.Play(Audio.clipThruster, false, 1, 1, true), b = Audio.Play(Audio.clipThruster, false, 1, 1, true);
        Audio.PauseAll();
        Assert.False(Play.Playing("thruster"));
        Audio.ResumeAll();
        Assert.Equal(2, pool.Count(s => s.isPlaying && s.clip.name == "thruster"));
        Audio.Stop(a);
        Audio.Stop(b);
        Play.NoErrors();
    }

    [Fact]
    public void AndroidNativeAudioDrivesTheSoundPool() {
        AndroidNativeAudio.makePool(8);
        AndroidJavaObject soundPool = AndroidJavaObject.instances.Last(o => o.className == "android.media.SoundPool");
        Assert.Equal(new object[] { 8, 3, 0 }, soundPool.constructorArgs);
        int clip = AndroidNativeAudio.load("Sound/coin.wav");
        Assert.Contains(AndroidJavaObject.instances, o => o.calls.Contains("openFd") && (string)o.callArgs[o.calls.IndexOf("openFd")][0] == "Sound/coin.wav");
        AndroidNativeAudio.play(clip, 0.5f, 0.5f, 1, -1, 1.2f);
        Assert.Equal(new object[] { clip, 0.5f, 0.5f, 1, -1, 1.2f }, soundPool.callArgs.Last());
        AndroidNativeAudio.pause(7);
        AndroidNativeAudio.resume(7);
        AndroidNativeAudio.setVolume(7, 0.4f);
        Assert.Equal(new object[] { 7, 0.4f, 0.4f }, soundPool.callArgs.Last());
        AndroidNativeAudio.setRate(7, 1.5f);
        AndroidNativeAudio.stop(7);
        AndroidNativeAudio.pauseAll();
        AndroidNativeAudio.resumeAll();
        Assert.Equal(new[] { "load", "play", "pause", "resume", "setVolume", "setRate", "stop", "autoPause", "autoResume" }, soundPool.calls);
    }

    [Fact]
    public void WheelSpinsUnderTheArrowKeysAndFeedsItsMotion() {
        Play.Start("wheel");
        Play.Do("key up down", "frames 60", "key up up");
        Rigidbody wheel = Play.Get<Rigidbody>("Wheel");
        Assert.True(wheel.angularVelocity.x < -10);
        Material motion = Play.Get<SpriteRenderer>("Wheel/Motion Vectors").material;
        Assert.Equal(Mathf.Clamp(-wheel.angularVelocity.x / 100f, -.25f, .25f), motion.GetFloat("_MotionAmount"), 2);
        Play.NoErrors();
    }

    [Fact]
    public void MaterialFactoryMakesOneMaterialPerShaderUntilDisposed() {
        MaterialFactory factory = new MaterialFactory();
        Material blur = factory.Get("Hidden/Post FX/Blur");
        Assert.Same(blur, factory.Get("Hidden/Post FX/Blur"));
        Assert.Equal("PostFX - Blur", blur.name);
        Assert.NotSame(blur, factory.Get("Hidden/Post FX/Grain"));
        factory.Dispose();
        Assert.True(blur == null);
        Assert.NotSame(blur, factory.Get("Hidden/Post FX/Blur"));
    }
}
