/*
 * Keeps the name of the ammo equipped at each of four locations in a singleton that Shop reads and
 * writes; front starts as Blast and the others as none.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ShopManager : MonoBehaviour
{
    public string equippedAmmoFront = "Blast";
    public string equippedAmmoRear = "none";
    public string equippedAmmoTop = "none";
    public string equippedAmmoBottom = "none";

    public static ShopManager Instance { get; private set; }

    private void Awake()
    {
        // The last instance to wake becomes Instance.
        Instance = this;
    }
    /// <summary>
    /// Unknown locations change nothing.
    /// </summary>
    public void SetEquippedAmmo(string ammo, string location)
    {
        if (location == "front")
        {
            equippedAmmoFront = ammo;
        }
        else if (location == "rear")
        {
            equippedAmmoRear = ammo;
        }
        else if (location == "top")
        {
            equippedAmmoTop = ammo;
        }
        else if (location == "bottom")
        {
            equippedAmmoBottom = ammo;
        }
    }
}
