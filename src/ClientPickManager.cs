/*
 * Lets the user pick a PNG or JPEG from disk with StandaloneFileBrowser and scales it to a 160 by
 * 160 texture. The texture is encoded as JPEG, shown in previewImage when one is assigned, and the
 * bytes are stored in ClientAddItem.instance.pic for Publish to send. Scaling goes through
 * ResizeTexture, which draws the image into a temporary render texture and reads the pixels back.
 */
using FishNet.Managing;
using SFB; 
using System.IO;
using UnityEngine;
using UnityEngine.UI;


public class ClientPickManager : MonoBehaviour
{
    public byte[] imageToSend;

    [Header("Optional UI Preview")]
    public Image previewImage; // Assign in Inspector (optional)

    [Header("Optional UI Preview")]
    public Image secondImage;
    
    const int TargetSize = 160;

    private void Awake()
    {
        
    }

    public void PickImageFromPC()
    {
        var extensions = new[] { new ExtensionFilter("Image Files", "png","jpg","jpeg") };
        string[] paths = StandaloneFileBrowser.OpenFilePanel("Select Image", "", extensions, false);
        if (paths.Length == 0 || string.IsNullOrEmpty(paths[0]))
        {
            return;
        }

        string filePath = paths[0];
        Debug.Log("Selected file: " + filePath);

        // The 2 by 2 size is a placeholder; LoadImage replaces it with the file's own dimensions.
        byte[] originalBytes = File.ReadAllBytes(filePath);
        Texture2D tex = new Texture2D(2,2);
        tex.LoadImage(originalBytes);
        
        Texture2D resizedTex;
        if (tex.width == TargetSize && tex.height == TargetSize)
        {
            resizedTex = tex;
            Debug.Log("Image is already 80x80, skipping resize.");
        }
        else
        {
            // Resize the texture to the target size
            resizedTex = ResizeTexture(tex, TargetSize, TargetSize);
            // The original texture is destroyed only when a resized copy has replaced it;
            // otherwise it is the texture used below.
            Destroy(tex);
            Debug.Log($"Resized image to {TargetSize}x{TargetSize}.");
        }
        
        byte[] finalBytes = resizedTex.EncodeToJPG(TargetSize);
        Debug.Log(System.Convert.ToBase64String(finalBytes));
        
        Debug.Log("Compressed JPG bytes length: " + finalBytes.Length);

        if (previewImage != null)
        {
            Sprite newSprite = Sprite.Create(resizedTex, new Rect(0, 0, resizedTex.width, resizedTex.height),Vector2.zero);
            previewImage.sprite = newSprite;
        }

        ClientAddItem.instance.pic = finalBytes;
    }

    /// <summary>
    /// Width and height are set independently, so the aspect ratio is not kept: a 320 by 160 image
    /// is squashed to 160 by 160.
    /// </summary>
    private Texture2D ResizeTexture(Texture2D source, int newWidth, int newHeight)
    {
        RenderTexture rt = RenderTexture.GetTemporary(newWidth, newHeight);

        // ReadPixels reads from the active render texture, so rt must be active before it runs;
        // active is cleared and rt released afterwards.
        RenderTexture.active = rt;
        Graphics.Blit(source, rt);

        // Create a new Texture2D with those dimensions
        Texture2D newTex = new Texture2D(newWidth, newHeight, TextureFormat.RGBA32, false);
        newTex.ReadPixels(new Rect(0, 0, newWidth, newHeight), 0, 0);
        newTex.Apply();

        RenderTexture.active = null;
        RenderTexture.ReleaseTemporary(rt);

        return newTex;
    }
}
