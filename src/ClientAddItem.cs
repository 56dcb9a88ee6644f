/*
 * Collects the goods numbers and listing fields for a new store item and sends them to the server
 * through the store manager's owner. AddItem turns each typed number into a row made from
 * goodsNoObj and stores it in items, keyed by id; goodsNoItem removes its own key when its row is
 * deleted. Publish reads those keys, the text fields, the toggles, the category dropdown and the
 * picture bytes that ClientPickManager writes into pic, then calls PublishItem. Every rejected
 * input goes through LogManager, which also hides the loading screen that Publish raised.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class ClientAddItem : MonoBehaviour
{
    public static ClientAddItem instance;
    public byte[] pic;
    public GameObject goodsNoObj;

    /// <summary>
    /// Keys are the goods number ids, and AddItem rejects an id already present, so each goods
    /// number is listed once.
    /// </summary>
    public Dictionary<int, GameObject> items = new Dictionary<int, GameObject>();
    
    
    [SerializeField] private Transform goodsNoContainer;
    [SerializeField] private TMP_InputField goodsNo,
        itemName,
        itemDescription,
        itemPrice;
    [SerializeField] private Toggle isLuckyBox;
    [SerializeField] private Toggle isStack;
    [SerializeField] private TMP_Dropdown categoryDrp;
    private int itemType;
    private int stackType;
    
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public void AddItem()
    {
        if (goodsNo.text == string.Empty)
        {
            ClientStoreManager.instance.LogManager("goodsNo is empty");
            return;
        }
        int id = int.Parse(goodsNo.text);
        if (items.ContainsKey(id))
        {
            ClientStoreManager.instance.LogManager("duplicate id");
            return;
        }
        GameObject newGoodsNo = Instantiate(goodsNoObj,goodsNoContainer);
        goodsNoItem thisGoodsNo = newGoodsNo.GetComponent<goodsNoItem>();
        thisGoodsNo.id = id;
        thisGoodsNo.goodsNo.text = id.ToString();
        items.Add(id,newGoodsNo);
    }

    public void Publish()
    {
        ClientStoreManager.instance.LoadingScreen(true);
        if (itemName.text == string.Empty || itemDescription.text == string.Empty || itemPrice.text == string.Empty)
        {
            ClientStoreManager.instance.LogManager("Some fields are empty");
            return;
        }
        string name = itemName.text;
        string description = itemDescription.text;
        if (!int.TryParse(itemPrice.text, out int price))
        {
            ClientStoreManager.instance.LogManager("invalid price");
            return;
        }
        // Type is 0 for one goods number or none, 1 for several, and 2 for several with the lucky
        // box toggle on; for example, ids 5 and 9 with the toggle on give 2.
        if (items.Count > 1)
        {
            itemType = 1;
            if (isLuckyBox.isOn)
            {
                itemType = 2;
            }
        }
        else
        {
            itemType = 0;
        }

        if (isStack.isOn)
        {
            stackType = 1;
        }
        else
        {
            stackType = 0;
        }
        
        if (pic == null || pic.Length == 0)
        {
            ClientStoreManager.instance.LogManager("There is no image selected");
            return;
        }
        // Keys are sent as text such as "[5, 9]"; with no rows the text is "[]".
        string allItemIDs = "[" + string.Join(", ", items.Keys) + "]";
        int drpIndex = categoryDrp.value;
        string category = categoryDrp.options[drpIndex].text;
        ClientStoreManager.instance.owner.PublishItem(allItemIDs,name,description,itemType,category,price,pic,stackType);
    }
}
