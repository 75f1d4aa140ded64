/*
 * Exposes the local scale of its Mesh child object as Scale, read and written straight through.
 */
using UnityEngine;

public class Star : MonoBehaviour
{
    public GameObject Mesh;

    public Vector3 Scale
    {
        get
        {
            return Mesh.transform.localScale;
        }
        set
        {
            Mesh.transform.localScale = value;
        }
    }
}
