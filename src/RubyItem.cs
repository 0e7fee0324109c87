using GarnoNo;
using UnityEngine;

/// <summary>
/// A ruby on the road. The car picks it up by touching it: one ruby of currency, then the item
/// goes back to the pool, out of play until it is handed out again.
/// </summary>
public class RubyItem : PoolableObject
{
    private bool isCollected;

    public override void Init()
    {
        isCollected = false;
    }

    public override void CleanUp()
    {
        isCollected = true;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!isCollected && other.gameObject.CompareTag("Car"))
        {
            GameManager.Instance.IncreaseCurrency();
            Deactivate();
        }
    }
}
