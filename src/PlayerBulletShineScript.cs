using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Brightens the child light from its starting intensity up to maxIntensity and back down over
/// `duration` seconds. It runs once, when the object starts.
/// </summary>
public class PlayerBulletShineScript : MonoBehaviour
{
    private Light pointLight; // Reference to the light component
    private float originalIntensity; // Intensity of the light before the flash
    public float duration = 0.5f; // Duration of the flash in seconds
    public float maxIntensity = 3.0f; // Maximum intensity of the light

    // Start is called before the first frame update
    void Start()
    {
        // A Light must exist on this object or one of its children, because the next line reads it
        // without a null check.
        pointLight = GetComponentInChildren<Light>(); // Cache the light component
        originalIntensity = pointLight.intensity; // Store the original intensity
        StartCoroutine(Flash()); // Start the flashing coroutine
    }

    public IEnumerator Flash()
    {
        // This coroutine will run once to simulate the flash
        float elapsedTime = 0.0f;

        // Flash up to maxIntensity over half the duration
        while (elapsedTime < (duration / 2))
        {
            // The blend factor goes from 0 toward 1 over duration/2. With duration 0.5, the rise
            // takes 0.25 s. If duration is zero or negative, neither loop runs and the intensity
            // stays unchanged.
            pointLight.intensity = Mathf.Lerp(originalIntensity, maxIntensity, (elapsedTime / (duration / 2)));
            elapsedTime += Time.deltaTime;
            yield return null; // Wait until the next frame
        }

        // Reset the elapsed time for the second part of the flash
        elapsedTime = 0.0f;

        // Quickly decrease back to original intensity over the remaining half of the duration
        while (elapsedTime < (duration / 2))
        {
            pointLight.intensity = Mathf.Lerp(maxIntensity, originalIntensity, (elapsedTime / (duration / 2)));
            elapsedTime += Time.deltaTime;
            yield return null; // Wait until the next frame
        }
    }
}
