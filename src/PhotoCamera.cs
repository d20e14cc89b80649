/*
 * Shows a live front-camera feed, or testTexture when isDebug is set, on goUserFace's RawImage.
 * TakePicture copies one frame into the static LoadMainImage.mainImage and stores its PNG bytes in
 * LoadMainImage.bytesImage. It then enables loadMainImage and the NextSibling component. The
 * camera runs from OnEnable until a picture is taken or the object is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PhotoCamera : MonoBehaviour
{
    //------------------------------
    // Member
    //------------------------------
	public LoadMainImage loadMainImage;

    public GameObject goUserFace;

    public Texture2D testTexture;

    public bool isDebug = false;

    private WebCamTexture webCameraTexture;
    //------------------------------
    // Function
    //------------------------------
    void OnEnable()
    {
        if (isDebug)
        {
            goUserFace.GetComponent<RawImage>().texture = testTexture;
        }
        else
        {
            string cameraName = string.Empty;
            // The loop keeps the last front-facing device; if none exists, cameraName stays empty.
            for (int index = 0; index < WebCamTexture.devices.Length; index++)
            {
                if (WebCamTexture.devices[index].isFrontFacing)
                {
                    cameraName = WebCamTexture.devices[index].name;
                }
            }
            
            // Created once and reused on later enables; 400 by 400 at 12 fps is only the requested
            // size and rate, and the real size is read from the texture later.
            if (!webCameraTexture) {
                webCameraTexture = new WebCamTexture(cameraName, 400, 400, 12);
            }
            
            goUserFace.GetComponent<RawImage>().texture = webCameraTexture;
            webCameraTexture.Play();
        }
    }

   public void TakePicture()
    {
        StartCoroutine(CoroutineTakePicture());
    }

    IEnumerator CoroutineTakePicture()
    {
        yield return new WaitForEndOfFrame();

        if (isDebug)
        {
            // mainImage is sized only on its first capture, so later SetPixels arrays need the
            // same pixel count; in debug mode testTexture must be 400 by 400.
            if (!LoadMainImage.mainImage)
            {
                LoadMainImage.mainImage = new Texture2D(400, 400, TextureFormat.RGBA32, false);
            }
        }
        else
        {
            if (!LoadMainImage.mainImage)
            {
                LoadMainImage.mainImage = new Texture2D(webCameraTexture.width, webCameraTexture.height, TextureFormat.RGBA32, false);
            }
        }
        // Waits another frame so the texture is ready before the camera pixels are copied.
        yield return new WaitForEndOfFrame();
        if (isDebug)
            LoadMainImage.mainImage.SetPixels(testTexture.GetPixels());
        else
            LoadMainImage.mainImage.SetPixels(webCameraTexture.GetPixels());

        LoadMainImage.mainImage.Apply();
        // These PNG bytes are what loadMainImage and a later screenshot share work from.
        LoadMainImage.bytesImage = LoadMainImage.mainImage.EncodeToPNG();

        loadMainImage.enabled = true;

        // Stops the feed once its pixels are copied; debug mode never started one.
        if (!isDebug)
            webCameraTexture.Stop();

        // The NextSibling component must be on this object, or GetComponent returns null here.
        GetComponent<NextSibling>().enabled = true;
    }

	void OnDisable()
	{
        // Stops the camera if it was created, whether or not a picture was taken.
        if (webCameraTexture)
			webCameraTexture.Stop();
	}
}
