/*
 * On Awake, moves this object to a random local position whose x range comes from Back's rect
 * width.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinPos : MonoBehaviour {

    public Image Back;
    
    void Awake()
    {
        transform.localPosition = new Vector3(UnityEngine.Random.Range((int)Back.rectTransform.rect.width / 2 - 200, -(int)Back.rectTransform.rect.width / 2) + 200, UnityEngine.Random.Range(175, -115), 0);
    }
}
