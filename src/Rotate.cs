/*
 * Spins its object about local y by 0.1 degrees per frame, so its speed follows the frame rate.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {
        Vector3 euler = transform.localEulerAngles;
        euler.y += 0.1f;
        transform.localEulerAngles = euler;
    }
}
