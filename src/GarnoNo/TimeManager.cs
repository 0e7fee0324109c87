/*
 * Exposes per-frame delta time scaled first by a shared multiplier and then by player or enemy
 * multipliers. All members are static, and the lazily created instance is reachable only from
 * subclasses.
 */
using UnityEngine;

namespace GarnoNo
{
    public class TimeManager
    {
        protected static TimeManager _instance;
        protected TimeManager() { }
        protected static TimeManager instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TimeManager();
                }
                return _instance;
            }
        }

        public static float GeneralTimeMultiplier = 1f;
        public static float EnemyTimeMultiplier = 1f;
        public static float PlayerTimeMultiplier = 1f;

        public static float DeltaTime { get { return Time.deltaTime * GeneralTimeMultiplier; } }
        /// <summary>
        /// With the general multiplier at 0.5 and the player multiplier at 2, player delta equals
        /// Time.deltaTime.
        /// </summary>
        public static float PlayerDeltaTime { get { return DeltaTime * PlayerTimeMultiplier; } }
        public static float EnemyDeltaTime { get { return DeltaTime * EnemyTimeMultiplier; } }
    }
}
