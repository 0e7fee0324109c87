/*
 * A mission that is complete only when progress equals Target exactly, so overshooting does not
 * count.
 */
using UnityEngine;

public class ExactValueMission : BaseMission
{
    public override bool CompletionCheck()
    {
        return CurrentValue == Target;
    }
}
