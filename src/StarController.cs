/*
 * Scatters stars over a sphere around this object, fading them in and making them pulse. When
 * effects are enabled, Awake creates StarsCount inactive child instances and starts a coroutine.
 * Each frame, that coroutine raises the shared material's alpha, then scales, shows, hides and
 * moves each star on a staggered 10-second cycle.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class StarController : MonoBehaviour
{
    public GameObject StarPrefab;
    public Material StarMaterial;
    public float GlobeRadius = 10;
    public int StarsCount = 50;
    private readonly List<Star> _stars = new List<Star>();

    private void InstantiateStars()
    {
        for (int i = 0; i < StarsCount; i++)
        {
            var star = Instantiate(StarPrefab);
            star.transform.parent = transform;
            _stars.Add(star.GetComponent<Star>());
            star.SetActive(false);
        }
    }

    private Vector3 RandomPosition()
    {
        var azimuth = Random.Range(-180f, 179f);
        var rand = Random.Range(0f, 1f);
        // Taking the arccosine of a uniform value in [-1, 1] makes the point's height uniform,
        // which spreads points evenly over the sphere instead of bunching them at the poles.
        var polar = Mathf.Acos((2.0f * rand) - 1.0f);

        Vector3 ret = new Vector3();
        ret.x = Mathf.Sin(polar) * Mathf.Cos(azimuth);
        ret.y = Mathf.Sin(polar) * Mathf.Sin(azimuth);
        ret.z = Mathf.Cos(polar);

        return ret * GlobeRadius;
    }

    private IEnumerator UpdateStars()
    {
        Vector3 starScale = Vector3.one * 0.7f;
        float start = Time.time;
        float duration = 10;

        // Runs for as long as any star exists, so with StarsCount at 0 the coroutine ends at once.
        while (_stars.Count > 0)
        {
            if (StarMaterial.color.a < 1)
            {
                Color col = StarMaterial.color;
                // Alpha rises quadratically over the 10 seconds: at 5 s it is 0.5 squared, or
                // 0.25. The material is shared, so all stars fade together.
                col.a = Mathf.Min((Time.time - start) / duration, 1f);
                col.a *= col.a;
                StarMaterial.color = col;
            }

            for (int i = 0; i < _stars.Count; i++)
            {
                // Each star's cycle is offset by its index in seconds, so at the start star 3 is
                // already 0.3 of the way through its cycle.
                float time = ((Time.time - start + i) % duration) / duration;
                // The sine stays positive for cycle fractions below 0.8, so each star is shown for
                // 8 seconds out of every 10 and hidden for 2.
                float scale = Mathf.Max(Mathf.Sin(time * Mathf.PI * 1.25f), 0f);
                if (scale > 0)
                {
                    if (!_stars[i].gameObject.activeSelf)
                    {
                        // A star gets a new position only when it reappears, so each pulse shows
                        // up in a new place.
                        _stars[i].transform.localPosition = RandomPosition();
                    }
                    _stars[i].gameObject.SetActive(true);
                    _stars[i].transform.localScale = starScale * scale;
                    _stars[i].transform.LookAt(Camera.main.transform);
                }
                else
                {
                    _stars[i].gameObject.SetActive(false);
                }
            }

            yield return new WaitForEndOfFrame();
        }
    }

    protected void Awake()
    {
        if (Global.EffectsEnabled)
        {
            var col = StarMaterial.color;
            col.a = 0;
            StarMaterial.color = col;
            InstantiateStars();
            StartCoroutine(UpdateStars());
        }
    }
}
