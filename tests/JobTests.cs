/*
 * Runs the store scene end to end from typed commands. Each test passes semicolon-separated
 * commands to Play, which feeds them one by one to the scene's Run and returns its Screen text.
 * The test then checks fragments of that text or fields of ClientAddItem, GameServer and
 * ClientNodeManager. Within a test, every Play call works on the same scene, so later calls depend
 * on the logins, panels and fields left by earlier ones.
 */
using System;
using System.IO;
using System.Linq;
using StbImageSharp;
using UnityEngine;
using Xunit;

/// <summary>
/// The jobs, played on the scene that example/ builds: from the user's commands to the screen.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Login prefixes for the admin and player accounts; each ends with ';' so more commands can
    /// follow directly.
    /// </summary>
    private const string Admin = "type username admin;type password admin123;click Login;";
    private const string Player = "type username player;type password player123;click Login;";
    /// <summary>
    /// Fills and publishes the item form; it has no trailing ';', so it must come last in a command
    /// string.
    /// </summary>
    private const string NewItem = "type itemName Shield;type description Round;type price 40;click Pick;click Publish";
    /// <summary>
    /// xUnit builds a new JobTests for each test, so each test starts with its own scene.
    /// </summary>
    private readonly Scene scene = new Scene();

    /// <summary>
    /// Plays the commands, separated by ';', and gives the screen after the last.
    /// </summary>
    private string Play(string commands, string pickedFile = "sample.png")
    {
        // Pick reads its answer from console input, so it is set before every batch: an empty
        // pickedFile sends a bare newline, which the cancelled-dialog test expects to change
        // nothing; otherwise it sends the full path of a file beside the test binaries.
        Console.SetIn(new StringReader(pickedFile == "" ? "\n" : Path.Combine(AppContext.BaseDirectory, pickedFile)));
        // Split keeps empty pieces, so a trailing ';' would pass an empty command to Run.
        foreach (string command in commands.Split(';'))
        {
            scene.Run(command);
        }
        return scene.Screen();
    }

    [Fact]
    public void Login_TabAndReturnFocusTheEmptyFieldThenConnect()
    {
        // Tab on a fresh scene focuses the empty username; Return with the username filled moves
        // focus to the empty password.
        Assert.Contains("username [] <focus>", Play("key Tab"));
        Assert.Contains("password [] <focus>", Play("type username admin;key Return"));
        string screen = Play("type password admin123;key Return");
        // The admin starts with 500 coins, and the login form is gone once connected.
        Assert.Contains("name: admin\n    coins: 500", screen);
        Assert.DoesNotContain("username", screen);
    }

    [Fact]
    public void Login_WrongPasswordIsRefusedAndANewTryConnects()
    {
        Assert.Contains("message: Wrong username or password", Play("type username admin;type password nope;click Login"));
        // The username typed before the refused try is still there, so only the password is typed
        // again.
        Assert.Contains("coins: 500", Play("type password admin123;click Login"));
    }

    [Fact]
    public void Browse_PagesWithinACategoryAndShowsEachProductWithAPicture()
    {
        // Two Next clicks reach page 2 of 2, where Bow shows and Potion does not.
        string screen = Play(Player + "click Next;click Next");
        Assert.Contains("pages: 2 from 2", screen);
        Assert.Contains("pic: 160x160\n        name: Bow\n        price: 90", screen);
        Assert.DoesNotContain("Potion", screen);
        // Two Prev clicks stop at page 1 and do not go below it.
        Assert.Contains("pages: 1 from 2", Play("click Prev;click Prev"));
        screen = Play("click weapons");
        Assert.Contains("pages: 1 from 1", screen);
        Assert.DoesNotContain("Armor", screen);
    }

    [Fact]
    public void Search_CoversEveryCategoryAndPagingKeepsIt()
    {
        // Search for 'o' finds items outside the selected weapons category and gives 2 pages.
        Assert.Contains("pages: 1 from 2", Play(Player + "click weapons;type search o;click Search"));
        // Next stays within the search results: page 2 holds Armor but not Bow.
        string screen = Play("click Next");
        Assert.Contains("name: Armor", screen);
        Assert.DoesNotContain("Bow", screen);
        Assert.DoesNotContain("Item\n", Play("type search zzz;click Search"));
        // Clicking a category leaves the search and shows that category's items again.
        Assert.Contains("name: Sword", Play("click weapons"));
    }

    [Fact]
    public void Buy_TakesUnitPriceTimesQuantityFromTheCoins()
    {
        // Potion costs 10 and the player has 100 coins: two '+' clicks raise quantity from 1 to 3,
        // shown price 30, leaving 70 after Yes.
        Assert.Contains("name: Potion\n    description: Heals\n    price: 30\n    quantity: 3", Play(Player + "click Potion;click +;click +"));
        string screen = Play("click Yes");
        Assert.Contains("coins: 70", screen);
        Assert.Contains("message: Bought 3 x Potion", screen);
    }

    [Fact]
    public void Quantity_StaysWithinOneAndTenForStackableItemsOnly()
    {
        // Ten '+' clicks from 1 stop at 10, so the price shows 100.
        Assert.Contains("price: 100\n    quantity: 10", Play(Player + "click Potion" + string.Concat(Enumerable.Repeat(";click +", 10))));
        // Sword does not stack, so '+' keeps quantity 1.
        Assert.Contains("price: 120\n    quantity: 1", Play("click No;click Sword;click +"));
        // '-' at quantity 1 stays at 1.
        Assert.Contains("price: 10\n    quantity: 1", Play("click No;click Potion;click -"));
    }

    [Fact]
    public void Voucher_IsCreatedCopiedAndRedeemedOnce()
    {
        // The code shown in the voucherCode field must match the clipboard line at the end of the
        // screen.
        Assert.Matches(@"voucherCode \[(\w+)\][\s\S]*clipboard: \1$", Play(Admin + "click Admin;type voucherCoins 50;click Generate;click Copy"));
        // Copy put the code in systemCopyBuffer; redeeming it gives 500 + 50 = 550.
        string screen = Play("click Store;type voucher " + GUIUtility.systemCopyBuffer + ";click Redeem");
        Assert.Contains("coins: 550", screen);
        Assert.Contains("message: Redeemed 50 coins", screen);
        // A second redeem is refused and leaves the coins at 550.
        screen = Play("click Redeem");
        Assert.Contains("message: Unknown or used voucher", screen);
        Assert.Contains("coins: 550", screen);
    }

    [Fact]
    public void GoodsNumbers_AddRowsRefuseDuplicatesAndFreeRemovedNumbers()
    {
        // 'click 5 5' removes row 5, leaving only row 9.
        Assert.Contains("Rows\n      Row\n        number: 9\n    itemName", Play(Admin + "click Admin;type goodsNo 5;click Add;type goodsNo 9;click Add;click 5 5"));
        // goodsNo still holds 9, so Add reports a duplicate.
        Assert.Contains("message: duplicate id", Play("click Add"));
        // Number 5 is free again and is added after 9.
        Assert.Contains("number: 9\n      Row\n        number: 5", Play("click OK;type goodsNo 5;click Add"));
    }

    [Theory]
    [InlineData("sample.png")]
    [InlineData("square.png")]
    public void Picture_IsSquaredTo160AndKeptAsJpg(string file)
    {
        Assert.Contains("preview: 160x160", Play(Admin + "click Admin;click Pick", file));
        ImageResult jpg = ImageResult.FromMemory(ClientAddItem.instance.pic);
        // 0xFF 0xD8 is the JPEG start-of-image marker.
        Assert.Equal((0xFF, 0xD8, 160, 160), (ClientAddItem.instance.pic[0], ClientAddItem.instance.pic[1], jpg.Width, jpg.Height));
    }

    [Fact]
    public void Picture_CancelledDialogChangesNothing()
    {
        // A cancelled pick leaves the preview empty and pic null.
        Assert.Contains("preview\n", Play(Admin + "click Admin;click Pick", ""));
        Assert.Null(ClientAddItem.instance.pic);
    }

    [Fact]
    public void Publish_StoresTheItemThatThenShowsInItsCategoryAndASearch()
    {
        Assert.Contains("message: Published Shield", Play(Admin + "click Admin;type goodsNo 5;click Add;type goodsNo 9;click Add;toggle luckyBox;toggle stack;choose category armor;" + NewItem));
        // Two numbers with the lucky box give type 2; the numbers are stored as the text "[5, 9]".
        Assert.Contains("\"itemid\":\"[5, 9]\",\"type\":2,\"isStack\":1,\"category\":\"armor\"", GameServer.instance.GetItems("all", 1, "Shield"));
        Assert.Contains("name: Shield", Play("click OK;click Store;click armor"));
        Assert.Contains("name: Shield", Play("type search Shield;click Search"));
    }

    [Theory]
    [InlineData("type goodsNo 5;click Add;toggle luckyBox;", 0)]
    [InlineData("type goodsNo 5;click Add;type goodsNo 9;click Add;", 1)]
    public void Publish_TypeFollowsTheNumbersAndTheLuckyBox(string numbers, int type)
    {
        Play(Admin + "click Admin;" + numbers + NewItem);
        // One number with the lucky box gives type 0; two numbers without it give type 1.
        Assert.Contains("\"type\":" + type, GameServer.instance.GetItems("all", 1, "Shield"));
    }

    [Fact]
    public void SendCoins_TheNamedAccountGainsThem()
    {
        Assert.Contains("message: Sent 25 coins to admin", Play(Admin + "click Admin;type sendTo admin;type sendCoins 25;click Send"));
        // The admin sent 25 coins to their own account: 500 + 25 − 10 for one Potion = 515.
        Assert.Contains("coins: 515", Play("click Store;click Potion;click Yes"));
    }

    [Fact]
    public void Panels_OneAtATimeAndCurrentNodeFollows()
    {
        string screen = Play(Admin + "click Admin");
        Assert.Contains("  Admin\n    name: admin", screen);
        Assert.DoesNotContain("coins:", screen);
        // The Admin panel is node 2 and the Store is node 1; only one panel shows at a time.
        Assert.Equal(2, ClientNodeManager.instance.currentNode);
        Assert.DoesNotContain("goodsNo", Play("click Store"));
        Assert.Equal(1, ClientNodeManager.instance.currentNode);
    }

    [Theory]
    [InlineData("click Login", "Please fill in all required fields.")]
    [InlineData(Player + "click Search", "empty field")]
    [InlineData(Player + "click Redeem", "empty field")]
    [InlineData(Player + "click Sword;click Yes", "Not enough coins")]
    [InlineData(Admin + "click Admin;click Add", "goodsNo is empty")]
    [InlineData(Admin + "click Admin;click Publish", "Some fields are empty")]
    [InlineData(Admin + "click Admin;type itemName a;type description b;type price 1;click Publish", "There is no image selected")]
    [InlineData(Admin + "click Admin;type itemName a;type description b;type price x;click Publish", "invalid price")]
    [InlineData(Admin + "click Admin;click Generate", "empty field")]
    [InlineData(Admin + "click Admin;type voucherCoins x;click Generate", "invalid coins")]
    [InlineData(Admin + "click Admin;click Send", "empty field")]
    [InlineData(Admin + "click Admin;type sendTo a;type sendCoins x;click Send", "invalid coins")]
    [InlineData(Admin + "click Admin;type sendTo nobody;type sendCoins 5;click Send", "No account nobody")]
    public void Refusals_ShowInTheLogWindowAndHideTheLoadingScreen(string commands, string message)
    {
        string screen = Play(commands);
        Assert.Contains("message: " + message, screen);
        // Each refused action must leave no loading screen behind.
        Assert.DoesNotContain("Loading", screen);
    }
}
