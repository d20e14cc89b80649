using UnityEngine;

/// <summary>
/// Once enabled, moves on to the next step: activates the next sibling under the same parent and
/// deactivates this object.
/// </summary>
public class NextSibling : MonoBehaviour
{
    void OnEnable()
    {
        transform.parent.GetChild(transform.GetSiblingIndex() + 1).gameObject.SetActive(true);
        gameObject.SetActive(false);
    }
}
