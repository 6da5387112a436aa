using System;
using System.Xml.Serialization;

namespace TalnoNo
{
    /// <summary>
    /// Common base for the saved records. It adds no members and marks these records as saveable
    /// data.
    /// </summary>
    [Serializable]
    public class DataFormat
    {
    }

    /// <summary>
    /// Stores information about a single campaign.
    /// </summary>
    [Serializable]
    public class CampaignData : DataFormat
    {
        public String modName;

        public String savefile;

        public Int32 dateYear; // year
        public Int32 dateMonth; // month

        /// <summary>
        /// Zones that can be attacked. currentAssaultTerritory indexes into this array.
        /// </summary>
        public Territory[] territories; // zones you can attack
        public Int32[,] regions; // army pool vars

        public Player player;

        /// <summary>
        /// Holds -1 when no assault zone is chosen. Any other value must be a valid index into
        /// territories.
        /// </summary>
        public Int32 currentAssaultTerritory; // index to the assault zone, or -1

        public CampaignData()
        {
        }
    }

    /// <summary>
    /// Stores information about the player's stats and progress in the game, across all campaigns.
    /// </summary>
    [Serializable]
    public class ProfileData : DataFormat
    {
        public String name;

        /// <summary>
        /// Each slot holds a running total that is never reset between campaigns.
        /// </summary>
        public Int32[] stat_kills; // cumulative all sources
        public Int32 stat_rescues; // all sources
        public Int32 stat_scientists; // just fail counter
        public Int32 stat_missions; // cumulative
        public Int32[] stat_medals; // # rewarded
        public Int32 stat_llamas; // # of llamas the player has rustled :D

        /// <summary>
        /// A fixed-size array. An empty or null slot counts as free, and unlocking fills the first
        /// free slot.
        /// </summary>
        public String[] comicsUnlocked;

        public bool hasCompletedCampaign;

        /// <summary>
        /// Returns false without changing anything when the array is null or every slot is already
        /// filled.
        /// </summary>
        public bool AddComic(String comicName)
        {
            int index = FreeComicIndex();
            if (index < 0)
            {
                return false;
            }
            else
            {
                comicsUnlocked[index] = comicName;
                return true;
            }
        }

        /// <summary>
        /// Returns the index of the first null or empty slot, or -1 when the array is null or full.
        /// </summary>
        public int FreeComicIndex()
        {
            if (comicsUnlocked == null)
                return -1;

            for (int i = 0; i < comicsUnlocked.Length; i++)
            {
                if (String.IsNullOrEmpty(comicsUnlocked[i]))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// The match is exact and case-sensitive. The loop throws if comicsUnlocked is null, unlike
        /// FreeComicIndex, which checks for null first.
        /// </summary>
        public bool HasComic(String comicName)
        {
            for (int i = 0; i < comicsUnlocked.Length; i++)
            {
                if (String.Compare(comicsUnlocked[i], comicName) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        public ProfileData()
        {
        }
    }

    /// <summary>
    /// Stores data about this PC and user options, i.e. volumes etc.
    /// </summary>
    [Serializable]
    public class OptionsData : DataFormat
    {
        /// <summary>
        /// These field initialisers are the defaults used when no options have been saved.
        /// </summary>
        public Int32 VideoWidth = 1024;

        public Int32 VideoHeight = 768;

        public Boolean IsPaxDemo;

        public Boolean fullscreen;

        public Int32 soundVolume = 100;
        public Int32 musicVolume = 60;

        public Int32 playerCount = 1;

        /// <summary>
        /// Mouse buttons and keys are stored as numeric codes: 2 is the left mouse button and 1 is
        /// the right.
        /// </summary>
        public Int32 p1_action = 2; // left mouse
        public Int32 p1_deselect = 1; // right mouse
        public Int32 p1_prev = 4; // keycode
        public Int32 p1_next = 5; // keycode

        public Int32 p2_action = 2; // left mouse
        public Int32 p2_deselect = 1; // right mouse
        public Int32 p2_prev = 4; // keycode
        public Int32 p2_next = 5; // keycode

        public Boolean isNetbookMode;

        public Boolean vsync = true;
        public Int32 framelimit = 60;

        public Int32 p1_select;
        public Int32 p2_select;

        public Boolean colorblind;

        public Boolean zedtips = true;

        public Boolean squadnumbers;

        public OptionsData()
        {
        }
    }
}
