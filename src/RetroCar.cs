/*
 * Car variant whose sorting-layer change also moves two extra drift smoke particle renderers when
 * they are assigned.
 */
using UnityEngine;

public class RetroCar : Car
{
    [SerializeField]
    private ParticleSystem driftSmokeSub;
    [SerializeField]
    private ParticleSystem driftSmokePerfectSub;

    public override void ChangeSortingLayerOfCar(string sortingLayer)
    {
        // Skips the extra renderers as well when the layer is already set.
        if (spriteRenderer.sortingLayerName == sortingLayer)
        {
            return;
        }
        base.ChangeSortingLayerOfCar(sortingLayer);

        if (driftSmokeSub != null)
        {
            driftSmokeSub.GetComponent<Renderer>().sortingLayerName = sortingLayer;
        }

        if (driftSmokePerfectSub != null)
        {
            driftSmokePerfectSub.GetComponent<Renderer>().sortingLayerName = sortingLayer;
        }
    }
}
