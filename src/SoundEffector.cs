/*
 * Plays a clip on the singleton's AudioSource, replacing its current clip; Start must have run
 * first to assign audioSource.
 */
using UnityEngine;

public class SoundEffector : Singleton<SoundEffector>
{
	private AudioSource audioSource;

	void Start()
	{
		audioSource = GetComponent<AudioSource>();
	}

	public static void Play(AudioClip clip)
	{
		Singleton<SoundEffector>.instance.audioSource.clip = clip;
		Singleton<SoundEffector>.instance.audioSource.Play();
	}
}
