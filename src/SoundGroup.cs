/*
 * Plays one randomly chosen sound from the group through AudioManager.
 */
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class SoundGroup
{
    public string name;
    public List<Sound> sounds;

    public void play(float volumeScale = -1f)
    {
        int n = Random.Range(0, sounds.Count);

        Sound primary = sounds[n];
        // A scale of -1 means the sound's own volume is used; any other value scales it, so 0.8
        // with 0.5 gives 0.4.
        float vol = (volumeScale == -1f) ? primary.volume : (primary.volume * volumeScale);
        AudioManager.instance.play(primary, vol, primary.pitch);
    }
}
