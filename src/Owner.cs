using FishNet.Connection;
using FishNet.Object;

/// <summary>
/// The player's own network object, spawned by the server for a good login. Its ServerRpcs hand
/// each request to the server; its TargetRpcs bring the answers into the store scripts.
/// </summary>
public class Owner : NetworkBehaviour
{
    public override void OnStartClient()
    {
        base.OnStartClient();
        if (IsOwner)
        {
            ClientStoreManager.instance.owner = this;
        }
    }

    /// <summary>
    /// A good login opens the store panel on page 1 of all items.
    /// </summary>
    [TargetRpc]
    public void LoginData(NetworkConnection conn, string name, int coins)
    {
        ClientStoreManager.instance.OwnerData(name, coins);
        ClientNodeManager.instance.ChangeNode(1);
        ClientStoreManager.instance.ChangeCategory("all");
    }

    [ServerRpc]
    public void GetItems(string category, int page, string search)
    {
        StoreData(Owner, GameServer.instance.GetItems(category, page, search));
    }

    [TargetRpc]
    private void StoreData(NetworkConnection conn, string data)
    {
        ClientStoreManager.instance.SetStoreData(data);
    }

    [ServerRpc]
    public void BuyNewItem(int id, int quantity)
    {
        ItemPurchaseResponse response = GameServer.instance.BuyItem(Owner, id, quantity);
        if (response != null)
        {
            CoinsData(Owner, response.remainingCoins, response.message);
        }
    }

    /// <summary>
    /// A purchase or a redeemed voucher: the coins the player has now and the server's message.
    /// </summary>
    [TargetRpc]
    private void CoinsData(NetworkConnection conn, int coins, string message)
    {
        ClientStoreManager.instance.UpdateCoins(coins);
        ClientStoreManager.instance.LogManager(message);
    }

    [ServerRpc]
    public void PublishItem(string itemIds, string name, string description, int type, string category, int price, byte[] pic, int stack)
    {
        GameServer.instance.PublishItem(Owner, itemIds, name, description, type, category, price, pic, stack);
    }

    [ServerRpc]
    public void GenerateVoucher(int coins)
    {
        VoucherCreated(Owner, GameServer.instance.GenerateVoucher(Owner, coins));
    }

    [TargetRpc]
    private void VoucherCreated(NetworkConnection conn, string voucher)
    {
        ClientCreateVoucher.instance.Voucher(voucher);
    }

    [ServerRpc]
    public void SendCoins(int coins, string username)
    {
        GameServer.instance.SendCoins(Owner, coins, username);
    }

    [ServerRpc]
    public void RedeemVoucher(string voucher)
    {
        VoucherData data = GameServer.instance.RedeemVoucher(Owner, voucher);
        if (data != null)
        {
            CoinsData(Owner, data.totalCoins, data.message);
        }
    }
}
