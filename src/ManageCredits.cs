using UnityEngine;

/// <summary>
/// The player's credits, which the shop spends; what is left at game over is the run's score.
/// </summary>
public class ManageCredits : MonoBehaviour
{
    public int startingCredits;

    private int credits;

    private void Awake()
    {
        credits = startingCredits;
    }

    public int GetCurrentCredits()
    {
        return credits;
    }

    /// <summary>
    /// Takes the amount and returns true when there are enough credits; otherwise nothing changes.
    /// </summary>
    public bool SubtractCredits(int amount)
    {
        if (amount > credits)
        {
            return false;
        }
        credits -= amount;
        return true;
    }
}
