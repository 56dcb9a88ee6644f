/*
 * One row in the store listing: GetData stores the product fields and shows the name, price and
 * picture, and SetData hands the stored values and sprite to the shared purchase panel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Item : MonoBehaviour
{
    private int itemId,itemPrice,isStack;
    private string itemName, itemDescription, itemCategory;
    [SerializeField] private Image itemImg;
    [SerializeField] private TextMeshProUGUI itemNameTxt,itemDescriptionTxt,itemPriceTxt;
    
    public void GetData(int id,Texture2D img, string name, string description, string category ,int price,int stack)
    {
        itemId = id;
        // The sprite covers the whole texture, with its pivot at the bottom-left corner.
        Sprite itemSprite = Sprite.Create(img,new Rect(0.0f,0.0f,img.width,img.height),Vector2.zero);
        itemImg.sprite = itemSprite;
        itemNameTxt.text = name;
        itemPriceTxt.text = price.ToString();
        itemPrice = price;
        itemName = name;
        itemDescription = description;
        itemCategory = category;
        isStack = stack;
    }

    public void SetData()
    {
        ClientStoreManager.instance.buyItem.ShowItemData(itemId,isStack,itemName,itemPrice,itemDescription,itemImg.sprite);
    }
}
