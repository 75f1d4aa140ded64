/*
 * Spawns one child object per assigned mesh, each with a filter and a default renderer at the
 * world origin, so those meshes are in the scene from the start. Null entries are skipped.
 */
using UnityEngine;

public class Prewarm : MonoBehaviour
{
    public Mesh[] PrewarmMeshes;

    protected void Start()
    {
        for (int n = 0; n < PrewarmMeshes.Length; n++)
        {
            if (PrewarmMeshes[n])
            {
                GameObject newPrewarmed = new GameObject();
                newPrewarmed.name = PrewarmMeshes[n].name;
                newPrewarmed.transform.parent = this.transform;
                newPrewarmed.transform.position = Vector3.zero;

                MeshFilter filter = newPrewarmed.AddComponent<MeshFilter>();
                filter.mesh = PrewarmMeshes[n];
                newPrewarmed.AddComponent<MeshRenderer>();
            }
        }
    }
}
