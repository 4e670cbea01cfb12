/*
 * Plays music on backgroundSource and effects on soundSource, each clip looked up by name in
 * clips. Awake stores the instance in a static field so other code can reach it.
 */
using System.Linq;
using UnityEngine;

// Фоновая музыка и звуки по имени клипа.
public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;

    public AudioSource backgroundSource;
    public AudioSource soundSource;
    public AudioClip[] clips;

    private void Awake()
    {
        instance = this;
    }

    private AudioClip GetClip(string name)
    {
        // A name not in clips yields null; with duplicate names, the first clip in the array wins.
        return clips.FirstOrDefault(c => c.name == name);
    }

    public void PlayBackgroundClip(string name, bool loop)
    {
        backgroundSource.clip = GetClip(name);
        backgroundSource.loop = loop;
        backgroundSource.Play();
    }

    public void PlaySound(string name)
    {
        soundSource.PlayOneShot(GetClip(name));
    }

    public void PlaySoundClip(string name, bool loop)
    {
        soundSource.clip = GetClip(name);
        soundSource.loop = loop;
        soundSource.Play();
    }

    public void StopSoundClip()
    {
        soundSource.Stop();
    }
}
