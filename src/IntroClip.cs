/*
 * Plays a movie texture and its sound once. On any key press, or once the movie has stopped, it
 * stops the audio, shows the canvas and destroys itself; that destruction triggers OnDestroy,
 * which loads the scene at index NextScene.
 */
using UnityEngine;

public class IntroClip : MonoBehaviour {

    public GameObject canvas;
    public int NextScene;

    void Awake()
    {
        ((MovieTexture)GetComponent<Renderer>().material.mainTexture).loop = false;
        ((MovieTexture)GetComponent<Renderer>().material.mainTexture).Play();
        GetComponent<AudioSource>().Play();
    }

    void LoadNextLevel()
    {
        GetComponent<AudioSource>().Stop();
        canvas.SetActive(true);
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        Application.LoadLevel(NextScene);
    }

    void Update()
    {
        if (Input.anyKeyDown)
        {
            ((MovieTexture)GetComponent<Renderer>().material.mainTexture).Stop();
            LoadNextLevel();
        }

        if(!((MovieTexture)GetComponent<Renderer>().material.mainTexture).isPlaying)
        {
            LoadNextLevel();
        }
    }

}
