/*
 * Fills a 25 × 25 grid of spinning tiles from one prefab, all using the first material.
 */
using UnityEngine;

public class Tiles : MonoBehaviour
{
    private const float GridSize = 25f;
    private const float GridSpacing = 1.5f;

    public GameObject Tile;
    public Material[] Materials;

    void Start()
    {
        // The offset is half of 25 × 1.5, which is 18.75, so positions run from −18.75 to 17.25 on
        // both axes.
        Vector2 offset = new Vector2((GridSize * GridSpacing) / 2f, (GridSize * GridSpacing) / 2f);

        for(int i = 0; i < GridSize; i++)
        {
            for(int j = 0; j < GridSize; j++)
            {
                GameObject cubeGO = (GameObject)Instantiate(this.Tile);
                cubeGO.transform.parent = this.transform;
                Vector3 position = new Vector3((i * GridSpacing) - offset.x, 0.0f, (j * GridSpacing) - offset.y);
                cubeGO.transform.localPosition = position;
                cubeGO.GetComponent<Renderer>().material = Materials[0];
                cubeGO.AddComponent<Rotate>();
            }
        }
    }
}
