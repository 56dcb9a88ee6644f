/*
 * Checks the recipient name and coin amount typed into the transfer form and passes them to the
 * owner's SendCoins call.
 */
using TMPro;
using UnityEngine;

public class ClientSendCoins : MonoBehaviour
{
    [SerializeField] private TMP_InputField usernameInpt,coinsInpt;
    /// <summary>
    /// Sends coins to the named user.
    /// </summary>
    public void SendCoins()
    {
        // The loading screen is raised first, and each rejected input goes through LogManager,
        // which hides it again.
        ClientStoreManager.instance.LoadingScreen(true);
        if (usernameInpt.text == string.Empty || coinsInpt.text == string.Empty)
        {
            ClientStoreManager.instance.LogManager("empty field");
            return;
        }
        if (!int.TryParse(coinsInpt.text, out int coins))
        {
            ClientStoreManager.instance.LogManager("invalid coins");
            return;
        }
        ClientStoreManager.instance.owner.SendCoins(coins, usernameInpt.text);
    }
}
