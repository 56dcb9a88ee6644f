/*
 * Runs the purchase panel for one store item: Item.SetData fills it through ShowItemData, the plus
 * and minus buttons change the quantity, and Yes sends the id and quantity to the server through
 * the owner.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ClientBuyItem : MonoBehaviour
{
    private int itemId, itemQuantity = 1,itemPrice;
    [SerializeField] private TextMeshProUGUI itemNameTxt,itemPriceTxt,itemQuantityTxt,itemDescription;
    [SerializeField] private Button addBtn,removeBtn;
    [SerializeField] private Image pic;
    
    /// <summary>
    /// Quantity stays between 1 and 10, and the price label shows the unit price times the
    /// quantity; for example, a price of 25 at quantity 3 shows 75.
    /// </summary>
    public void AddQuantity()
    {
        if (itemQuantity == 10)
        {
            return;
        }
        itemQuantity++;
        itemQuantityTxt.text = itemQuantity.ToString();
        
        int price = itemPrice * itemQuantity;
        itemPriceTxt.text =  price.ToString();
    }

    public void ReduceQuantity()
    {
        if (itemQuantity == 1)
        {
            return;
        }
        itemQuantity--;
        itemQuantityTxt.text = itemQuantity.ToString();
        
        int price = itemPrice * itemQuantity;
        itemPriceTxt.text =  price.ToString();
    }

    public void ShowItemData(int id,int stack,string name, int price, string description, Sprite img)
    {
        gameObject.SetActive(true);
        // Items with isStack 0 can only be bought one at a time, so both quantity buttons are
        // disabled for them.
        if (stack == 0)
        {
            addBtn.interactable = false;
            removeBtn.interactable = false;
        }
        else
        {
            addBtn.interactable = true;
            removeBtn.interactable = true;
        }

        // Resetting here keeps the previous item's quantity from carrying over to this one.
        itemQuantity = 1;
        itemQuantityTxt.text = itemQuantity.ToString();
        itemId = id;
        itemNameTxt.text = name;
        itemPrice = price;
        itemPriceTxt.text = itemPrice.ToString();
        itemDescription.text = description;
        pic.sprite = img;
    }

    public void Yes()
    {
        if (itemQuantity != 0)
        {
            ClientStoreManager.instance.LoadingScreen(true);
            ClientStoreManager.instance.owner.BuyNewItem(itemId, itemQuantity);
        }
    }
}
