/*
 * Car variant whose sorting-layer change also moves its spark and aura particle renderers,
 * skipping each one that is unassigned.
 */
using UnityEngine;

public class LightningCar : Car
{
    [SerializeField]
    private ParticleSystem dustTrailSparks;
    [SerializeField]
    private ParticleSystem auraParticles;
    [SerializeField]
    private ParticleSystem auraSparks;

    public override void ChangeSortingLayerOfCar(string sortingLayer)
    {
        // Repeats the base early return, so the extra renderers are left alone when the layer is
        // already set.
        if (spriteRenderer.sortingLayerName == sortingLayer)
        {
            return;
        }

        base.ChangeSortingLayerOfCar(sortingLayer);

        if (dustTrailSparks != null)
        {
            dustTrailSparks.GetComponent<Renderer>().sortingLayerName = sortingLayer;
        }

        if (auraParticles != null)
        {
            auraParticles.GetComponent<Renderer>().sortingLayerName = sortingLayer;
        }

        if (auraSparks != null)
        {
            auraSparks.GetComponent<Renderer>().sortingLayerName = sortingLayer;
        }
    }
}
