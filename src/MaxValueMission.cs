/*
 * A mission whose progress keeps the highest value ever entered, ignoring IsAdditive.
 */
using UnityEngine;

public class MaxValueMission : BaseMission
{
    public override void EnterValue(int value)
    {
        CurrentValue = Mathf.Max(CurrentValue, value);
    }
}
