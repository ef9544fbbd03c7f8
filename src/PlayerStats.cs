using UnityEngine;

/// <summary>
/// The player's health in bars, full at 5 when the scene starts; it never goes below 0 or above 5.
/// </summary>
public class PlayerStats : MonoBehaviour
{
    const float maxHealth = 5;

    public float Health;

    public static PlayerStats Instance { get; private set; }

    private void Awake()
    {
        // Last Awake wins; no duplicate check.
        Instance = this;
        Health = maxHealth;
    }

    public void TakeDamage(int damage)
    {
        Health -= damage;
        // Hurt ends the run at exactly 0.
        if (Health < 0)
        {
            Health = 0;
        }
    }

    public void Heal(int bars)
    {
        Health += bars;
        if (Health > maxHealth)
        {
            Health = maxHealth;
        }
    }
}
