using GarnoNo;
using UnityEngine;

/// <summary>
/// A ruby on the road. The car picks it up by touching it: one ruby of currency, then the item
/// goes back to the pool, out of play until it is handed out again.
/// </summary>
public class RubyItem : PoolableObject
{
    public override void Init()
    {
    }

    public override void CleanUp()
    {
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Car"))
        {
            GameManager.Instance.IncreaseCurrency();
            Deactivate();
        }
    }
}
