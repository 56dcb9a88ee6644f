// Stand-in for the game's server, in memory: the accounts and products of accounts.json beside
// it, the vouchers and the coins. Refusals and notices reach the client as a LogBroadcast.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FishNet;
using FishNet.Connection;
using FishNet.Transporting;
using Newtonsoft.Json;
using UnityEngine;

public class GameServer
{
    public static GameServer instance;
    private const int PageSize = 3;

    private class Account
    {
        public string name, password;
        public int coins;
    }

    private class Seed
    {
        public List<Account> accounts;
        public List<UserData.Product> products;
    }

    private readonly Seed data;
    private readonly Dictionary<NetworkConnection, Account> sessions = new Dictionary<NetworkConnection, Account>();
    private readonly Dictionary<string, int> vouchers = new Dictionary<string, int>();

    public GameServer(string seedPath)
    {
        instance = this;
        data = JsonConvert.DeserializeObject<Seed>(File.ReadAllText(seedPath));
        InstanceFinder.ServerManager.RegisterBroadcast<LoginBroadcast>(OnLogin);
    }

    private void OnLogin(NetworkConnection conn, LoginBroadcast login, Channel channel)
    {
        Account account = data.accounts.Find(a => a.name == login.username && a.password == login.password);
        if (account == null)
        {
            Tell(conn, "Wrong username or password");
            conn.Disconnect(false);
            return;
        }
        sessions[conn] = account;
        Owner owner = new GameObject("Owner").AddComponent<Owner>();
        InstanceFinder.ServerManager.Spawn(owner.gameObject, conn);
        owner.LoginData(conn, account.name, account.coins);
    }

    private void Tell(NetworkConnection conn, string message)
    {
        InstanceFinder.ServerManager.Broadcast(conn, new LogBroadcast { message = message });
    }

    /// <summary>
    /// Category "all" is every category, search "no" is no search.
    /// </summary>
    public string GetItems(string category, int page, string search)
    {
        List<UserData.Product> found = data.products
            .Where(p => (category == "all" || p.category == category) && (search == "no" || p.name.Contains(search)))
            .ToList();
        return JsonConvert.SerializeObject(new UserData.ItemsContainer
        {
            page = page,
            totalPages = Math.Max(1, (found.Count + PageSize - 1) / PageSize),
            products = found.Skip((page - 1) * PageSize).Take(PageSize).ToList()
        });
    }

    public ItemPurchaseResponse BuyItem(NetworkConnection conn, int id, int quantity)
    {
        Account account = sessions[conn];
        UserData.Product product = data.products.Find(p => p.id == id);
        int cost = product.price * quantity;
        if (account.coins < cost)
        {
            Tell(conn, "Not enough coins");
            return null;
        }
        account.coins -= cost;
        return new ItemPurchaseResponse { message = $"Bought {quantity} x {product.name}", remainingCoins = account.coins };
    }

    public void PublishItem(NetworkConnection conn, string itemIds, string name, string description, int type, string category, int price, byte[] pic, int stack)
    {
        data.products.Add(new UserData.Product
        {
            id = data.products.Count + 1, itemid = itemIds, type = type, isStack = stack, category = category,
            name = name, description = description, price = price, pic = Convert.ToBase64String(pic)
        });
        Tell(conn, $"Published {name}");
    }

    public string GenerateVoucher(NetworkConnection conn, int coins)
    {
        string code = Guid.NewGuid().ToString("N").Substring(0, 12).ToUpperInvariant();
        vouchers[code] = coins;
        return code;
    }

    public VoucherData RedeemVoucher(NetworkConnection conn, string code)
    {
        if (!vouchers.Remove(code, out int coins))
        {
            Tell(conn, "Unknown or used voucher");
            return null;
        }
        Account account = sessions[conn];
        account.coins += coins;
        return new VoucherData { message = $"Redeemed {coins} coins", totalCoins = account.coins };
    }

    public void SendCoins(NetworkConnection conn, int coins, string username)
    {
        Account account = data.accounts.Find(a => a.name == username);
        if (account == null)
        {
            Tell(conn, "No account " + username);
            return;
        }
        account.coins += coins;
        Tell(conn, $"Sent {coins} coins to {username}");
    }
}
