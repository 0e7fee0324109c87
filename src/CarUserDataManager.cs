/*
 * Holds the car game's persisted player data on top of RGUserDataManager: play count, tutorial and
 * VIP prompt flags, gameplay time and the selected car id. Each is read from PlayerPrefs and
 * written back on every set, and most cache their value behind a loaded flag so the read happens
 * once. carDetails lists the CarSetup assets, and GetCurrentCarSetup matches them against
 * SelectedCarId, which Start restores from storage. Other code reaches it through Instance.
 */
using System.Collections.Generic;
using System.Linq;
using GarnoNo;
using UnityEngine;

using Debug = UnityEngine.Debug;

/// <summary>
/// Concrete non-generic subclass so the car list can be serialized and edited in the inspector.
/// </summary>
[ System.Serializable ]
public class ReorderableListCar : ReorderableList<CarSetup>
{
}

public class CarUserDataManager : RGUserDataManager
{
    protected static readonly string PlayCounterKey = "PlayCounter";
    protected static readonly string TutorialShownKey = "TutorialShown";
    private static readonly string GameplayTimeKey = "GameplayTime";
    private static readonly string WillShowVIPMarketKey = "IsVIPShown";
    private static readonly string WillShowVIPPopupKey = "IsVIPPopupShown";

    public ReorderableListCar carDetails;
    
    private bool isPlayCounterRead;
    private int playCounter;

    private bool isTutorialShownLoaded;
    private bool isTutorialShown;

    private int selectedCarId;

    private bool isGameplayTimeLoaded;
    private int gameplayTime;

    // If the game is started count 3, it will be used for showing the daily rewards
    public int InitialGameCount;

    private bool isWillShowVIPMarketLoaded;
    private bool willShowVIPMarket;

    private bool isWillShowVIPPopupLoaded;
    private bool willShowVIPPopup;
    public int ShowVIPPopupGameCounter;

    public static CarUserDataManager Instance
    {
        get
        {
            // The `as` cast yields null when the registered singleton is a different
            // RGUserDataManager subclass.
            return MonoSingleton<RGUserDataManager>.Instance as CarUserDataManager;
        }
    }

    public int PlayCounter
    {
        get
        {
            // Nothing here sets isPlayCounterRead, so each get reloads PlayerPrefs; the setter
            // writes both the field and PlayerPrefs, so the two agree.
            if (!isPlayCounterRead)
            {
                playCounter = PlayerPrefs.GetInt(PlayCounterKey, 0);
            }
            return playCounter;
        }
        set
        {
            playCounter = value;

            PlayerPrefs.SetInt(PlayCounterKey, value);
        }
    }

    public bool IsTutorialShown
    {
        get
        {
            if (!isTutorialShownLoaded)
            {
                isTutorialShown = PlayerPrefs.GetInt(TutorialShownKey, 0) == 1;
            }

            return isTutorialShown;
        }
        set
        {
            isTutorialShown = value;

            PlayerPrefs.SetInt(TutorialShownKey, value == false ? 0 : 1);
        }
    }

    void Start()
    {
        base.Start();

        // With no saved selection the id defaults to 4, and going through the setter stores it at
        // once. The routine VIP popup flag is re-armed on every Start.
        SelectedCarId = PlayerPrefs.GetInt("LastSelectedCarIndex",4);
        WillShowRoutineVIPPopup = true;
    }

    public int SelectedCarId
    {
        get
        {
            return selectedCarId;
        }
        set
        {
            selectedCarId = value;

            PlayerPrefs.SetInt("LastSelectedCarIndex", selectedCarId);
        }
    }

    public CarSetup GetCurrentCarSetup()
    {
        // Returns the first car whose Id equals SelectedCarId, or null when no car has that id.
        return carDetails.List.Where(p => p.Id == SelectedCarId).FirstOrDefault();
    }

    public int GameplayTime
    {
        get
        {
            if (!isGameplayTimeLoaded)
            {
                isGameplayTimeLoaded = true;
                // No default is passed, so a missing key reads as 0.
                gameplayTime = PlayerPrefs.GetInt(GameplayTimeKey);
            }
            return gameplayTime;
        }
        set
        {
            gameplayTime = value;
            PlayerPrefs.SetInt(GameplayTimeKey, value);
        }
    }

    public bool WillShowVIPMarket
    {
        get
        {
            if (!isWillShowVIPMarketLoaded)
            {
                isWillShowVIPMarketLoaded = true;
                willShowVIPMarket = PlayerPrefs.GetInt(WillShowVIPMarketKey, 0) == 1;
            }

            return willShowVIPMarket;
        }
        set
        {
            willShowVIPMarket = value;
            PlayerPrefs.SetInt(WillShowVIPMarketKey, value == false ? 0 : 1);
        }
    }

    public bool WillShowVIPPopup
    {
        get
        {
            if (!isWillShowVIPPopupLoaded)
            {
                isWillShowVIPPopupLoaded = true;
                // Defaults to 1, so the popup counts as pending until false is stored.
                willShowVIPPopup = PlayerPrefs.GetInt(WillShowVIPPopupKey, 1) == 1;
            }

            return willShowVIPPopup;
        }
        set
        {
            willShowVIPPopup = value;
            PlayerPrefs.SetInt(WillShowVIPPopupKey, value == false ? 0 : 1);
        }
    }

    /// <summary>
    /// This variable is set in Start() method
    /// </summary>
    /// <value><c>true</c> if will show routine VIP popup; otherwise, <c>false</c>.</value>
    public bool WillShowRoutineVIPPopup { get; set; }
}
