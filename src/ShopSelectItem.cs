/*
 * Makes a shop item button push its name, location and price into Shop whenever it is selected or
 * hovered, and shows that item's labels and stats panel. Hovering moves the EventSystem selection
 * onto the button, so mouse and controller focus stay on the same item.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;


public class ShopSelectItem : MonoBehaviour, ISelectHandler, IPointerEnterHandler
{
    public string itemName;
    public string itemLocation;

    public int itemPrice;

    public GameObject shopObject;

    public GameObject ammoStatsBlast;
    public GameObject ammoStatsPhase;
    public GameObject ammoStatsRapid;
    public GameObject ammoStatsPhlox;

    public GameObject itemLocationTextObject;
    public GameObject itemNameTextObject;




    public void OnSelect(BaseEventData eventData)
    {
        if (eventData.selectedObject != gameObject)
        {
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
        SetSelectedItem();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (eventData.selectedObject != gameObject)
        {
            // SetSelectedGameObject sends its own select event, so a hover runs SetSelectedItem
            // through OnSelect as well as directly.
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
        SetSelectedItem();
    }

    private void SetSelectedItem()
    {
        Shop shopScript = shopObject.gameObject.GetComponent<Shop>();
        // Location is set before price because Shop prices health items by location.
        shopScript.SetSelectedItemName(itemName);
        shopScript.SetSelectedItemLocation(itemLocation);
        shopScript.SetSelectedItemPrice(itemPrice);


        // Name and location labels appear only for the four ammo names; any other item hides them.
        if (itemName == "Blast" || itemName == "Phase" || itemName == "Rapid" || itemName == "Phlox")
        {
            itemNameTextObject.gameObject.GetComponent<TMP_Text>().text = itemName;
            itemLocationTextObject.gameObject.GetComponent<TMP_Text>().text = itemLocation;
            itemLocationTextObject.SetActive(true);
            itemNameTextObject.SetActive(true);
        }
        else
        {
            itemLocationTextObject.SetActive(false);
            itemNameTextObject.SetActive(false);
        }



        // Each stats panel is on only when its ammo name matches, so at most one is visible.
        if (itemName != "Blast")
        {
            ammoStatsBlast.SetActive(false);
        }
        else
        {
            ammoStatsBlast.SetActive(true);
        }

        if (itemName != "Phase")
        {
            ammoStatsPhase.SetActive(false);
        }
        else
        {
            ammoStatsPhase.SetActive(true);
        }

        if (itemName != "Rapid")
        {
            ammoStatsRapid.SetActive(false);
        }
        else
        {
            ammoStatsRapid.SetActive(true);
        }

        if (itemName != "Phlox")
        {
            ammoStatsPhlox.SetActive(false);
        }
        else
        {
            ammoStatsPhlox.SetActive(true);
        }
    }
}
