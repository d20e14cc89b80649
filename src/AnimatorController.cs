/*
 * Pushes the public x and y into the Animator's X and Y float parameters every frame.
 */
using UnityEngine;

public class AnimatorController : MonoBehaviour
{
    public float x;
    public float y;
    private Animator m_animator;

    void Awake()
    {
        m_animator = GetComponent<Animator>();
    }

    void Update()
    {
        m_animator.SetFloat("X", x);
        m_animator.SetFloat("Y", y);
    }
}
