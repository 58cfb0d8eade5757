/*
 * Plays a one-shot sound, either the clip already set on the object's AudioSource or one passed to
 * SetSE, then destroys its own GameObject once the source stops playing.
 */
using UnityEngine;

public class SeEffect : MonoBehaviour
{
    protected AudioSource source;

    protected void Awake()
    {
        source = GetComponent<AudioSource>();
    }

    private void Start()
    {
        // 프리팹에 지정된 효과음은 생성되자마자 재생.
        if (source.clip != null && !source.isPlaying)
        {
            source.Play();
        }
    }

    public virtual void SetSE(AudioClip clip, float volumn)
    {
        source.clip = clip;
        source.volume = volumn;
        source.Play();
    }

    private void Update()
    {
        if (!source.isPlaying)
        {
            Destroy(gameObject);
        }
    }
}
