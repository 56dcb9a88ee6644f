/*
 * Builds in code the UI scene the store scripts expect, then drives it with text commands and
 * prints it as indented text. The constructor clears the scripts' static instances and builds
 * every object under a root that is still inactive. It fills the scripts' serialized fields by
 * reflection through Wire, and only then activates the root, so Awake and OnEnable run once with
 * every field already set. The GameServer comes last, because its constructor registers with the
 * ServerManager that NetworkManager's Awake creates on activation. Run finds controls with Find by
 * object name or child label, and Screen walks only the active objects.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using FishNet.Managing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays Unity's part: builds the scene the scripts expect with their fields wired, starts the
/// server stand-in, then plays the commands of a user and shows what the screen shows.
/// </summary>
public class Scene
{
    /// <summary>
    /// Every shown object hangs under this root, and Find and Screen both start their walk here.
    /// </summary>
    public readonly GameObject root = new GameObject("Scene");

    /// <summary>
    /// Starts as play mode does: static instances cleared, then Awake and OnEnable on the active objects.
    /// </summary>
    public Scene()
    {
        // These statics outlive a Scene, so clearing them keeps a second Scene in the same process
        // from starting with the first one's objects.
        ClientStoreManager.instance = null;
        ClientNodeManager.instance = null;
        ClientAddItem.instance = null;
        ClientCreateVoucher.instance = null;
        TMP_InputField.focused = null;
        // AddComponent wakes a script only when its object is active in the hierarchy, so
        // deactivating the root first holds back every Awake until all wiring below is done.
        root.SetActive(false);
        // NetworkManager goes on root before the other scripts because activation wakes an
        // object's own components in the order added, then its children. Its Awake therefore
        // creates ClientManager and ServerManager before any script can use them.
        root.AddComponent<NetworkManager>();
        ClientNodeManager nodes = root.AddComponent<ClientNodeManager>();
        ClientStoreManager store = root.AddComponent<ClientStoreManager>();

        // Panel ids follow the order of nodes.nodes, 0, 1, 2, and only the Login panel (0) starts
        // visible.
        GameObject login = Panel(nodes, "Login", 0);
        ClientLoginManager loginManager = login.AddComponent<ClientLoginManager>();
        Wire(loginManager, "usernameInpt", Field("username", login), "passwordInpt", Field("password", login));
        // The method name is looked up only when the button is clicked in Run, so a wrong name
        // shows up as an "error:" line at click time, not here.
        Button("Login", login, loginManager, "StartConnection");

        GameObject shop = Panel(nodes, "Store", 1);
        Wire(store, "nameTxt", Text("name", shop), "coinsTxt", Text("coins", shop), "searchInpt", Field("search", shop));
        Button("Search", shop, store, "Search");
        foreach (string category in new[] { "all", "weapons", "armor", "potions" })
        {
            // Each category button is named after its category and stores it as its argument, so
            // "click weapons" calls ChangeCategory("weapons").
            Button(category, shop, store, "ChangeCategory", category);
        }
        GameObject items = Make("Items", shop);
        // Wire takes name/value pairs. An unknown field name makes GetField return null, and the
        // constructor then throws, outside Run's catch.
        Wire(store, "itemsContainer", items.transform, "scrollRect", items.AddComponent<ScrollRect>(), "pagesTxt", Text("pages", shop));
        Button("Prev", shop, store, "PrevPage");
        Button("Next", shop, store, "NextPage");
        Wire(store, "voucherInpt", Field("voucher", shop));
        Button("Redeem", shop, store, "Redeem");

        GameObject admin = Panel(nodes, "Admin", 2);
        ClientAddItem addItem = admin.AddComponent<ClientAddItem>();
        Wire(store, "adminNameTxt", Text("name", admin));
        Wire(addItem, "goodsNo", Field("goodsNo", admin));
        Button("Add", admin, addItem, "AddItem");
        Wire(addItem, "goodsNoContainer", Make("Rows", admin).transform, "itemName", Field("itemName", admin),
            "itemDescription", Field("description", admin), "itemPrice", Field("price", admin),
            "isLuckyBox", Make("luckyBox", admin).AddComponent<Toggle>(), "isStack", Make("stack", admin).AddComponent<Toggle>());
        // Option indexes follow this array, so "choose category armor" sets value to 1.
        TMP_Dropdown categories = Make("category", admin).AddComponent<TMP_Dropdown>();
        categories.options.AddRange(new[] { "weapons", "armor", "potions" }.Select(option => new TMP_Dropdown.OptionData(option)));
        Wire(addItem, "categoryDrp", categories);
        ClientPickManager pick = admin.AddComponent<ClientPickManager>();
        Button("Pick", admin, pick, "PickImageFromPC");
        pick.previewImage = Make("preview", admin).AddComponent<Image>();
        Button("Publish", admin, addItem, "Publish");
        ClientCreateVoucher voucher = admin.AddComponent<ClientCreateVoucher>();
        Wire(voucher, "coinsInpt", Field("voucherCoins", admin));
        Button("Generate", admin, voucher, "Generate");
        Wire(voucher, "voucherInpt", Field("voucherCode", admin));
        Button("Copy", admin, voucher, "SaveToClipboard");
        ClientSendCoins sendCoins = admin.AddComponent<ClientSendCoins>();
        Wire(sendCoins, "usernameInpt", Field("sendTo", admin), "coinsInpt", Field("sendCoins", admin));
        Button("Send", admin, sendCoins, "SendCoins");
        // The argument stays a string until the click, when Run converts it to ChangeNode's
        // parameter type.
        Button("Admin", shop, nodes, "ChangeNode", "2");
        Button("Store", admin, nodes, "ChangeNode", "1");

        // The buy window sits outside the node panels, so switching panels does not hide it. "No"
        // calls GameObject.SetActive with "false", converted to bool at the click.
        GameObject buyWindow = Make("BuyWindow", root);
        buyWindow.SetActive(false);
        store.buyItem = buyWindow.AddComponent<ClientBuyItem>();
        Wire(store.buyItem, "itemNameTxt", Text("name", buyWindow), "itemDescription", Text("description", buyWindow),
            "itemPriceTxt", Text("price", buyWindow), "itemQuantityTxt", Text("quantity", buyWindow),
            "addBtn", Button("+", buyWindow, store.buyItem, "AddQuantity"), "removeBtn", Button("-", buyWindow, store.buyItem, "ReduceQuantity"),
            "pic", Make("pic", buyWindow).AddComponent<Image>());
        Button("Yes", buyWindow, store.buyItem, "Yes");
        Button("No", buyWindow, buyWindow, "SetActive", "false");

        // The loading screen and the log window start hidden. The log's OK button hides it again
        // the same way the buy window's No does.
        GameObject loading = Make("Loading", root);
        loading.SetActive(false);
        GameObject log = Make("Log", root);
        log.SetActive(false);
        Wire(store, "loadingScreen", loading, "logWindow", log, "logText", Text("message", log));
        Button("OK", log, log, "SetActive", "false");

        // Templates made without a parent stay outside root, so Screen never shows them and Find
        // never finds them.
        GameObject tile = new GameObject("Item");
        Item item = tile.AddComponent<Item>();
        Wire(item, "itemImg", Make("pic", tile).AddComponent<Image>(), "itemNameTxt", Text("name", tile), "itemPriceTxt", Text("price", tile));
        // With no name, the button sits on the tile itself. The tile is then found through its
        // child labels: a tile whose name label reads "Sword" answers "click Sword".
        Button(null, tile, item, "SetData");
        GameObject row = new GameObject("Row");
        goodsNoItem number = row.AddComponent<goodsNoItem>();
        number.goodsNo = Text("number", row);
        Button(null, row, number, "Destroy");
        addItem.goodsNoObj = row;
        // A blank 160x160 texture; an Image using it prints as "160x160" on screen.
        Wire(store, "item", item, "defaultImg", new Texture2D(160, 160));

        root.SetActive(true);
        // accounts.json is read from the program's own directory, and the constructor stores
        // itself in GameServer.instance.
        new GameServer(Path.Combine(AppContext.BaseDirectory, "accounts.json"));
    }

    private static GameObject Make(string name, GameObject parent)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent.transform);
        return gameObject;
    }

    /// <summary>
    /// Creates a panel under root with a Node of the given id, shows it only if the id is 0, and
    /// appends it to nodes.nodes, so building panels in id order keeps list index and id equal.
    /// </summary>
    private GameObject Panel(ClientNodeManager nodes, string name, int id)
    {
        GameObject panel = Make(name, root);
        panel.AddComponent<Node>().id = id;
        panel.SetActive(id == 0);
        nodes.nodes.Add(panel);
        return panel;
    }

    private static TextMeshProUGUI Text(string name, GameObject parent) => Make(name, parent).AddComponent<TextMeshProUGUI>();

    private static TMP_InputField Field(string name, GameObject parent) => Make(name, parent).AddComponent<TMP_InputField>();

    /// <summary>
    /// A null name puts the button on parent itself.
    /// </summary>
    private static Button Button(string name, GameObject parent, UnityEngine.Object target, string method, string argument = null)
    {
        Button button = (name == null ? parent : Make(name, parent)).AddComponent<Button>();
        button.target = target;
        button.method = method;
        button.argument = argument;
        return button;
    }

    /// <summary>
    /// Sets each named field, public or private, to the value that follows it. Private fields
    /// declared in a base class are not found by this GetField call.
    /// </summary>
    private static void Wire(object script, params object[] fieldsAndValues)
    {
        for (int i = 0; i < fieldsAndValues.Length; i += 2)
        {
            script.GetType().GetField((string)fieldsAndValues[i], BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .SetValue(script, fieldsAndValues[i + 1]);
        }
    }

    /// <summary>
    /// The first active T named so, or showing the text in a child.
    /// </summary>
    private T Find<T>(string name, GameObject gameObject = null) where T : Component
    {
        // Searches depth-first in child order, with root as the default start. An inactive object
        // hides its whole subtree, so a control on a hidden panel gives null and the command then
        // fails with an "error:" line.
        gameObject ??= root;
        if (!gameObject.activeInHierarchy)
        {
            return null;
        }
        T component = gameObject.GetComponent<T>();
        // An object matches if it has a T and either its own name or the text of a direct child's
        // label equals the name. The Store panel shares its name with the Store button, but it has
        // no Button, so the search goes on into its children.
        if (component != null && (gameObject.name == name || gameObject.transform.Any(child => child.GetComponent<TextMeshProUGUI>()?.text == name)))
        {
            return component;
        }
        // When several objects match, the first in child order wins.
        return gameObject.transform.Select(child => Find<T>(name, child.gameObject)).FirstOrDefault(found => found != null);
    }

    /// <summary>
    /// type FIELD TEXT, key KEY (one frame of Update), click BUTTON [ARGUMENT], toggle TOGGLE,
    /// choose DROPDOWN OPTION. A script's exception is printed, as Unity's console would.
    /// </summary>
    public void Run(string command)
    {
        // Splitting into at most three parts keeps spaces in the last part. "type username ann
        // lee" sets the text "ann lee", while a bare "type search" leaves rest null and clears the
        // field.
        string[] words = command.Split(' ', 3);
        string rest = words.Length > 2 ? words[2] : null;
        try
        {
            switch (words[0])
            {
                case "type":
                    Find<TMP_InputField>(words[1]).text = rest ?? "";
                    break;
                case "key":
                    // An unknown key name makes Enum.Parse throw, which is printed. Otherwise the
                    // key counts as tapped for exactly one Update pass over the active objects,
                    // then is cleared.
                    Input.tapped = Enum.Parse<KeyCode>(words[1]);
                    root.BroadcastMessage("Update");
                    Input.tapped = null;
                    break;
                case "click":
                    Button button = Find<Button>(words[1]);
                    // A click on a button that is not interactable does nothing and prints
                    // nothing.
                    if (button.interactable)
                    {
                        MethodInfo method = button.target.GetType().GetMethod(button.method);
                        // A typed argument replaces the stored one, so "click Admin 1" would call
                        // ChangeNode with 1. With no argument at all, the method is invoked
                        // without parameters, and one that needs a parameter throws.
                        string argument = rest ?? button.argument;
                        method.Invoke(button.target, argument == null ? null : new[] { Convert.ChangeType(argument, method.GetParameters()[0].ParameterType) });
                    }
                    break;
                case "toggle":
                    Find<Toggle>(words[1]).isOn ^= true;
                    break;
                case "choose":
                    TMP_Dropdown dropdown = Find<TMP_Dropdown>(words[1]);
                    // An option not in the list makes FindIndex return -1, which is stored as is.
                    dropdown.value = dropdown.options.FindIndex(option => option.text == rest);
                    break;
            }
        }
        catch (Exception e)
        {
            // Exceptions thrown inside an invoked method arrive wrapped by reflection, so the
            // inner message is printed. Other exceptions print their own message.
            Console.WriteLine("error: " + (e.InnerException ?? e).Message);
        }
    }

    public string Screen()
    {
        var screen = new StringBuilder();
        Show(root, "", screen);
        // The clipboard line always ends the screen, even empty, as "clipboard: ".
        return screen.Append("clipboard: " + GUIUtility.systemCopyBuffer).ToString();
    }

    private static void Show(GameObject gameObject, string indent, StringBuilder screen)
    {
        // An inactive object is skipped together with all its descendants.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        TMP_InputField field = gameObject.GetComponent<TMP_InputField>();
        Sprite sprite = gameObject.GetComponent<Image>()?.sprite;
        // One line per object. A focused field "username" holding bob prints "username [bob]
        // <focus>", a label prints "name: Alice", and an Image prints its texture size, such as
        // "pic: 160x160".
        screen.Append(indent + gameObject.name)
            .Append(gameObject.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI text ? ": " + text.text : "")
            .Append(field == null ? "" : $" [{field.text}]" + (TMP_InputField.focused == field ? " <focus>" : ""))
            .AppendLine(sprite == null ? "" : $": {sprite.texture.width}x{sprite.texture.height}");
        foreach (Transform child in gameObject.transform)
        {
            Show(child.gameObject, indent + "  ", screen);
        }
    }
}
