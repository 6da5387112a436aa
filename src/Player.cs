// Provisional: declared for the city files; the campaign issue fills it.
using System;

namespace TalnoNo
{
    /// <summary>
    /// The player's campaign state.
    /// </summary>
    [Serializable]
    public class Player
    {
        public ControlMode[] controlmodes = new ControlMode[0];
        public Card ActiveCard = new Card();
        public bool[] GameModifiers = new bool[Constants.MAXMODIFIERS];
        public bool[] Milestones = new bool[Constants.MAXMILESTONES];
        public int[] Upgrades = new int[Constants.MAXUPGRADES];
        public int MissionCount;
        public int Supplies;
        public float TimeScale = Constants.TIMESCALE_DEFAULT;

        public bool MilestoneFlag(MilestoneTypes milestone)
        {
            return Milestones[(int)milestone];
        }

        public int UpgradeArray(UpgradeType type)
        {
            return Upgrades[(int)type];
        }

        public void AddMode(ControlMode mode)
        {
            ControlMode[] modes = new ControlMode[controlmodes.Length + 1];
            controlmodes.CopyTo(modes, 0);
            modes[controlmodes.Length] = mode;
            controlmodes = modes;
        }

        public void AddMercBase(ControlMode mode)
        {
        }

        public void AddNectarBomb(string name)
        {
        }

        public void AddSupplies(int amount)
        {
            Supplies += amount;
        }
    }
}
