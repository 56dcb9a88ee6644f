/*
 * Switches between screen objects in nodes by index, hiding the current one and showing the next.
 * Node.OnEnable keeps currentNode in step, which only works while each Node's id equals its index
 * in nodes.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClientNodeManager : MonoBehaviour
{
    public static ClientNodeManager instance;
    public List<GameObject> nodes = new List<GameObject>();
    public int currentNode;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public void ChangeNode(int next)
    {
        nodes[currentNode].SetActive(false);
        nodes[next].SetActive(true);
        ClientStoreManager.instance.LoadingScreen(false);
    }
}
