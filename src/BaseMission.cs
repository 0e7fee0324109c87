/*
 * A mission asset that tracks progress toward Target and keeps completed, skipped and claimed
 * flags in PlayerPrefs under keys built from SaveKey. Each flag getter reads PlayerPrefs once,
 * caches the result and marks it loaded, and each setter writes through to PlayerPrefs. Progress
 * is stored in PlayerPrefs only when IsPersistent is set. Initialize resets non-persistent
 * progress and pins completed missions at Target. EnterValue feeds progress and CompletionCheck
 * compares it with Target, and subclasses can override both.
 */
using GarnoNo;
using UnityEngine;

[System.Serializable]
public class BaseMission : ScriptableObject
{
    public string Name;
    public string Description;
    public MissionsType Type;
    
    public bool IsPersistent;
    public bool IsAdditive;
    
    public int Target;
    public string SaveKey;
    
    public int Reward;
    /// <summary>
    /// Read live from MissionsManager on every access, so every mission reports the same current
    /// price.
    /// </summary>
    public int SkipPrice => MonoSingleton<MissionsManager>.Instance.CurrentSkipPrice;

    #region Fields

    /// <summary>
    /// Each loaded flag marks its cache as filled; after the first get, the cached field is
    /// returned without reading PlayerPrefs again.
    /// </summary>
    private bool isCurrentValueLoaded;
    private int currentValue;

    private bool isCompletedLoaded;
    private bool isCompleted;
    private bool isSkippedLoaded;
    private bool isSkipped;
    private bool isClaimedLoaded;
    private bool isClaimed;

    #endregion

    #region Properties

    // Value for target on the next check
    public int CurrentValue {
        get
        {
            // Non-persistent missions never touch PlayerPrefs, so their progress exists only in
            // currentValue.
            if (IsPersistent && isCurrentValueLoaded == false)
            {
                isCurrentValueLoaded = true;
                currentValue = PlayerPrefs.GetInt(SaveKey, defaultValue: 0);
            }
            return currentValue;
        }
        protected set
        {
            currentValue = value;
            // Progress goes under SaveKey itself, while the flags add a suffix; SaveKey "Drive"
            // uses "Drive", "DriveCompleted", "DriveSkipped" and "DriveClaimed".
            if (IsPersistent) PlayerPrefs.SetInt(SaveKey, value);
        }
    }

    // value for "Completed", "Claimed" or "Skipped" checks
    public bool IsCompleted
    {
        get
        {
            if (isCompletedLoaded == false)
            {
                isCompletedLoaded = true;
                // Stored as 1 or 0, and any other stored int reads as false.
                isCompleted = PlayerPrefs.GetInt(string.Format("{0}Completed", SaveKey), defaultValue: 0) == 1;
            }
            return isCompleted;
        }
        private set
        {
            isCompleted = value;
            PlayerPrefs.SetInt(string.Format("{0}Completed", SaveKey), (value ? 1 : 0));
        }
    }

    public bool IsSkipped
    {
        get
        {
            if (isSkippedLoaded == false)
            {
                isSkippedLoaded = true;
                isSkipped = PlayerPrefs.GetInt(string.Format("{0}Skipped", SaveKey), defaultValue: 0) == 1;
            }
            return isSkipped;
        }
        private set
        {
            isSkipped = value;
            PlayerPrefs.SetInt(string.Format("{0}Skipped", SaveKey), (value ? 1 : 0));
        }
    }

    public bool IsClaimed
    {
        get
        {
            if (isClaimedLoaded == false)
            {
                isClaimedLoaded = true;
                isClaimed = PlayerPrefs.GetInt(string.Format("{0}Claimed", SaveKey), defaultValue: 0) == 1;
            }
            return isClaimed;
        }
        private set
        {
            isClaimed = value;
            PlayerPrefs.SetInt(string.Format("{0}Claimed", SaveKey), (value ? 1 : 0));
        }
    }

    #endregion

    #region Methods

    public void Initialize()
    {
        // Persistent missions keep their stored progress, while others restart from 0 on every
        // Initialize.
        if (IsPersistent == false) CurrentValue = 0;
        if (IsCompleted)
        {
            // A completed mission is shown at exactly Target, which also satisfies the equality
            // check in ExactValueMission.
            CurrentValue = Target;
        }
    }

    /// <summary>
    /// With IsAdditive, a current value of 3 and an input of 2 give 5; without it, the value
    /// becomes 2.
    /// </summary>
    public virtual void EnterValue(int value)
    {
        // By default increments the value
        if (IsAdditive) CurrentValue += value;
        else CurrentValue = value;
    }

    public void SkipMission()
    {
        // The skipped flag is set only when SpendCurrency returns true; otherwise nothing changes.
        if (MonoSingleton<GameManager>.Instance.SpendCurrency(SkipPrice))
        {
            IsSkipped = true;
        }
    }

    public void CompleteMission()
    {
        // Completion only ever turns on here, and the guard skips a redundant PlayerPrefs write.
        if (IsCompleted == false)
        {
            IsCompleted = true;
        }
    }

    public void ClaimReward()
    {
        // Records the claim only, without checking IsCompleted or granting Reward here.
        IsClaimed = true;
    }

    /// <summary>
    /// Can be overriden by inheriting classes to add custom completion checks other than the value set at target.
    /// </summary>
    /// <returns>True if the mission is completed</returns>
    public virtual bool CompletionCheck()
    {
        // With Target 10, a CurrentValue of 12 counts as complete.
        return CurrentValue >= Target;
    }

    public override string ToString()
    {
        return Name;
    }

    #endregion
}
