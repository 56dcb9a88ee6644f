/*
 * Acts as the client's central UI hub and is kept across scene loads. It owns the loading overlay
 * and the log window that the other screens use, shows the server's LogBroadcast messages, and
 * renders the paged store listing. Requests go out through owner, and replies come back as calls
 * such as SetStoreData, OwnerData and UpdateCoins. currentCategory, searchQuery and the page
 * numbers remember the last listing, so paging repeats the same query with another page number.
 */
using FishNet;
using FishNet.Object;
using FishNet.Object.Synchronizing;
using FishNet.Transporting;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Newtonsoft.Json;

public class ClientStoreManager : MonoBehaviour
{
    public static ClientStoreManager instance;
    public Owner owner;
    
    [SerializeField] private GameObject loadingScreen,logWindow,buyItemWindow;
    [SerializeField] private TextMeshProUGUI logText, nameTxt,adminNameTxt,coinsTxt, pagesTxt;
    
    [SerializeField] private Item item;
    [SerializeField] private Transform itemsContainer;
    [SerializeField] private Texture2D defaultImg;
    /// <summary>
    /// searchQuery holds "no" whenever no search text is active, and that value is what GetItems
    /// receives in that case.
    /// </summary>
    private string currentCategory, searchQuery;
    
    [SerializeField] private ScrollRect scrollRect;
    /// <summary>
    /// Holds both the Item objects and the textures decoded for them, so a page refresh destroys
    /// both together.
    /// </summary>
    private List<Object> itemsList = new List<Object>();

    [SerializeField] private TMP_InputField searchInpt, voucherInpt;
    
    private int currentPageNumber, totalPagesNumber;
    
    public ClientBuyItem buyItem;
    
    
    private void Awake()
    {
        searchQuery = "no";
        currentCategory = "all";
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        // Server log messages are shown in the same log window as local validation errors.
        InstanceFinder.ClientManager.RegisterBroadcast<LogBroadcast>(LogFromServer);
    }

    public void LoadingScreen(bool order)
    {
        loadingScreen.SetActive(order);
    }

    /// <summary>
    /// Also hides the loading screen, so a caller that raised it can return right after logging an
    /// error.
    /// </summary>
    public void LogManager(string message)
    {
        logWindow.SetActive(true);
        logText.text = message;
        LoadingScreen(false);
    }

    private void LogFromServer(LogBroadcast logBroadcast, Channel channel)
    {
        LogManager(logBroadcast.message);
    }

    public void OwnerData(string name, int coins)
    {
        nameTxt.text = name;
        adminNameTxt.text = name;
        coinsTxt.text = coins.ToString();
    }

    public void SetStoreData(string data)
    {
        LoadingScreen(false);
        // Scrolls back to the top and destroys the previous page's objects before the new page is
        // built.
        scrollRect.verticalNormalizedPosition = 1f;
        foreach (var gO in itemsList)
        {
            Destroy(gO);
        }
        itemsList.Clear();
        var response = JsonConvert.DeserializeObject<UserData.ItemsContainer>(data);
        currentPageNumber = response.page;
        totalPagesNumber = response.totalPages;
        // The page label reads, for example, "2 from 5".
        pagesTxt.text = response.page + " from " + response.totalPages;

        foreach (var product in response.products)
        {
            Item newItem = Instantiate(item, itemsContainer);
            itemsList.Add(newItem.gameObject);
            // Products with no picture get defaultImg. Undecodable bytes give null from
            // LoadTexture, which Item.GetData then dereferences.
            if (product.pic == null)
            {
                newItem.GetData(product.id,defaultImg, product.name, product.description, product.category, product.price, product.isStack);
            }
            else
            {
                byte[] imgBytes = System.Convert.FromBase64String(product.pic);
                Texture2D img = LoadTexture(imgBytes);
                newItem.GetData(product.id,img, product.name, product.description, product.category, product.price, product.isStack);
                // defaultImg is never added to this list, so the shared default texture survives
                // page refreshes.
                itemsList.Add(img);
            }
        }
    }
    public Texture2D LoadTexture(byte[] imageBytes)
    {
        // Validate input
        if (imageBytes == null || imageBytes.Length == 0)
        {
            Debug.LogWarning("Invalid image bytes or RawImage reference.");
            return null;
        }
        
        // Create new Texture2D with placeholder size
        Texture2D tex = new Texture2D(2, 2);
        // Attempt load
        bool success = tex.LoadImage(imageBytes);
        if (!success)
        {
            Debug.LogWarning("Failed to load image bytes.");
            return null;
        }
        
        return tex;
    }

    public void UpdateCoins(int coins)
    {
        coinsTxt.text = coins.ToString();
    }

    /// <summary>
    /// Choosing a category clears any search and restarts from page 1.
    /// </summary>
    public void ChangeCategory(string category)
    {
        LoadingScreen(true);
        currentCategory = category;
        searchQuery = "no";
        owner.GetItems(category,1,searchQuery);
    }
    
    public void NextPage()
    {
        // Paging only asks the server when a page exists in that direction: on page 5 of 5
        // NextPage does nothing, and on page 1 PrevPage does nothing.
        if (totalPagesNumber > currentPageNumber)
        {
            int nextPageNumber = currentPageNumber + 1;
            LoadingScreen(true);
            owner.GetItems(currentCategory, nextPageNumber,searchQuery);
        }
        
    }

    public void PrevPage()
    {
        if (currentPageNumber > 1)
        {
            int prevPageNumber = currentPageNumber - 1;
            LoadingScreen(true);
            owner.GetItems(currentCategory, prevPageNumber,searchQuery);
        }
    }

    public void Search()
    {
        if (searchInpt.text == string.Empty)
        {
            LogManager("empty field");
            return;
        }
        LoadingScreen(true);
        // A search always covers all categories and starts at page 1.
        currentCategory = "all";
        searchQuery = searchInpt.text;
        owner.GetItems(currentCategory,1,searchQuery);
    }

    public void Redeem()
    {
        string voucher = voucherInpt.text;
        if (voucher == string.Empty)
        {
            LogManager("empty field");
            return;
        }
        LoadingScreen(true);
        owner.RedeemVoucher(voucher);
    }

}
