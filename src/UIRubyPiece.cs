/*
 * Pooled ruby piece that is flung from a random spot with random size, tilt and spin, and
 * deactivates itself once it falls far enough down.
 */
using GarnoNo;
using UnityEngine;

public class UIRubyPiece : PoolableObject
{
    public override void CleanUp()
    {
    }

    public override void Init()
    {
    }

    private void Start()
    {
    }

    private void FixedUpdate()
    {
        // Checked each physics step; once the piece is below -640 in local space it is
        // deactivated.
        if (transform.localPosition.y < -640)
            Deactivate();
    }

    public void StartAnimation()
    {
        transform.localPosition = new Vector3(UnityEngine.Random.Range(-300, 300), UnityEngine.Random.Range(-300, 200), 0);

        float scale = UnityEngine.Random.Range(0.5f, 1f);
        transform.localScale = new Vector3(scale, scale, 0);
        transform.rotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-45f, 45f));

        // The horizontal push is 0 to 199 with a random sign, and the upward push is 50 to 599,
        // both from Random.Range's exclusive-upper integer form.
        int leftRight = UnityEngine.Random.Range(0, 200);
        leftRight = UnityEngine.Random.Range(0, 2) == 1 ? leftRight : (-leftRight);
        int weight = UnityEngine.Random.Range(50, 600);
        rigidbody2d.AddForce(new Vector2(leftRight, weight));
        rigidbody2d.angularVelocity = UnityEngine.Random.Range(-100,100);
    }
}
