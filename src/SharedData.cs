/*
 * Data classes for server JSON: ItemsContainer and its Product list are what SetStoreData
 * deserializes with Newtonsoft, so the field names must match the JSON keys.
 */
using System.Collections.Generic;
using UnityEngine;

public class UserData
{
    public string sUserName;
    public int nAuthID;
    public int nUserNo, coins;
    public class Product
    {
        public int id;
        public string itemid;
        public int type;
        /// <summary>
        /// A value of 0 limits a purchase to one unit in the purchase panel.
        /// </summary>
        public int isStack;
        public string category;
        public string name;
        public string description;
        public int price;
        /// <summary>
        /// Base64 text of the image bytes, or null when the product has no picture.
        /// </summary>
        public string pic;
    }

    public class ItemsContainer
    {
        public int page;
        public int totalPages;
        public List<Product> products;
    }
    
    public UserData(int id,int coins,int role,string name)
    {
        nUserNo = id;
        this.coins = coins;
        nAuthID = role;
        sUserName = name;
    }
}

public class ItemPurchaseResponse
{
    public string message;
    public int spent, remainingCoins;
}

public class VoucherData
{
    public string message;
    public int totalCoins;
}
