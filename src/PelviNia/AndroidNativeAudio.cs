/*
 * Plays sound effects on Android through the platform's SoundPool, reached over the Java bridge.
 * makePool creates the pool; load opens a file of the app's assets (where the streaming assets
 * are packed) and returns the pool's sample ID; play returns the pool's stream ID, which the other
 * calls take. pauseAll and resumeAll pause and resume every stream of the pool.
 */
using UnityEngine;

namespace PelviNia.AndroidNativeAudio {
	public static class AndroidNativeAudio {
		const int STREAM_MUSIC = 3;

		static AndroidJavaObject soundPool;
		static AndroidJavaObject assets;

		public static void makePool(int maxStreams) {
			soundPool = new AndroidJavaObject("android.media.SoundPool", maxStreams, STREAM_MUSIC, 0);
			AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
			assets = activity.Call<AndroidJavaObject>("getAssets");
		}

		public static int load(string audioPath) {
			AndroidJavaObject descriptor = assets.Call<AndroidJavaObject>("openFd", audioPath);
			return soundPool.Call<int>("load", descriptor, 1);
		}

		public static int play(int fileID, float leftVolume, float rightVolume, int priority, int loop, float rate) {
			return soundPool.Call<int>("play", fileID, leftVolume, rightVolume, priority, loop, rate);
		}

		public static void pause(int streamID) {
			soundPool.Call("pause", streamID);
		}

		public static void resume(int streamID) {
			soundPool.Call("resume", streamID);
		}

		public static void stop(int streamID) {
			soundPool.Call("stop", streamID);
		}

		public static void setVolume(int streamID, float volume) {
			soundPool.Call("setVolume", streamID, volume, volume);
		}

		public static void setRate(int streamID, float rate) {
			soundPool.Call("setRate", streamID, rate);
		}

		public static void pauseAll() {
			soundPool.Call("autoPause");
		}

		public static void resumeAll() {
			soundPool.Call("autoResume");
		}
	}
}
