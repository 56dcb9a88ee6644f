/*
 * Relays an image's bytes from a client to the server, which passes them on to observers through
 * the GetFromServer ObserversRpc.
 */
using FishNet;
using FishNet.Connection;
using FishNet.Managing;
using FishNet.Object;
using FishNet.Transporting;
using UnityEngine;

public class ImageRelay : NetworkBehaviour
{
    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Space))
        {
        }
    }

    [ServerRpc]
    public void SendToServer(byte[] img)
    {
        GetFromServer(img);
    }
    
    [ObserversRpc]
    public void GetFromServer(byte[] img)
    {
        
    }
}
