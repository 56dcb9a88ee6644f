/*
 * One goods number row in the add-item form; Destroy removes its id from ClientAddItem.items, so
 * that id can be added again.
 */
using TMPro;
using UnityEngine;

public class goodsNoItem : MonoBehaviour
{
    public int id;
    public TextMeshProUGUI goodsNo;

    public void Destroy(int id)
    {
        ClientAddItem.instance.items.Remove(id);
        // With a GameObject argument this call resolves to Unity's Object.Destroy, not the int
        // overload above.
        Destroy(gameObject);
    }
}
