/*
 * Plays the looping "hydraulic" sound for a set time. Each public method stops the current clip
 * and cancels any earlier timer before starting, so only the latest call decides when the sound
 * ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerAnimSounds : MonoBehaviour
{
    public void PlayTowSound()
    {
        AudioManager.instance.StopSoundClip();
        AudioManager.instance.PlaySoundClip("hydraulic", true);
        // Cancels a pending stop, so an older timer cannot cut off the new sound: PlayTowSound at
        // 0 s and then PlayLongTowSound at 0.5 s stop the sound at 10.5 s.
        StopAllCoroutines();
        StartCoroutine(StopHydraulicCr(1f));
    }
    public void PlayLongTowSound()
    {
        AudioManager.instance.StopSoundClip();
        AudioManager.instance.PlaySoundClip("hydraulic", true);
        StopAllCoroutines();
        StartCoroutine(StopHydraulicCr(10f));
    }

    IEnumerator StopHydraulicCr(float time)
    {
        yield return new WaitForSeconds(time);
        StopTowSound();
    }

    /// <summary>
    /// Stops whatever AudioManager is playing now, which may be a clip started somewhere else.
    /// </summary>
    public void StopTowSound()
    {
        AudioManager.instance.StopSoundClip();
    }

}
