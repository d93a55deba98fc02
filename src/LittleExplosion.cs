/*
 * Puts a pooled explosion back to its Awake scale, and resets any SpriteColorSwitcher, whenever
 * its PoolObject despawns it, so each reuse starts fresh.
 */
using UnityEngine;

public class LittleExplosion : MonoBehaviour
{
    private Vector3 _baseScale;

    private void Awake()
    {
        _baseScale = transform.localScale;
    }

    public void Start ()
	{
        if (GetComponent<PoolObject>() != null)
            GetComponent<PoolObject>().Despawned += Clean;
    }

    private void Clean(object sender, System.EventArgs e)
    {
        transform.localScale = _baseScale;

        SpriteColorSwitcher switcher = GetComponent<SpriteColorSwitcher>();
        if (switcher != null)
            switcher.Reset();
    }

}
