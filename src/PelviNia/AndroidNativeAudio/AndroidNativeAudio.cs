/*
 * Wraps three Android listener interfaces as AndroidJavaProxy objects, so that Java callbacks
 * reach C# delegates. Each proxy names its Java interface in the base constructor and implements
 * the interface method under the same lowercase name, because the call is matched by that name.
 * The SoundPool load listener passes on the sample ID. The two MediaPlayer listeners pass on the
 * player's audio session ID.
 */
using UnityEngine;
using System;

namespace PelviNia.AndroidNativeAudio {
	public class OnLoadCompleteListener : AndroidJavaProxy {

		public Action<int> Callback;

		public OnLoadCompleteListener(Action<int> callback) : base("android.media.SoundPool$OnLoadCompleteListener") {
			this.Callback = callback;
		}

		/// <summary>
		/// The status argument is ignored, so the callback gets the sample ID whether or not the
		/// load succeeded.
		/// </summary>
		void onLoadComplete(AndroidJavaObject soundPool, int sampleId, int status) {
			this.Callback(sampleId);
		}
		
	}

	public class OnCompletionListener : AndroidJavaProxy {

		public Action<int> Callback;

		public OnCompletionListener(Action<int> callback) : base("android.media.MediaPlayer$OnCompletionListener") {
			this.Callback = callback;
		}

		void onCompletion(AndroidJavaObject mediaPlayer) {
			this.Callback(mediaPlayer.Call<int>("getAudioSessionId"));
		}

	}

	public class OnPreparedListener : AndroidJavaProxy {

		public Action<int> Callback;

		public OnPreparedListener(Action<int> callback) : base("android.media.MediaPlayer$OnPreparedListener") {
			this.Callback = callback;
		}

		void onPrepared(AndroidJavaObject mediaPlayer) {
			this.Callback(mediaPlayer.Call<int>("getAudioSessionId"));
		}

	}

}
