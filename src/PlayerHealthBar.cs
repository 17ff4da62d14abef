using UnityEngine;
using UnityEngine.UI;

public class PlayerHealthBar : MonoBehaviour
{
    [SerializeField]
    private Slider healthbar; // Reference to the Slider component
    [SerializeField]
    private Image fillImage;  // Reference to the fill part of the Slider
    [SerializeField]
    private int maxHealth = 100; // Maximum health
    private int health;           // Current health

    private void Start()
    {
        health = maxHealth;  // Initialize health to max
        healthbar.maxValue = maxHealth; // Ensure the slider's max is correctly set
        healthbar.value = maxHealth;    // Set slider to max
        UpdateHealthBarColor();
    }

    /// <summary>
    /// Add or subtract health. Will clamp health between 0 and maxHealth.
    /// Returns true when health dropped to 0, after resetting it to maxHealth.
    /// </summary>
    /// <param name="value">Amount to add/subtract from the health</param>
    public bool AddHealth(int value)
    {
        // Negative values damage and positive values heal. For example, at 30 health a value of
        // -45 clamps to 0, is reported as a death, and resets to maxHealth.
        health += value;
        if (health > maxHealth)
        {
            health = maxHealth;
        }
        else if (health <= 0)
        {
            health = 0;
        }

        healthbar.value = health;
        // The slider is set to 0 and then back to max in the same call, so the bar never shows
        // empty.
        if (health == 0)
        {
            // Callers get true once per death, with health already full again.
            health = maxHealth; // Reset health to max on respawn
            healthbar.value = health;
            UpdateHealthBarColor();
            return true;
        }
        UpdateHealthBarColor();
        return false;
    }

    private void UpdateHealthBarColor()
    {
        // Color changing based on health
        if (health > 95) fillImage.color = new Color(0.5f, 1f, 0f);
        else if (health > 90) fillImage.color = new Color(0.4f, 1f, 0f);
        else if (health > 85) fillImage.color = new Color(0.3f, 1f, 0f);
        else if (health > 80) fillImage.color = new Color(0.2f, 1f, 0f);
        else if (health > 60) fillImage.color = new Color(0f, 0.8f, 0f); // Green
        else if (health > 55) fillImage.color = new Color(0.3f, 0.8f, 0f); // Yellow-Green
        else if (health > 50) fillImage.color = new Color(0.4f, 0.8f, 0f); // Yellow-Green
        else if (health > 40) fillImage.color = Color.yellow; // Yellow extra
        else if (health > 35) fillImage.color = new Color(1f, 1f, 0f); // Yellow extra
        else if (health > 30) fillImage.color = new Color(1f, 0.8f, 0f); // Yellow-Orange
        else if (health > 20) fillImage.color = new Color(1f, 0.5f, 0f); // Orange
        else if (health > 10) fillImage.color = new Color(1f, 0.25f, 0f); // Orange-Red
        else fillImage.color = Color.red; // Red
    }
}
