/*
 * Records its id as the manager's current screen whenever it is enabled, and skips this while the
 * manager instance is not yet set.
 */
using UnityEngine;

public class Node : MonoBehaviour
{
    public int id;

    private void OnEnable()
    {
        if (ClientNodeManager.instance != null)
        {
            ClientNodeManager.instance.currentNode = id;
        }
    }
}
