/*
 * Asks the server for a voucher worth a typed number of coins and shows the result. Generate
 * checks the amount and calls GenerateVoucher, the server's reply arrives through Voucher, and
 * SaveToClipboard copies the last code received.
 */
using TMPro;
using UnityEngine;


public class ClientCreateVoucher : MonoBehaviour
{
    public static ClientCreateVoucher instance;
    [SerializeField] private TMP_InputField coinsInpt,voucherInpt;
    private string clipboardVoucher;
    
    
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }
    public void Generate()
    {
        ClientStoreManager.instance.LoadingScreen(true);
        if (coinsInpt == null || coinsInpt.text == string.Empty)
        {
            ClientStoreManager.instance.LogManager("empty field");
            return;
        }
        if (!int.TryParse(coinsInpt.text, out int coins))
        {
            ClientStoreManager.instance.LogManager("invalid coins");
            return;
        }
        ClientStoreManager.instance.owner.GenerateVoucher(coins);
    }

    /// <summary>
    /// Hides the loading screen that Generate raised and keeps the code so SaveToClipboard can copy
    /// it later.
    /// </summary>
    public void Voucher(string voucher)
    {
        ClientStoreManager.instance.LoadingScreen(false);
        voucherInpt.text = voucher;
        clipboardVoucher = voucher;
    }

    public void SaveToClipboard()
    {
        GUIUtility.systemCopyBuffer = clipboardVoucher;
    }
}
