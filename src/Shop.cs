/*
 * Runs an in-world shop. When the player enters its trigger, it hides the player, shows the cursor
 * and opens the shop UI with every submenu and message closed. Item buttons write the current
 * selection through SetSelectedItemName, SetSelectedItemLocation and SetSelectedItemPrice into
 * static fields, so all Shop instances share one selection. Buy reads that selection to either
 * heal the player or equip ammo at a location, spending credits through ManageCredits, and each
 * attempt ends with one of four messages shown for 1.5 seconds. Health prices grow with each
 * successful health purchase up to maxHealthPrice, and Cancel closes an open submenu before it
 * leaves the shop.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Shop : MonoBehaviour
{
    public GameObject shopUI;
    public GameObject player;


    /// <summary>
    /// Bullet objects per location; in Buy, 01 to 04 stand for Blast, Phase, Rapid and Phlox.
    /// </summary>
    public GameObject bulletsFront_01;
    public GameObject bulletsFront_02;
    public GameObject bulletsFront_03;
    public GameObject bulletsFront_04;
    public GameObject bulletsRear_01;
    public GameObject bulletsRear_02;
    public GameObject bulletsRear_03;
    public GameObject bulletsRear_04;

    public GameObject bulletsTop_01;
    public GameObject bulletsTop_02;
    public GameObject bulletsTop_03;
    public GameObject bulletsTop_04;

    public GameObject bulletsBottom_01;
    public GameObject bulletsBottom_02;
    public GameObject bulletsBottom_03;
    public GameObject bulletsBottom_04;

    public GameObject shopMenuAmmoFront;
    public GameObject shopMenuAmmoRear;
    public GameObject shopMenuAmmoTop;
    public GameObject shopMenuAmmoBottom;
    public GameObject shopMenuHealthReplenish;

    public GameObject shopPriceValueUIObject;
    public GameObject shopPriceTextUIObject;
    public GameObject shopBuySectionObject;
    public GameObject shopSubMenuBackgroundObject;

    public GameObject defaultShopButton;
    public GameObject rearShopButton;
    public GameObject topShopButton;
    public GameObject bottomShopButton;
    public GameObject replenishShopButton;

    /// <summary>
    /// Static, so they are assigned by whichever Shop runs Start last and are shared by all.
    /// </summary>
    static TMP_Text shopPriceValue;
    static TMP_Text shopPriceText;




    /// <summary>
    /// Price shown and charged for the selected health item, after the multiplier and the cap.
    /// </summary>
    int healthPrice;
    public int healthPurchasedMultiplier;
    /// <summary>
    /// Starts at 1 in Start and is multiplied by healthPurchasedMultiplier after each successful
    /// health purchase.
    /// </summary>
    int healthPriceMultiplier;
    int healthPurchasedCount;
    public int maxHealthPrice;


    public GameObject insufficientFunds;
    public GameObject alreadyEquipped;
    public GameObject tooMuchHealthUI;
    public GameObject purchasedUI;
    public GameObject leaveTextEsc;

    /// <summary>
    /// True while a submenu is open; Update uses it to choose between closing the submenu and
    /// exiting.
    /// </summary>
    bool subMenuActive;

    /// <summary>
    /// Stops a second entry from reopening the shop until OnTriggerExit clears it.
    /// </summary>
    bool enteredShop = false;

    /// <summary>
    /// Current selection, written by item buttons and read by Buy.
    /// </summary>
    static string selectedItemName;
    static string selectedItemLocation;
    static int selectedItemPrice;
    /// <summary>
    /// Unmultiplied price, kept so Buy can recompute the health price after the multiplier changes.
    /// </summary>
    static int selectedItemBasePrice;

    private void Start()
    {
        healthPriceMultiplier = 1;
        shopPriceValue = shopPriceValueUIObject.GetComponent<TMP_Text>();
        shopPriceText = shopPriceTextUIObject.GetComponent<TMP_Text>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player" && !enteredShop)
        {
            enteredShop = true;
            PlayManager.Instance.SetShopState(true);
            // The player is deactivated while shopping and reactivated in Exit.
            player.SetActive(false);
            Cursor.visible = true;
            shopUI.SetActive(true);
            leaveTextEsc.SetActive(true);
            shopBuySectionObject.SetActive(false);
            purchasedUI.SetActive(false);
            alreadyEquipped.SetActive(false);
            tooMuchHealthUI.SetActive(false);
            insufficientFunds.SetActive(false);
            subMenuActive = false;
            HideSubMenus();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Player" && enteredShop)
        {
            enteredShop = false;
        }
    }

    void Update()
    {
        // JoystickButton7 or the Cancel input closes an open submenu first; only a second press
        // leaves the shop.
        if (Input.GetKeyDown(KeyCode.JoystickButton7) || Input.GetButtonDown("Cancel"))
        {
            if (subMenuActive)
            {
                HideSubMenus();
            }
            else if (!subMenuActive)
            {
                Exit();
            }

        }
    }

    public void SetSelectedItemName(string item)
    {
        selectedItemName = item;
        shopPriceText.text = selectedItemName + " PRICE";

        // The buy section is shown only while a non-empty item name is selected.
        if (string.IsNullOrEmpty(item))
        {
            shopBuySectionObject.SetActive(false);
        }
        else
        {
            shopBuySectionObject.SetActive(true);
        }
    }

    public void SetSelectedItemPrice(int price)
    {
        selectedItemBasePrice = price;
        // Reads the location, so SetSelectedItemLocation must run before this for the health
        // branch to apply.
        if (selectedItemLocation == "health")
        {
            // Multiplier is read at selection time; Buy raises the price of the item still
            // selected.
            healthPrice = price * healthPriceMultiplier;
            // Example: base 10, healthPurchasedMultiplier 2, maxHealthPrice 30. The first price is
            // 10, then 20, then 40, which is capped to 30.
            if (healthPrice > maxHealthPrice)
            {
                healthPrice = maxHealthPrice;
            }
            selectedItemPrice = healthPrice;
        }
        else
        {
            selectedItemPrice = price;
        }

        shopPriceValue.text = selectedItemPrice.ToString("0");
    }

    public void SetSelectedItemLocation(string location)
    {
        selectedItemLocation = location;
    }

    public void ShowSubMenu(string submenu)
    {
        // Closes every submenu and the buy section before opening the named one, so at most one
        // submenu is visible; an unknown name leaves only the background shown.
        leaveTextEsc.SetActive(true);
        shopBuySectionObject.SetActive(false);
        shopMenuAmmoFront.SetActive(false);
        shopMenuAmmoRear.SetActive(false);
        shopMenuAmmoTop.SetActive(false);
        shopMenuAmmoBottom.SetActive(false);
        shopMenuHealthReplenish.SetActive(false);
        shopBuySectionObject.SetActive(false);
        subMenuActive = true;
        leaveTextEsc.SetActive(false);
        shopSubMenuBackgroundObject.SetActive(true);
        if (submenu == "front")
        {
            shopMenuAmmoFront.SetActive(true);
            // Changing the selection here is what fires the first item's OnSelect; the check skips
            // it when that button is already selected.
            if (EventSystem.current.currentSelectedGameObject != defaultShopButton.gameObject)
            {
                EventSystem.current.SetSelectedGameObject(defaultShopButton.gameObject);
            }

        }
        else if (submenu == "rear")
        {
            shopMenuAmmoRear.SetActive(true);
            if (EventSystem.current.currentSelectedGameObject != rearShopButton.gameObject)
            {
                EventSystem.current.SetSelectedGameObject(rearShopButton.gameObject);
            }
        }
        else if (submenu == "top")
        {
            shopMenuAmmoTop.SetActive(true);
            if (EventSystem.current.currentSelectedGameObject != topShopButton.gameObject)
            {
                EventSystem.current.SetSelectedGameObject(topShopButton.gameObject);
            }
        }
        else if (submenu == "bottom")
        {
            shopMenuAmmoBottom.SetActive(true);
            if (EventSystem.current.currentSelectedGameObject != bottomShopButton.gameObject)
            {
                EventSystem.current.SetSelectedGameObject(bottomShopButton.gameObject);
            }
        }
        else if (submenu == "replenish")
        {
            shopMenuHealthReplenish.SetActive(true);
            if (EventSystem.current.currentSelectedGameObject != replenishShopButton.gameObject)
            {
                EventSystem.current.SetSelectedGameObject(replenishShopButton.gameObject);
            }
        }
    }

    public void HideSubMenus()
    {
        // Selection returns to defaultShopButton, the same button ShowSubMenu selects for the
        // front submenu.
        if (EventSystem.current.currentSelectedGameObject != defaultShopButton.gameObject)
        {
            EventSystem.current.SetSelectedGameObject(defaultShopButton.gameObject);
        }
        leaveTextEsc.SetActive(true);
        shopSubMenuBackgroundObject.SetActive(false);
        shopBuySectionObject.SetActive(false);
        shopMenuAmmoFront.SetActive(false);
        shopMenuAmmoRear.SetActive(false);
        shopMenuAmmoTop.SetActive(false);
        shopMenuAmmoBottom.SetActive(false);
        shopMenuHealthReplenish.SetActive(false);
        shopBuySectionObject.SetActive(false);
        subMenuActive = false;
    }

    public void Exit()
    {
        // Hides the shop UI and cursor and brings the player back.
        shopUI.SetActive(false);
        Cursor.visible = false;
        player.SetActive(true);
    }




    public void Buy()
    {

        // The result of its SubtractCredits decides whether an item is granted.
        ManageCredits playerCredits = player.gameObject.GetComponent<ManageCredits>();

        bool success = false;
        bool equippedSelected = false;
        bool maxHealthReached = false;

        float currentPlayerHealth;

        // Health branch: refuses purchases over the health cap; otherwise it charges and heals.
        if (selectedItemLocation == "health")
        {
            currentPlayerHealth = PlayerStats.Instance.Health;

            // Each threshold is 5 minus the bar count: 2 Bars is refused at health 4 or more,
            // because 4 + 2 would pass 5.
            if (selectedItemName == "1 Bar" && currentPlayerHealth == 5)
            {
                maxHealthReached = true;
            }
            else if (selectedItemName == "2 Bars" && (currentPlayerHealth >= 4))
            {
                maxHealthReached = true;
            }
            else if (selectedItemName == "3 Bars" && (currentPlayerHealth >= 3))
            {
                maxHealthReached = true;
            }
            else if (selectedItemName == "4 Bars" && (currentPlayerHealth >= 2))
            {
                maxHealthReached = true;
            }



            // No credits are taken when the cap blocks the purchase.
            if (!maxHealthReached)
            {
                success = playerCredits.SubtractCredits(selectedItemPrice);
            }

            if (success)
            {
                // Raises the price of the next health purchase only after a successful one. Past
                // maxHealthPrice every price is capped, so the multiplier stops there, before it
                // can overflow.
                if (healthPriceMultiplier <= maxHealthPrice)
                    healthPriceMultiplier *= healthPurchasedMultiplier;
                // Buying again without reselecting pays the raised price too.
                SetSelectedItemPrice(selectedItemBasePrice);

                // The bar count in the name is the amount passed to Heal.
                switch (selectedItemName)
                {
                    case "1 Bar":
                        PlayerStats.Instance.Heal(1);
                        break;

                    case "2 Bars":
                        PlayerStats.Instance.Heal(2);
                        break;

                    case "3 Bars":
                        PlayerStats.Instance.Heal(3);
                        break;

                    case "4 Bars":
                        PlayerStats.Instance.Heal(4);
                        break;
                }
            }




        }
        else
        {
            // Ammo branch: an item already equipped at the selected location is refused without
            // charging.
            string currentlyEquippedFront = ShopManager.Instance.equippedAmmoFront;
            string currentlyEquippedRear = ShopManager.Instance.equippedAmmoRear;
            string currentlyEquippedTop = ShopManager.Instance.equippedAmmoTop;
            string currentlyEquippedBottom = ShopManager.Instance.equippedAmmoBottom;


            if (selectedItemLocation == "front" && currentlyEquippedFront == selectedItemName)
            {
                equippedSelected = true;
            }
            else if (selectedItemLocation == "rear" && currentlyEquippedRear == selectedItemName)
            {
                equippedSelected = true;
            }
            else if (selectedItemLocation == "top" && currentlyEquippedTop == selectedItemName)
            {
                equippedSelected = true;
            }
            else if (selectedItemLocation == "bottom" && currentlyEquippedBottom == selectedItemName)
            {
                equippedSelected = true;
            }


            if (!equippedSelected)
            {
                success = playerCredits.SubtractCredits(selectedItemPrice);
                if (success)
                {
                    // The record in ShopManager is updated before the bullet objects, so both
                    // reflect the new ammo.
                    ShopManager.Instance.SetEquippedAmmo(selectedItemName, selectedItemLocation);

                    // For the chosen location all four bullet objects are switched off and only
                    // the one matching the name is switched on; a name outside the four leaves
                    // that location with none active.
                    if (selectedItemLocation == "front")
                    {

                        bulletsFront_01.SetActive(false);
                        bulletsFront_02.SetActive(false);
                        bulletsFront_03.SetActive(false);
                        bulletsFront_04.SetActive(false);

                        if (selectedItemName == "Blast")
                        {
                            bulletsFront_01.SetActive(true);
                        }
                        else if (selectedItemName == "Phase")
                        {
                            bulletsFront_02.SetActive(true);
                        }
                        else if (selectedItemName == "Rapid")
                        {
                            bulletsFront_03.SetActive(true);
                        }
                        else if (selectedItemName == "Phlox")
                        {
                            bulletsFront_04.SetActive(true);
                        }
                    }
                    else if (selectedItemLocation == "rear")
                    {

                        bulletsRear_01.SetActive(false);
                        bulletsRear_02.SetActive(false);
                        bulletsRear_03.SetActive(false);
                        bulletsRear_04.SetActive(false);

                        if (selectedItemName == "Blast")
                        {
                            bulletsRear_01.SetActive(true);
                        }
                        else if (selectedItemName == "Phase")
                        {
                            bulletsRear_02.SetActive(true);
                        }
                        else if (selectedItemName == "Rapid")
                        {
                            bulletsRear_03.SetActive(true);
                        }
                        else if (selectedItemName == "Phlox")
                        {
                            bulletsRear_04.SetActive(true);
                        }

                    }
                    else if (selectedItemLocation == "top")
                    {

                        bulletsTop_01.SetActive(false);
                        bulletsTop_02.SetActive(false);
                        bulletsTop_03.SetActive(false);
                        bulletsTop_04.SetActive(false);

                        if (selectedItemName == "Blast")
                        {
                            bulletsTop_01.SetActive(true);
                        }
                        else if (selectedItemName == "Phase")
                        {
                            bulletsTop_02.SetActive(true);
                        }
                        else if (selectedItemName == "Rapid")
                        {
                            bulletsTop_03.SetActive(true);
                        }
                        else if (selectedItemName == "Phlox")
                        {
                            bulletsTop_04.SetActive(true);
                        }
                    }
                    else if (selectedItemLocation == "bottom")
                    {

                        bulletsBottom_01.SetActive(false);
                        bulletsBottom_02.SetActive(false);
                        bulletsBottom_03.SetActive(false);
                        bulletsBottom_04.SetActive(false);

                        if (selectedItemName == "Blast")
                        {
                            bulletsBottom_01.SetActive(true);
                        }
                        else if (selectedItemName == "Phase")
                        {
                            bulletsBottom_02.SetActive(true);
                        }
                        else if (selectedItemName == "Rapid")
                        {
                            bulletsBottom_03.SetActive(true);
                        }
                        else if (selectedItemName == "Phlox")
                        {
                            bulletsBottom_04.SetActive(true);
                        }
                    }
                }

            }
        }



        // Exactly one message shows, in this priority: already equipped, health cap, purchased,
        // then insufficient funds for every other failure, including a declined charge.
        if (equippedSelected)
        {
            alreadyEquipped.SetActive(true);
            // Invoke looks the Hide methods up by name, so renaming them breaks the timeouts.
            Invoke("HideAlreadyEquipped", 1.5f);
        }
        else if (maxHealthReached)
        {
            tooMuchHealthUI.SetActive(true);
            Invoke("HideTooMuchHealth", 1.5f);
        }
        else if (success)
        {
            purchasedUI.SetActive(true);
            Invoke("HidePurchased", 1.5f);
        }
        else if (!success)
        {
            insufficientFunds.SetActive(true);
            Invoke("HideInsufficientFunds", 1.5f);
        }
    }


    /// <summary>
    /// Each Hide method is a 1.5 second timeout target for Buy.
    /// </summary>
    private void HidePurchased()
    {
        purchasedUI.SetActive(false);
    }

    private void HideInsufficientFunds()
    {
        insufficientFunds.SetActive(false);
    }

    private void HideTooMuchHealth()
    {
        tooMuchHealthUI.SetActive(false);
    }

    private void HideAlreadyEquipped()
    {
        alreadyEquipped.SetActive(false);
    }
}
