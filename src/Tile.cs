using UnityEngine;

// this script handles individual tiles of a cube
public class Tile : BaseObject
{
    // Reference to object that contains the tile itself
    public GameObject TileCore;

    // accessor to mesh filter object for external access
    public Mesh Mesh { get { return _meshFilter.mesh; } set { _meshFilter.mesh = value; } }

    protected void Start()
    {
        // The mesh is taken from the first MeshFilter in this object or its children; Mesh must
        // not be used before Start runs or it throws on a null filter.
        _meshFilter = GetComponentInChildren<MeshFilter>();
    }

    private MeshFilter _meshFilter;
}
