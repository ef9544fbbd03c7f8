/*
 * Checks the in-game shop. The constructor builds a player with credits and stats, a shop object
 * and its UI, and fills every still-null public GameObject field of Shop by reflection, so tests
 * only wire what they inspect. Item and SubMenuButton create entries that share the four ammo-stat
 * panels and the name and location labels. Tests step once so components start, then drive the
 * shop through Meet and Part contacts, pointer and selection events, Cancel and joystick input,
 * and Buy. They assert on active objects, label texts, credits, health and ShopManager.Instance's
 * equipped ammo.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class ShopTests : EngineTest
{
    /// <summary>
    /// xUnit builds a new instance for each test, so these readonly objects are fresh every time.
    /// </summary>
    readonly GameObject player, shopObject, shopUI;
    readonly Shop shop;
    readonly PlayerStats stats;
    readonly ManageCredits credits;
    /// <summary>
    /// Indexed Blast, Phase, Rapid, Phlox, the order Item and SubMenuButton wire them in.
    /// </summary>
    readonly GameObject[] stats4 = new GameObject[4];
    readonly GameObject nameLabel, locationLabel;

    static string Text(GameObject go) => go.GetComponent<TMP_Text>().text;

    GameObject Label(string name)
    {
        GameObject label = Go(name, shopUI);
        label.AddComponent<TMP_Text>();
        return label;
    }

    public ShopTests()
    {
        player = Go("Player", tag: "Player");
        shopObject = Go("Shop");
        shopUI = Go("ShopUI");
        Go("EventSystem").AddComponent<EventSystem>();
        Go("PlayManager").AddComponent<PlayManager>();
        Go("ShopManager").AddComponent<ShopManager>();
        player.AddComponent<Collider>();
        stats = player.AddComponent<PlayerStats>();
        credits = player.AddComponent<ManageCredits>();
        credits.startingCredits = 100;
        shopObject.AddComponent<Collider>();
        shop = shopObject.AddComponent<Shop>();
        shop.shopUI = shopUI;
        shop.player = player;
        // With a base item price of 10, these give the health prices 10, 20 and then 30 that the
        // selection test traces.
        shop.healthPurchasedMultiplier = 2;
        shop.maxHealthPrice = 30;
        // Fields already set, such as shopUI and player, are skipped; each null one gets a child
        // of shopUI named after the field.
        foreach (var field in typeof(Shop).GetFields())
            if (field.FieldType == typeof(GameObject) && field.GetValue(shop) == null) field.SetValue(shop, Go(field.Name, shopUI));
        // Only the two price objects get text components, since only their text is read.
        shop.shopPriceValueUIObject.AddComponent<TMP_Text>();
        shop.shopPriceTextUIObject.AddComponent<TMP_Text>();
        for (int i = 0; i < 4; i++) stats4[i] = Go("Stats" + i, shopUI);
        nameLabel = Label("ItemName");
        locationLabel = Label("ItemLocation");
        // These replace the reflection-made objects: Blast 40 on the front, Phase 50 on the rear.
        shop.defaultShopButton = Item("Blast", "front", 40);
        shop.rearShopButton = Item("Phase", "rear", 50);
    }

    GameObject Item(string itemName, string location, int price)
    {
        GameObject go = Go(itemName + " " + location, shopUI);
        ShopSelectItem item = go.AddComponent<ShopSelectItem>();
        item.itemName = itemName;
        item.itemLocation = location;
        item.itemPrice = price;
        item.shopObject = shopObject;
        item.ammoStatsBlast = stats4[0];
        item.ammoStatsPhase = stats4[1];
        item.ammoStatsRapid = stats4[2];
        item.ammoStatsPhlox = stats4[3];
        item.itemNameTextObject = nameLabel;
        item.itemLocationTextObject = locationLabel;
        return go;
    }

    GameObject SubMenuButton(string subMenu)
    {
        ShopSelectSubMenu button = Go("SubMenu " + subMenu, shopUI).AddComponent<ShopSelectSubMenu>();
        button.shopObject = shopObject;
        button.subMenuName = subMenu;
        (button.statsBlast, button.statsPhase, button.statsRapid, button.statsPhlox) = (stats4[0], stats4[1], stats4[2], stats4[3]);
        button.itemNameTextObject = nameLabel;
        button.itemLocationTextObject = locationLabel;
        return button.gameObject;
    }

    /// <summary>
    /// The four feedback popups; a purchase is expected to show exactly one of them.
    /// </summary>
    GameObject[] Messages => new[] { shop.purchasedUI, shop.alreadyEquipped, shop.tooMuchHealthUI, shop.insufficientFunds };

    [Fact]
    public void EnteringOpensTheShopOncePerVisitAndCancelClosesSubMenuThenLeaves()
    {
        GameObject rear = SubMenuButton("rear");
        Host.Step();
        // Turned on first so the test can see that entering the shop hides them all.
        foreach (GameObject message in Messages) message.SetActive(true);
        Host.Meet(player, shopObject);
        Assert.False(player.activeSelf || shop.shopBuySectionObject.activeSelf);
        Assert.True(Cursor.visible && shopUI.activeSelf && shop.leaveTextEsc.activeSelf && PlayManager.Instance.inShop);
        Assert.All(Messages, m => Assert.False(m.activeSelf));

        // Hovering the rear submenu button opens that submenu and moves selection to
        // rearShopButton.
        Host.PointerEnter(rear);
        Assert.True(shop.shopMenuAmmoRear.activeSelf && shop.shopSubMenuBackgroundObject.activeSelf);
        Assert.False(shop.shopMenuAmmoFront.activeSelf || shop.leaveTextEsc.activeSelf);
        Assert.Equal(shop.rearShopButton, EventSystem.current.currentSelectedGameObject);
        // The first item's own selection shows its name, mount and stats after the submenu's clear.
        Assert.Equal(("Phase", "rear"), (Text(nameLabel), Text(locationLabel)));
        Assert.True(nameLabel.activeSelf && locationLabel.activeSelf && stats4[1].activeSelf && shop.shopBuySectionObject.activeSelf);

        // Cancel first closes the open submenu only; the shop stays up with the leave prompt shown
        // again.
        Host.Button("Cancel");
        Host.Step();
        Assert.False(shop.shopMenuAmmoRear.activeSelf || shop.shopSubMenuBackgroundObject.activeSelf);
        Assert.True(shopUI.activeSelf && shop.leaveTextEsc.activeSelf);
        // Joystick button 7 then leaves the shop, restoring the player and hiding the cursor.
        Host.KeyDown(KeyCode.JoystickButton7);
        Host.Step();
        Assert.False(shopUI.activeSelf || Cursor.visible);
        Assert.True(player.activeSelf);

        // Staying in contact does not reopen the shop; it takes a Part and a new Meet.
        Host.Meet(player, shopObject);
        Assert.False(shopUI.activeSelf);
        Host.Part(player, shopObject);
        Host.Meet(player, shopObject);
        Assert.True(shopUI.activeSelf);
    }

    [Fact]
    public void SelectingAnItemShowsItsNameMountStatsAndGrowingHealthPrice()
    {
        GameObject phaseTop = Item("Phase", "top", 60), twoBars = Item("2 Bars", "health", 10);
        Host.Step();

        Host.PointerEnter(phaseTop);
        Assert.Equal(phaseTop, EventSystem.current.currentSelectedGameObject);
        Assert.Equal("Phase PRICE", Text(shop.shopPriceTextUIObject));
        Assert.Equal("60", Text(shop.shopPriceValueUIObject));
        Assert.Equal("Phase", Text(nameLabel));
        Assert.Equal("top", Text(locationLabel));
        Assert.True(nameLabel.activeSelf && shop.shopBuySectionObject.activeSelf);
        // Only the Phase stats panel (index 1) is shown.
        Assert.Equal(new[] { false, true, false, false }, System.Array.ConvertAll(stats4, s => s.activeSelf));

        // Each purchase raises the health price: 10, then 20 (times 2), then 30 instead of 40
        // because of the 30 cap.
        int[] prices = { 10, 20, 30 };
        foreach (int price in prices)
        {
            EventSystem.current.SetSelectedGameObject(twoBars);
            Assert.Equal(price.ToString(), Text(shop.shopPriceValueUIObject));
            Assert.False(nameLabel.activeSelf || locationLabel.activeSelf || stats4[1].activeSelf);
            // Damage first so the purchase is not refused for too much health.
            stats.TakeDamage(2);
            shop.Buy();
            // Clearing the selection makes the next SetSelectedGameObject a new selection, which
            // refreshes the price.
            EventSystem.current.SetSelectedGameObject(null);
        }
        // 100 - (10 + 20 + 30) = 40.
        Assert.Equal(40, credits.GetCurrentCredits());
        Assert.Equal(5, stats.Health);
    }

    [Fact]
    public void BuyingChecksHealthEquippedAmmoAndCredits()
    {
        GameObject threeBars = Item("3 Bars", "health", 10), phaseFront = Item("Phase", "front", 50), rapidFront = Item("Rapid", "front", 80);
        // Turned on beforehand so the test can check that a front purchase leaves rear bullets
        // alone.
        shop.bulletsRear_01.SetActive(true);
        Host.Step();
        Host.Meet(player, shopObject);
        stats.TakeDamage(2);

        // Each message must hide itself again within 1.6 s of play time.
        void Buy(GameObject item, GameObject message)
        {
            EventSystem.current.SetSelectedGameObject(item);
            shop.Buy();
            Assert.Equal(new[] { message }, System.Array.FindAll(Messages, m => m.activeSelf));
            Host.Run(1.6f);
            Assert.All(Messages, m => Assert.False(m.activeSelf));
        }

        // Even after 2 damage, three bars is refused and no credits are taken.
        Buy(threeBars, shop.tooMuchHealthUI);
        Assert.Equal(100, credits.GetCurrentCredits());
        // Blast on the front is already equipped, so buying it is refused.
        Buy(shop.defaultShopButton, shop.alreadyEquipped);
        // 100 - 50 = 50, and Phase on the front shows bulletsFront_02 only.
        Buy(phaseFront, shop.purchasedUI);
        Assert.Equal(50, credits.GetCurrentCredits());
        Assert.Equal("Phase", ShopManager.Instance.equippedAmmoFront);
        Assert.True(shop.bulletsFront_02.activeSelf && shop.bulletsRear_01.activeSelf);
        Assert.False(shop.bulletsFront_01.activeSelf || shop.bulletsFront_03.activeSelf);
        Buy(phaseFront, shop.alreadyEquipped);
        // Rapid costs 80 but only 50 credits remain.
        Buy(rapidFront, shop.insufficientFunds);
        Assert.Equal(50, credits.GetCurrentCredits());
        Assert.Equal("Phase", ShopManager.Instance.equippedAmmoFront);
        // No health item was bought, so health is still what the damage left.
        Assert.Equal(3, stats.Health);
    }
}
