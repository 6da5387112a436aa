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
            NectarMode bait = new NectarMode();
            bait.SetSquadName(name);
            AddMode(bait);
        }

        public void AddSupplies(int amount)
        {
            Supplies += amount;
        }

        /// <summary>
        /// The first purchase brings the artillery into the roster; each adds to its shells.
        /// </summary>
        public void AddMaxBombs(int amount, string name)
        {
            for (int i = 0; i < controlmodes.Length; i++)
            {
                if (controlmodes[i] is ArtilleryMode)
                {
                    ((ArtilleryMode)controlmodes[i]).AddMaxBombs(amount);
                    return;
                }
            }
            ArtilleryMode artillery = new ArtilleryMode();
            artillery.SetSquadName(name);
            artillery.AddMaxBombs(amount);
            AddMode(artillery);
        }

        /// <summary>
        /// The first purchase brings the dynamite into the roster; later ones add charges.
        /// </summary>
        public void AddMaxDynamite(int amount, string name)
        {
            for (int i = 0; i < controlmodes.Length; i++)
            {
                if (controlmodes[i] is DynamiteMode)
                {
                    ((DynamiteMode)controlmodes[i]).AddMaxDynamite(amount);
                    return;
                }
            }
            DynamiteMode dynamite = new DynamiteMode();
            dynamite.SetSquadName(name);
            AddMode(dynamite);
        }
    }
}
