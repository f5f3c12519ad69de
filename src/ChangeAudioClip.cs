using UnityEngine;
using System.Collections;

public class ChangeAudioClip : MonoBehaviour {

    AudioSource source;
    float baseVolume;
    bool isFadingIn = false;

	// Initializing variables
	void Awake () {
        source = GetComponent<AudioSource>();
        // FadeIn returns to this level, taken from the source at Awake.
        baseVolume = source.volume;
    }
    
    public void FadeOut(float time = 4f)
    {
        StartCoroutine("CRFadeOut", time);
    }

    IEnumerator CRFadeOut(float time)
    {
        StopCoroutine("CRFadeIn");
        // Just in case; a silent source keeps the level to return to
        if (!isFadingIn && source.volume > 0f)
            baseVolume = source.volume;
        float elapsedTime = 0f;
        while (source.volume > 0f)
        {
            source.volume = Mathf.Lerp(baseVolume, 0f, elapsedTime);
            // elapsedTime goes from 0 to 1 over time seconds; with time 4 at 60 fps each frame
            // adds about 0.004.
            elapsedTime += Time.deltaTime / time;
            yield return new WaitForSeconds(0.01f);
            
        }
        yield break;
    }

    public void FadeIn(float time = 4f)
    {
        StartCoroutine("CRFadeIn", time);
    }

    IEnumerator CRFadeIn(float time)
    {
        StopCoroutine("CRFadeOut");
        isFadingIn = true;
        float elapsedTime = 0f;
        while (source.volume < baseVolume)
        {
            source.volume = Mathf.Lerp(0f, baseVolume, elapsedTime);
            elapsedTime += Time.deltaTime / time;
            yield return new WaitForSeconds(0.01f);

        }

        isFadingIn = false;
        yield break;
    }

    public void Play(AudioClip clip)
    {
        // Restarts only for a different clip, so the same clip keeps playing.
        if (clip != source.clip)
        {
            source.clip = clip;
            source.Play();
        }
    }


    /// <summary>
    /// Fades the current clip source out, changes the audio clip and fades it back in
    /// </summary>
    /// <param name="clip">New audio clip</param>
    /// <param name="time">The amount of time to fade in and out in total</param>
    public IEnumerator FadeTo(AudioClip clip, float time)
    {
        // Must be run with StartCoroutine. Each half takes half the time, e.g. 4 gives 2 s out and
        // 2 s in.
        yield return StartCoroutine("CRFadeOut", time / 2f);
        Play(clip);
        yield return StartCoroutine("CRFadeIn", time / 2f);
        
    }
}
