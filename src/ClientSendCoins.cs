using TMPro;
using UnityEngine;

public class ClientSendCoins : MonoBehaviour
{
    [SerializeField] private TMP_InputField usernameInpt,coinsInpt;
    /// <summary>
    /// Sends coins to the named user. A non-numeric amount throws at int.Parse.
    /// </summary>
    public void SendCoins()
    {
        ClientStoreManager.instance.LoadingScreen(true);
        if (usernameInpt.text == string.Empty || coinsInpt.text == string.Empty)
        {
            ClientStoreManager.instance.LogManager("empty field");
            return;
        }
        int coins = int.Parse(coinsInpt.text);
        ClientStoreManager.instance.owner.SendCoins(coins, usernameInpt.text);
    }
}
