using GarnoNo;
using UnityEngine;

/// <summary>
/// Speed lines for a level change, played from the road that starts it.
/// </summary>
public class SpeedParticle : RGMonoBehaviour
{
    public void StartEmitting(Transform road)
    {
        transform.position = road.position;
        transform.rotation = road.rotation;
        particleSystem.Play();
    }

    public void StopEmitting()
    {
        particleSystem.Stop(true, ParticleSystemStopBehavior.StopEmitting);
    }
}
