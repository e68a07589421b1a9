using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
public class MoviePlayer : MonoBehaviour {
    public MovieTexture movie;
    public bool loop;
    AudioSource m_audio;

    public void Start() {
        StartMovie();
    }

    public void Update() {
    }

    void StartMovie() {
        // Needs a RawImage here; the AudioSource is guaranteed by RequireComponent.
        GetComponent<RawImage>().texture = movie;
        m_audio = GetComponent<AudioSource>();
        m_audio.clip = movie.audioClip;
        // The loop flag is copied onto both the movie and the audio source.
        movie.loop = loop;
        m_audio.loop = loop;
        movie.Play();
        m_audio.Play();
    }
}
