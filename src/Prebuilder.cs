/*
 * Creates a fixed number of inactive cube and lateral tile copies as children when the scene
 * loads. It then removes only this component, so the copies remain.
 */
using UnityEngine;

public class Prebuilder : MonoBehaviour
{
    public GameObject CubePrefab;
    public GameObject LateralTilePrefab;
    public int PrebuildCubeCount = 30;
    public int PrebuildLateralTileCount = 96;

    protected void Awake()
    {
        for (int n = 0; n < PrebuildCubeCount; n++)
        {
            GameObject cube = (GameObject)Instantiate(CubePrefab);
            cube.transform.localPosition = Vector3.zero;
            // Setting the parent keeps the world position, so each copy sits at the world origin.
            cube.transform.parent = this.transform;
            cube.SetActive(false);
        }

        for (int n = 0; n < PrebuildLateralTileCount; n++)
        {
            GameObject tile = (GameObject)Instantiate(LateralTilePrefab);
            tile.transform.localPosition = Vector3.zero;
            tile.transform.parent = this.transform;
            tile.SetActive(false);
        }

        Destroy(this);
    }
}
