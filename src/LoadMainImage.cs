using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the photo taken by PhotoCamera and shows it on this object's RawImage once enabled.
/// </summary>
public class LoadMainImage : MonoBehaviour
{
    public static Texture2D mainImage;
    public static byte[] bytesImage;

    void OnEnable()
    {
        GetComponent<RawImage>().texture = mainImage;
    }
}
