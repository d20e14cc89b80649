/*
 * Captures the screen without the banner and the listed UI, writes the coin count into the image's
 * last byte, uploads it as a form file and takes a URL and ID from the reply. It then shares
 * either through the Facebook SDK feed dialog or an Android send intent. Both buttons start the
 * same UploadImage coroutine, and the static isAndroid flag set by the click picks the branch in
 * Send. The isUploading flag blocks a second run while one is active, and isUploaded makes later
 * shares reuse the first result.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

public class FacebookShare : MonoBehaviour
{
    /// <summary>
    /// Static, so it outlives this instance; each click sets it before the coroutine starts.
    /// </summary>
    private static bool isAndroid;

    public Image Banner;
    public GameObject[] ObjsToHide;
    public GameObject ButtonFacebookShare;
    public GameObject ButtonAndroidShare;
    public Image Back;
    public GameObject BackBack;
    
    public Text textId;

    public Text textCoins;

    public GameObject Uploading;

    public Texture2D screenshot;

    private bool isUploaded;
    private bool isUploading;
    /// <summary>
    /// Update copies this into textId every frame; it is replaced by the ID cut from the uploaded
    /// image URL.
    /// </summary>
    private string id = " - ";
    private string imageUrl;

    private string path;

    private AppUsers appUsers;


    void Start()
    {
        appUsers = AppUsers.Instance;

        FB.Init();
        ButtonFacebookShare.GetComponent<Button>().onClick.AddListener(FacebookShare_Click);
        ButtonAndroidShare.GetComponent<Button>().onClick.AddListener(AndroidShare_Click);

        // The Android branch writes the image bytes here before passing the path to the intent.
        path = Path.Combine(Application.persistentDataPath, "moneyScreen.png");

        // Loader.coins is 0 until an image has been loaded. Only then are the loaded count and
        // picture shown.
        if (Loader.coins > 0)
        {
            textCoins.text = Loader.coins.ToString();
            BackBack.GetComponent<RawImage>().texture = Loader.texture;
        }
        else
            BackBack.SetActive(false);
    }

    void Update()
    {
        textId.text = id;
    }

    void FacebookShare_Click()
    {
        // Ignores clicks while an upload coroutine runs.
        if (isUploading)
            return;
        
        isAndroid = false;
        // Only the Facebook button hides here; the failure path in UploadImage shows both buttons
        // again.
        ButtonFacebookShare.SetActive(false);
        StartCoroutine(UploadImage());
    }

    public void ClickDone()
    {
        LevelsInfo.LoadLevel(0);
    }

    void OnUploaded(string url)
    {
        // Passes Success and Fail as callbacks; Success goes on to the feed share.
        AppUsers.Instance.LoginFBAndRegisterUser(Success, Fail);
    }

    void Success()
    {
        ShareFacebook();
    }

    void Fail()
    {
        
    }

    void ShareFacebook()
    {
        // Needs imageUrl from a finished upload; the Uri constructor throws on a null or malformed
        // string.
        var imageLinkUri = new Uri(imageUrl);
        var contentLinkUri = new Uri("https://play.google.com/store/apps/details?id=" + Application.bundleIdentifier);

        // The link points to the store page built from the bundle identifier, the picture is the
        // uploaded image, and the text carries the coin count and ID.
        FB.FeedShare(string.Empty, contentLinkUri, "We have already collected " + textCoins.text + " coins! Add your coin! ID: " + id, "Get app from Play Market: https://play.google.com/store/apps/details?id=" + Application.bundleIdentifier, "Bubble Rubble", imageLinkUri, string.Empty, ShareCallback);
    }
    

    private void ShareCallback(IShareResult result)
    {
        textId.text = result.PostId;
    }

    void AndroidShare_Click()
    {
        if (isUploading)
            return;
        
        isAndroid = true;
        ButtonFacebookShare.SetActive(false);
        ButtonAndroidShare.SetActive(false);
        StartCoroutine(UploadImage());
    }
    
    /// <summary>
    /// Every exit of this coroutine sets isUploading back to false, so the buttons work again
    /// afterwards.
    /// </summary>
    IEnumerator UploadImage()
    {
        isUploading = true;

        // The upload runs once per scene instance. Later shares reuse id, imageUrl and the bytes.
        if (!isUploaded)
        {
            foreach (GameObject obj in ObjsToHide)
                if (obj != null)
                    obj.SetActive(false);

            // Waits until the frame has rendered without the hidden objects, since ReadPixels
            // reads the current frame.
            yield return new WaitForEndOfFrame();

            int width = Screen.width;
            int height = Screen.height;
            // The texture is the screen height minus the banner's rect height, read from that y
            // upward from the bottom-left, which leaves out the bottom strip. For example, a 1080
            // by 1920 screen with a 160-high banner gives 1080 by 1760, read from y 160.
            Texture2D screenshotTexture = new Texture2D(width, height - (int)Banner.rectTransform.rect.height, TextureFormat.RGB24, false);
            screenshotTexture.ReadPixels(new Rect(0, (int)Banner.rectTransform.rect.height, width, screenshotTexture.height), 0, 0);
            screenshotTexture.Apply();
            screenshot = screenshotTexture;

            LoadMainImage.bytesImage = screenshotTexture.EncodeToJPG();
            // The coin count must fit in one byte, so more than 255 is stored as 255. Loader reads
            // this byte back and adds one.
            LoadMainImage.bytesImage[LoadMainImage.bytesImage.Length - 1] = Convert.ToByte(Math.Min(int.Parse(textCoins.text), byte.MaxValue));

            // Another frame passes before the hidden objects are shown again.
            yield return new WaitForEndOfFrame();

            foreach (GameObject obj in ObjsToHide)
                if (obj != null)
                    obj.SetActive(true);

            WWWForm form = new WWWForm();
            // Sends the JPG bytes, including the overwritten coin byte, as the form's file field.
            form.AddBinaryData("files[]", LoadMainImage.bytesImage, "Friend.png");

            WWW www = new WWW("http://imgsafe.org/upload", form);
            while (!www.isDone)
                yield return www;

            // The reply is scanned as plain text, not parsed as JSON.
            string raw = System.Text.Encoding.Default.GetString(www.bytes);
            string[] urls = Substrings(raw, "url\":\"", "\"", 0);
            // Without a "url":"…" value the upload failed: the buttons show again.
            if (urls.Length == 0)
            {
                ButtonFacebookShare.SetActive(true);
                ButtonAndroidShare.SetActive(true);
                isUploading = false;
                yield break;
            }
            // Takes the first "url":"…" value and removes backslashes from its JSON escaping.
            imageUrl = "http:" + urls[0].Replace("\\", string.Empty);
            Debug.Log(imageUrl);

            www = null;
            form = null;

            // The ID is the text between ".org/" and ".png" in the URL; Loader later rebuilds the
            // download address from it.
            id = Substrings(imageUrl, ".org/", ".png", 0)[0];

            isUploaded = true;
        }

        // Reached after the first successful upload and on every later click, which reuses the
        // stored bytes, URL and ID.
        Send();

        // Asks Unity to free assets that are no longer referenced once the upload is done.
        Resources.UnloadUnusedAssets();

        isUploading = false;
    }

    void Send()
    {
        Debug.Log(isAndroid);
        // isAndroid was set by whichever button started this coroutine.
        if (isAndroid)
        {
            // Overwrites moneyScreen.png each time, so the intent gets the current bytes.
            File.WriteAllBytes(path, LoadMainImage.bytesImage);
            ShareImage(path, "We have already collected " + textCoins.text + " coins! Add your coin! ID: " + id, "Bubble Rubble", "Get app from Play Market: https://play.google.com/store/apps/details?id=" + Application.bundleIdentifier);
        }
        else
        {
            ShareFacebook();
        }
    }


    void ShareImage(string imageFileName, string subject, string title, string message)
    {
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "image/*");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TITLE"), title);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), message);

        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject fileObject = new AndroidJavaObject("java.io.File", imageFileName);
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("fromFile", fileObject);
        if (fileObject.Call<bool>("exists"))
        {
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
        }

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("startActivity", intentObject);
    }

    /// <summary>
    /// Returns every text between left and right from startIndex on. For example, ("a[1]b[22]",
    /// "[", "]", 0) finds "1" at 2..3, resumes at 4, then finds "22" at 6..8 and stops at 9, giving
    /// ["1","22"].
    /// </summary>
    public string[] Substrings(string str, string left, string right, int startIndex, StringComparison comparison = StringComparison.Ordinal)
    {
        int counter = startIndex;
        var res = new List<string>();
        while (true)
        {
            var startPos = str.IndexOf(left, counter, comparison);
            if (startPos == -1)
                break;
            var intervalStart = startPos + left.Length;
            var endPos = str.IndexOf(right, intervalStart, comparison);
            if (endPos == -1)
                break;
            var length = endPos - intervalStart;
            res.Add(str.Substring(intervalStart, length));
            // Searching resumes after the right marker, so matches never overlap.
            counter = endPos + right.Length;
        }
        return res.ToArray();
    }
}
