using System.Linq;
using GarnoNo;
using UnityEngine.Events;

[System.Serializable]
public class ReorderableListMission : ReorderableList<BaseMission>
{
}

/// <summary>
/// Missions go in order: the active one is the first neither claimed nor skipped, and only it takes
/// reported values. Skipping costs more for every mission skipped before.
/// </summary>
public class MissionsManager : MonoSingleton<MissionsManager>
{
    public ReorderableListMission Missions;

    /// <summary>
    /// Assigned, not added to, by the open MissionsPopup; invoked after every completion check.
    /// </summary>
    public UnityAction OnMissionsUpdate;

    /// <summary>
    /// Index of the active mission; the mission count once every mission is claimed or skipped.
    /// </summary>
    public int ActiveMission
    {
        get
        {
            var list = Missions.List;
            for (int i = 0; i < list.Count; i++)
            {
                if (!list[i].IsClaimed && !list[i].IsSkipped)
                {
                    return i;
                }
            }
            return list.Count;
        }
    }

    public int CurrentSkipPrice
    {
        get
        {
            var settings = MonoSingleton<GameManager>.Instance.GameSettings;
            return settings.BaseSkipPrice + settings.IncrementalSkipPrice * Missions.List.Count(m => m.IsSkipped);
        }
    }

    void Start()
    {
        foreach (var mission in Missions.List)
        {
            mission.Initialize();
        }
    }

    public bool IsActive(int index)
    {
        return index == ActiveMission;
    }

    public void EventReport(MissionsType type, int value)
    {
        var mission = GetActiveMission();
        // A completed mission keeps its value until it is claimed.
        if (mission != null && mission.Type == type && !mission.IsCompleted)
        {
            mission.EnterValue(value);
        }
    }

    public void CheckMissionCompleted()
    {
        var mission = GetActiveMission();
        if (mission != null && mission.CompletionCheck())
        {
            mission.CompleteMission();
        }

        if (OnMissionsUpdate != null)
        {
            OnMissionsUpdate();
        }
    }

    public int GetUnclaimedMissionCount()
    {
        return Missions.List.Count(m => m.IsCompleted && !m.IsClaimed && !m.IsSkipped);
    }

    private BaseMission GetActiveMission()
    {
        var index = ActiveMission;
        return index < Missions.List.Count ? Missions.List[index] : null;
    }
}
