/*
 * Builds a stack of shrinking child cubes from a prefab and swings them back and forth on a sine
 * that repeats every Duration seconds. The swing grows toward the last cube.
 */
using UnityEngine;
using System.Collections.Generic;

public class Pillar : MonoBehaviour
{
    private const float RotationAbs = 45f;
    private const float MinScale = 0.2f;

    public GameObject CubePrefab;
    public int CubeCount = 8;
    public float Duration = 20f;

    readonly List<GameObject> _cubes = new List<GameObject>(); 

    private void InstantiateCubes()
    {
        float extra = 0.8f;

        for (int i = 0; i < CubeCount; i++)
        {
            GameObject cube = Instantiate(CubePrefab);
            cube.transform.parent = transform;

            Vector3 scale = Vector3.one;
            // Cube i gets 0.8 × (1 − i/CubeCount) + 0.2: with 8 cubes the scale runs from 1.0 down
            // to 0.3.
            scale *= extra * (1.0f - (float)i / CubeCount) + MinScale;

            cube.transform.localScale = scale;
            _cubes.Add(cube);
        }
    }

    protected void Start()
    {
        InstantiateCubes();
    }

    protected void Update()
    {
        float progress = (Time.time % Duration) / Duration;

        for (int i = 0; i < _cubes.Count; i++)
        {
            // Squared index fraction: cube 0 never moves, and with 8 cubes the last one peaks at
            // 45 × (7/8)² ≈ 34 degrees on all three axes.
            float fac = i / (float)_cubes.Count;
            fac *= fac;

            Vector3 rot = Vector3.one * Mathf.Sin(progress * 2.0f * Mathf.PI) * RotationAbs * fac;
            _cubes[i].transform.localEulerAngles = rot;
        }
    }
}
