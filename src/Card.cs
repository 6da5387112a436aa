using System;

namespace TalnoNo
{
    /// <summary>
    /// The month's event card. The base card is neutral: every modifier is 1, nothing is switched
    /// on, and the outbreak count is left to the month (-1).
    /// </summary>
    [Serializable]
    public class Card
    {
        protected string tickerName = "CALM SKIES.";
        protected string description = "No unusual conditions.";
        protected int minimumMissionCount;
        protected float daytimeModifier = 1.0f;
        protected float zombieMoveSpeedModifier = 1.0f;
        protected float zombieWaveAmountModifier = 1.0f;
        protected float heliSpeed = 1.0f;
        protected int outbreakAmount = -1;
        protected bool llamaBombActive;
        protected bool superArty;
        protected bool virulentExplosions;
        protected Weather weatherstate = Weather.clear;
        bool forceLlama;

        public string Name { get { return tickerName; } }
        public string Description { get { return description; } }
        public int MinimumMissionCount { get { return minimumMissionCount; } }
        public float DaytimeModifier { get { return daytimeModifier; } }
        public float ZombieMoveSpeedModifier { get { return zombieMoveSpeedModifier; } }
        public float ZombieWaveAmountModifier { get { return zombieWaveAmountModifier; } }
        public float HeliSpeed { get { return heliSpeed; } }
        /// <summary>
        /// The card's own outbreak count, or -1 when the month decides.
        /// </summary>
        public int OutbreakAmount { get { return outbreakAmount; } }
        public bool LlamaBombActive { get { return llamaBombActive || forceLlama; } }
        public bool SuperArty { get { return superArty; } }
        public bool VirulentExplosions { get { return virulentExplosions; } }
        public Weather WeatherState { get { return weatherstate; } }

        /// <summary>
        /// Calls for the llama phase this month whatever the card says.
        /// </summary>
        public void ForceLlama(bool value)
        {
            forceLlama = value;
        }

        /// <summary>
        /// Whether the card may be drawn once this many missions have been played.
        /// </summary>
        public bool IsEligible(int missionCount)
        {
            return minimumMissionCount <= missionCount;
        }
    }
}
