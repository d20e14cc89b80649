/*
 * Downloads the image named by the typed ID and stores its texture and a coin count in static
 * fields that FacebookShare.Start reads, then swaps Step1 for Step2.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Loader : MonoBehaviour {

    public GameObject Step1;

    public GameObject Step2;

    public Text TextId;


    public static int coins;
    public static Texture2D texture;



    public void Load()
    {
        if (TextId.text == string.Empty)
            return;

        // IDs shorter than seven characters are ignored.
        if (TextId.text.Length < 7)
            return;

        StartCoroutine(LoadImage());
    }

    IEnumerator LoadImage()
    {
        WWW www = new WWW("http://i.imgsafe.org/" + TextId.text + ".png");
        yield return www;

        while (!www.isDone)
        {
            yield return null;
            Debug.Log(false);
        }

        if (www.error == null)
        {
            texture = www.texture;
            // For example, a last byte of 10 gives coins 11, so coins is above 0 after any
            // successful load.
            coins = www.bytes[www.bytes.Length - 1] + 1;
            Debug.Log("All Clear");
        }
        Debug.Log("Exc");
        // Runs even when the download failed, leaving coins and texture at their earlier values.
        Step1.SetActive(false);
        Step2.SetActive(true);
    }
}
