using UnityEngine;

public class FireAudioScript : MonoBehaviour
{
    private AudioSource audioSource;
    public AudioClip fireSound;

    void Start()
    {
        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.clip = fireSound;
        audioSource.playOnAwake = false; // Set to false to play sound manually
        // Full 3D blend, so loudness depends on the distance from the listener: full within 1 unit
        // and fading out toward 15.
        audioSource.spatialBlend = 1.0f; // 1.0 makes the audio 3D
        audioSource.minDistance = 1f; // Adjust for audio attenuation
        audioSource.maxDistance = 15f; // Sound falloff settings
    }

    public void Play()
    {
        // Playing again restarts the clip, so a newer shot cuts off an older one still sounding.
        audioSource.Play();
    }
}
