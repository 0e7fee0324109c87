/*
 * A car definition asset holding sprites, an unlock rule, a storage key, an id and a type, with
 * unlock state and an accumulated counter kept in PlayerPrefs under names built from Key.
 * IsUnlocked picks its source by UnlockType: Default cars are always unlocked, DailyReward cars
 * compare the daily rewards manager's claimed car count with ValueToUnlock, VIP cars ask the
 * purchase manager about the subscription, and any other type reads a stored flag.
 */
using GarnoNo;
using UnityEngine;

[System.Serializable]
public class CarSetup : ScriptableObject
{
    public Sprite Image;

    public Sprite PerfectImage;

    public CarUnlockType UnlockType;

    public string Key;
    public int ValueToUnlock;

    public int Id;

    public CarTypes Type;

    private bool isUnlockedLoaded;
    private bool isUnlocked;

    private bool isAccumulatedValueLoaded;
    private int accumulatedValue;

    public bool IsUnlocked
    {
        get
        {
            if (UnlockType == CarUnlockType.Default)
                return true;

            else if (UnlockType == CarUnlockType.DailyReward)
                return MonoSingleton<DailyRewardsManager>.Instance.ClaimedCars >= ValueToUnlock;

            else if(UnlockType == CarUnlockType.VIP)
            {
                return CheckForVIPSubscription();
            }

            // Only types other than Default, DailyReward and VIP reach here; the "<Key>Loaded"
            // flag is read once and then served from the cached field.
            if (!isUnlockedLoaded)
            {
                isUnlockedLoaded = true;

                isUnlocked = PlayerPrefs.GetInt(string.Format("{0}Loaded", Key), 0) == 1;
            }

            return isUnlocked;
        }
        set
        {
            // Default cars ignore the setter; for DailyReward and VIP the flag is written, but the
            // getter returns before reading it.
            if(UnlockType != CarUnlockType.Default)
            {
                isUnlocked = value;

                PlayerPrefs.SetInt(string.Format("{0}Loaded", Key), value == false ? 0 : 1);
            }
        }
    }
    bool CheckForVIPSubscription()
    {

        return MonoSingleton<PurchaseManager>.Instance.IsSubActive || MonoSingleton<PurchaseManager>.Instance.HasSubscriptionCharged;

    }
    public void UnlockVIP()
    {
        // Writes a single key shared by every car, not one built from Key.
        PlayerPrefs.SetInt("VIPCars", 1);
    }
    public int AccumulatedValue
    {
        get
        {
            if (!isAccumulatedValueLoaded)
            {
                isAccumulatedValueLoaded = true;

                accumulatedValue = PlayerPrefs.GetInt(string.Format("{0}AccumulatedValue", Key), 0);
            }
            return accumulatedValue;
        }
        set
        {
            accumulatedValue = value;
            PlayerPrefs.SetInt(string.Format("{0}AccumulatedValue", Key), value);
        }
    }
}
