using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GarnoNo.Economy
{
    /// <summary>
    /// EconomyValues holds one entry per type index. Index 0 uses FirstBaseValue and every other
    /// index uses BaseValue.
    /// </summary>
    [System.Serializable]
    public class EconomyDetail : ScriptableObject
    {
        public float BaseValue;
        public float FirstBaseValue;
        public List<double> EconomyValues;
    }
    
    /// <summary>
    /// Economy Helper get values for levels from Economy Details.
    /// </summary>
    public class EconomyHelper : MonoSingleton<EconomyHelper>
    {
        [SerializeField] private EconomyDetail powerDetails;
        [SerializeField] private EconomyDetail priceDetails;

        /// <summary>
        /// Get Power for calculated with arguments values from economy details for specified leves and index.
        /// </summary>
        /// <param name="index">Type index for economy values</param>
        /// <param name="level">Upgradeable item level</param>
        public ulong GetPowerForLevel(int index, int level)
        {
            // Adding 1 maps the default level -1 to table level 0. Max keeps the level at 0 or
            // above.
            return GetValue(index, powerDetails, Mathf.Max(level + 1, 0));
        }

        /// <summary>
        /// Get Price for calculated with arguments values from economy details for specified levels and index.
        /// </summary>
        /// <param name="index">Type index for economy values</param>
        /// <param name="level">Upgradeable item level</param>
        public ulong GetPriceForLevel(int index, int level)
        {
            return GetValue(index, priceDetails, Mathf.Max(level + 1, 0));
        }

        /// <summary>
        /// Core function of economy helper. Calculated value specified economy detail, level, and index.
        /// </summary>
        /// <param name="index">Type index of economy values</param>
        /// <param name="detail">Detail object to be calculated. Power or Price</param>
        /// <param name="level">Upgradeable item level</param>
        public ulong GetValue(int index, EconomyDetail detail, int level)
        {
            ulong result = 0;

            if (index == 0)
            {
                result = FormulaHelper.CalculateValue(detail.EconomyValues.ElementAt(index), detail.FirstBaseValue,
                    level);
            }
            else
            {
                result = FormulaHelper.CalculateValue(detail.EconomyValues.ElementAt(index), detail.BaseValue,
                    level);
            }

            // The result is floored at the level: a formula value of 2 at level 5 returns 5.
            result = result >= (ulong) level ? result : (ulong) level;

            return result;
        }
    }

    /// <summary>
    /// The level is loaded lazily from PlayerPrefs under Setup.SaveKey, and every change is written
    /// back at once. Power and price stay cached until the level changes.
    /// </summary>
    [System.Serializable]
    public class UpgradeableItem<T> where T : UpgradeableItemSetup
    {
        public T Setup;
        
        private bool isLoaded;

        [ReadOnly] [SerializeField] protected int currentLevel;
        [ReadOnly] [SerializeField] protected double currentPower;
        [ReadOnly] [SerializeField] protected ulong currentPrice;

        protected bool isDirtyPower = true;
        protected bool isDirtyPrice = true;

        public int CurrentLevel
        {
            get
            {
                if (!isLoaded)
                {
                    // This goes through the setter, so the loaded value is also written back to
                    // PlayerPrefs.
                    CurrentLevel = PlayerPrefs.GetInt(Setup.SaveKey, Setup.DefaultLevel);
                    isLoaded = true;
                    isDirtyPower = true;
                    isDirtyPrice = true;
                }
                return currentLevel;
            }
            private set
            {
                currentLevel = value;
                isDirtyPower = true;
                isDirtyPrice = true;
                PlayerPrefs.SetInt(Setup.SaveKey, currentLevel);
            }
        }

        public void IncreaseLevel()
        {
            CurrentLevel = CurrentLevel + 1;
        }
        
        public void ResetLevel()
        {
            CurrentLevel = 0;
        }

        public virtual ulong GetCurrentPrice(int index)
        {
            if (isDirtyPrice)
            {
                // This reads the field, not the property, so it does not trigger loading. Call
                // Init or read CurrentLevel first.
                currentPrice = EconomyHelper.Instance.GetPriceForLevel(index, currentLevel);
                isDirtyPrice = false;
            }

            return currentPrice;
        }

        public virtual double GetCurrentPower(int index)
        {
            if (isDirtyPower)
            {
                // Levels -1 and 0 both reach the table as level 1. Higher levels go in as level +
                // 1.
                currentPower = EconomyHelper.Instance.GetPowerForLevel(index, CurrentLevel != -1 ? currentLevel : currentLevel + 1);
                isDirtyPower = false;
            }

            return currentPower;
        }

        /// <summary>
        /// The default level of -1 is not completed. With MaxLevel 10, level 10 completes the item.
        /// </summary>
        public bool IsCompleted()
        {
            return CurrentLevel >= Setup.MaxLevel;
        }

        /// <summary>
        /// Init loads without writing to PlayerPrefs and marks both caches dirty, so the next read
        /// recomputes power and price.
        /// </summary>
        public void Init()
        {
            if (!isLoaded)
            {
                currentLevel = PlayerPrefs.GetInt(Setup.SaveKey, Setup.DefaultLevel);
                isLoaded = true;
            }

            isDirtyPower = true;
            isDirtyPrice = true;
        }
    }

    [System.Serializable]
    public class UpgradeableItemSetup : ScriptableObject
    {
        public string SaveKey;

        [Header("Settings")]
        public int DefaultLevel = -1;
        public int MaxLevel = 10;
    }
}
