/*
 * Makes a shop category button open its submenu when selected or hovered, first clearing the stats
 * panels and item labels left from a previous item.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShopSelectSubMenu : MonoBehaviour, ISelectHandler, IPointerEnterHandler
{
    public GameObject shopObject;
    public string subMenuName;

    public GameObject statsBlast;
    public GameObject statsPhase;
    public GameObject statsRapid;
    public GameObject statsPhlox;

    public GameObject itemLocationTextObject;
    public GameObject itemNameTextObject;




    public void OnSelect(BaseEventData eventData)
    {
        if (eventData.selectedObject != gameObject)
        {
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
        SetSelectedSubMenu();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (eventData.selectedObject != gameObject)
        {
            // Changing the selection fires OnSelect too, so a hover reaches SetSelectedSubMenu
            // twice.
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
        SetSelectedSubMenu();
    }

    private void SetSelectedSubMenu()
    {
        // subMenuName must be front, rear, top, bottom or replenish for ShowSubMenu to open a
        // panel.
        Shop shopScript = shopObject.gameObject.GetComponent<Shop>();

        statsBlast.SetActive(false);
        statsPhase.SetActive(false);
        statsRapid.SetActive(false);
        statsPhlox.SetActive(false);

        itemLocationTextObject.SetActive(false);
        itemNameTextObject.SetActive(false);

        // ShowSubMenu moves selection to the submenu's first button, which in turn fires that
        // button's OnSelect and shows its stats and labels.
        shopScript.ShowSubMenu(subMenuName);
    }
}
