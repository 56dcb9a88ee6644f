/*
 * Drives the login screen: Tab or Return moves focus from the username field to the password field
 * and, once both hold text, starts the FishNet client connection. The connection-state callback
 * shows the loading screen while connecting, sends a LoginBroadcast with the typed credentials
 * once the client has started, and hides the loading screen when the connection stops.
 */
using FishNet;
using FishNet.Transporting;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using FishNet.Connection;
using FishNet.Object;
using FishNet.Serializing;
using UnityEngine.UI;

public class ClientLoginManager : MonoBehaviour
{
    [SerializeField] private string username;
    [SerializeField] private string password;
    [SerializeField] private TMP_InputField  usernameInpt,passwordInpt;
    private void Awake()
    {
        // Subscribing in Awake, before StartConnection can run, makes sure the Started state that
        // sends the login broadcast is not missed.
        InstanceFinder.ClientManager.OnClientConnectionState += ClientManager_OnClientConnectionState;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            Switch();
        }

        if (Input.GetKeyDown(KeyCode.Return))
        {
            Switch();
        }
    }
    
    private void ClientManager_OnClientConnectionState(ClientConnectionStateArgs state)
    {
        if (state.ConnectionState == LocalConnectionState.Starting)
        {
            ClientStoreManager.instance.LoadingScreen(true);
        }
        else if (state.ConnectionState == LocalConnectionState.Started)
        {
            SendLoginBroadcastToServer();
        }
        else if (state.ConnectionState == LocalConnectionState.Stopped)
        {
            ClientStoreManager.instance.LoadingScreen(false);
        }
    }

    public void StartConnection()
    {
        InstanceFinder.ClientManager.StartConnection();
    }

    public void SendLoginBroadcastToServer()
    {
        string name = usernameInpt.text;
        string code = passwordInpt.text;
        
        // Empty fields only log a message; this method does not disconnect the client that has
        // already started.
        if (name == string.Empty || code == string.Empty)
        {
            ClientStoreManager.instance.LogManager("Please fill in all required fields.");
            return;
        }
        LoginBroadcast loginBroadcast = new LoginBroadcast()
        {
            username = name,
            password = code,
        };

        InstanceFinder.ClientManager.Broadcast(loginBroadcast);
    }

    public void Switch()
    {
        // Focus goes to the first empty field, and Switch connects only when both fields are
        // filled; for example, a filled username and an empty password selects the password field.
        if (usernameInpt.text.Length == 0)
        {
            usernameInpt.Select();
        }
        else if (usernameInpt.text.Length > 0 && passwordInpt.text.Length == 0)
        {
            passwordInpt.Select();
        }
        else
        {
            StartConnection();
        }
    }
}
