/*
 * Restarts the AudioSource clip from the beginning on every collision, cutting off any sound still
 * playing.
 */
using UnityEngine;

public class SoundOnHit : MonoBehaviour {

	private AudioSource _audio;

	void Start () {
		_audio = GetComponent<AudioSource>();
	}

	void OnCollisionEnter( Collision other ) {
		if ( _audio.isPlaying ) {
			_audio.Stop();
		}
		_audio.Play();
	}
}
