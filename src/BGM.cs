/*
 * Plays background music by swapping the singleton's AudioSource clip and restarting playback.
 */
using UnityEngine;

public class BGM : Singleton<BGM> {
    private AudioSource audioSource;
	// Use this for initialization
	void Start () {
        audioSource = GetComponent<AudioSource>();
	}

    public static void Play(AudioClip clip) {
        instance.audioSource.clip = clip;
        instance.audioSource.Play();
    }
}
