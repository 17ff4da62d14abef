using UnityEngine;

public class BackgroundAudioScript : MonoBehaviour
{
    private AudioSource audioSource;
    public AudioClip backgroundMusic;

    void Start()
    {
        // Add AudioSource component to the current GameObject
        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.clip = backgroundMusic;
        // Looping keeps the music going until the object or its source is removed.
        audioSource.loop = true; // Set to loop the sound
        audioSource.volume = 0.1f; // Set volume to 10%
        audioSource.playOnAwake = true; // Optionally start playing when the scene begins
        audioSource.Play(); // Play the sound immediately
    }
}
