/*
 * Plays its AudioSource after setting the volume from Setting.Instance.VolumnDirectHit, so a
 * changed setting applies on the next play.
 */
using UnityEngine;

public class DirectWav : MonoBehaviour
{
    [SerializeField] private AudioSource source;

    public void Play()
    {
        source.volume = Setting.Instance.VolumnDirectHit;
        source.Play();
    }
}
