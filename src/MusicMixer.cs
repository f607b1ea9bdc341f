/*
 * Keeps one music player alive across scene loads and keeps it playing. The first instance to wake
 * marks itself as the static owner and survives loads; later copies destroy themselves. Update
 * picks a track whenever nothing is playing.
 */
using System.Collections.Generic;
using UnityEngine;

public class MusicMixer : MonoBehaviour
{
    private static bool Instanced;

    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public List<AudioSource> MusicList = new List<AudioSource>();

    private AudioSource CurrentMusic;

    private void Awake()
    {
        // Instanced is never cleared in this class, so it keeps blocking new players even after
        // the first one is gone.
        if (!Instanced)
        {
            DontDestroyOnLoad(gameObject);
            Instanced = true;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {

    }

    private void Update()
    {
        // Protect from null ref
        if (MusicList.Count > 0)
        {
            // Check current music playing or null
            if (CurrentMusic == null || !CurrentMusic.isPlaying)
            {
                // Default to first or one available
                if (MusicList.Count == 1)
                {
                    CurrentMusic = MusicList[0];
                }
                else
                {
                    // Get a random one
                    var music = MusicList.GetRandom();
                    // The random pick may equal the track that just ended, in which case that
                    // track is simply played again.
                    if (music != CurrentMusic)
                    {
                        CurrentMusic = music;
                    }
                }

                CurrentMusic.Play();
            }
        }
    }
}
