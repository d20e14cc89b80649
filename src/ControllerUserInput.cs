/*
 * Moves the object by device tilt each frame and passes the scaled motion to AnimatorController.
 */
using UnityEngine;

[RequireComponent(typeof(AnimatorController))]
public class ControllerUserInput : MonoBehaviour
{
    private AnimatorController m_animatorController;

    public Vector3 sensitivity = Vector3.one;
    public float speed = 15f;
    private Vector3 acceleration;


    void Awake()
    {
        m_animatorController = GetComponent<AnimatorController>();
    }

    void Update()
    {
        Vector3 dir = Vector3.zero;
        acceleration = Input.acceleration;
        // Accelerometer y drives x and accelerometer x drives z.
        dir.x = acceleration.y;
        dir.z = acceleration.x;
        // Only vectors longer than 1 are shortened. For example, (1,1) becomes about
        // (0.707,0.707), while (0.8,0.6) stays as it is.
        if (dir.sqrMagnitude > 1)
            dir.Normalize();
        dir *= Time.deltaTime;
        transform.Translate(dir * speed);

        // For example, with deltaTime 0.02 and dir.x 1, x is 0.02*15*5 = 1.5.
        m_animatorController.x = dir.x * speed * 5;
        m_animatorController.y = dir.z * speed * 5;
    }
}
