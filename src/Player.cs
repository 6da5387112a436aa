/*
 * Keeps one campaign's running state in a single serializable object that the campaign screens
 * read and change through small mutators. Score changes run the milestone check, which unlocks and
 * logs milestones as the combined score grows, and Update eases the shown supplies toward the real
 * amount each frame. Before the formatter writes the object, OnSerializing flattens the unsaved
 * cards, goodie pool, units and mercenary bases into arrays of type names and settings. After
 * loading, OnDeserialized calls LoadPlayerData, which rebuilds those objects from the arrays and
 * builds a fresh zeppelin that takes the saved name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalnoNo
{
    /// <summary>
    /// The player's campaign state: modifiers, milestones, scores, supplies and scientists, the
    /// log, the month's cards, the mercenary roster and pool, and the zeppelins. Saved whole in
    /// CampaignData; the cards, the goodies and the zeppelins are kept as type names and rebuilt
    /// on loading, since their classes are not themselves saveable.
    /// </summary>
    [Serializable]
    public class Player
    {
        /// <summary>
        /// Supplies per second that the shown amount moves; for example, a gap of 120 closes in 2
        /// seconds.
        /// </summary>
        const float SUPPLYTICKRATE = 60f;

        public string Name = "Commander";

        /// <summary>
        /// Indexed by (int)CampaignModifier and sized in the constructor, one flag per enum value.
        /// </summary>
        bool[] gameModifiers;
        /// <summary>
        /// One flag per MilestoneTypes value, indexed by (int)milestone, so the enum's values must
        /// run from 0 upward without gaps.
        /// </summary>
        bool[] milestones = new bool[Enum.GetValues(typeof(MilestoneTypes)).Length];
        int[] upgrades = new int[Enum.GetValues(typeof(UpgradeType)).Length];

        /// <summary>
        /// Kept at least 1 by SetVictoryPoints.
        /// </summary>
        int maxVictoryPoints = 1;
        int humanScore;
        int zombieScore;
        int supplies;
        /// <summary>
        /// Only what the screen shows; LoadPlayerData snaps it to supplies.
        /// </summary>
        float displaySupplies;
        int scientists;
        int missionCount;
        int monthsStarted;
        float timeScale = Constants.TIMESCALE_DEFAULT;

        List<string> log = new List<string>();
        List<string> zedpediaPages = new List<string>();

        /// <summary>
        /// Not written by the formatter, so it is null right after loading until LoadPlayerData
        /// rebuilds it from cardTypes.
        /// </summary>
        [NonSerialized]
        public Card[] cards = new Card[0];
        [NonSerialized]
        Card activeCard = new Card();
        string[] cardTypes;
        /// <summary>
        /// Position of activeCard in cards at save time; -1 means the neutral card.
        /// </summary>
        int activeCardIndex = -1;

        [NonSerialized]
        public ControlMode[] controlmodes = new ControlMode[0];
        [NonSerialized]
        List<ControlMode> mercBases = new List<ControlMode>();
        string[] controlmodeTypes;
        string[] controlmodeSquadNames;
        // Which units go on the next mission (the chooser's marks); absent from older saves.
        [OptionalField]
        bool[] controlmodeAvailable;
        /// <summary>
        /// Older saves lack it, so it stays null on loading and LoadPlayerData skips restoring
        /// progress.
        /// </summary>
        [OptionalField]
        int[][] controlmodeProgress;
        string[] mercBaseTypes;

        [NonSerialized]
        List<Goodie> goodiePool = new List<Goodie>();
        string[] goodiePoolTypes;

        /// <summary>
        /// Artillery sites counted at the last SetMaxBombs call, used to add batteries only for
        /// sites beyond it.
        /// </summary>
        int maxBombs;

        string zeppelinName;
        /// <summary>
        /// Only zeppelinName is saved; the ship itself is rebuilt new on loading.
        /// </summary>
        [NonSerialized]
        Zeppelin[] zeppelins;

        /// <summary>
        /// Chains with null, so every modifier starts off.
        /// </summary>
        public Player() : this(null)
        {
        }

        public Player(bool[] modifiers)
        {
            // The copy stops at the shorter array: three flags given for five modifiers leave the
            // last two false, and extra flags are dropped.
            gameModifiers = new bool[Enum.GetValues(typeof(CampaignModifier)).Length];
            if (modifiers != null)
                Array.Copy(modifiers, gameModifiers, Math.Min(modifiers.Length, gameModifiers.Length));
            // Without a screen manager or name generator the name stays null and falls back below.
            if (Assets.screenManager != null && Assets.screenManager.namegenerator != null)
                zeppelinName = Assets.screenManager.namegenerator.GenerateZeppelinName();
            if (String.IsNullOrEmpty(zeppelinName))
                zeppelinName = "Zeppelin";
            // The evacuation helicopter is every campaign's default unit.
            controlmodes = new ControlMode[] { new HeliMode() };
            // The mercenaries that rescues hand out, one at a time.
            GenerateMercPool();
            // Runs after zeppelinName is settled so the ship carries it.
            BuildZeppelins();
        }

        #region Modifiers and milestones
        public bool[] GameModifiers { get { return gameModifiers; } }

        public void SetGameModifiers(CampaignModifier modifier, bool value)
        {
            gameModifiers[(int)modifier] = value;
        }

        public bool MilestoneFlag(MilestoneTypes milestone)
        {
            return milestones[(int)milestone];
        }

        public void SetMilestone(MilestoneTypes milestone, bool value)
        {
            milestones[(int)milestone] = value;
        }

        /// <summary>
        /// The score a milestone needs: 0 means on from the start, below 0 never.
        /// </summary>
        public static int MilestoneThreshold(MilestoneTypes milestone)
        {
            // Any milestone not listed uses the llama-purchase threshold.
            switch (milestone)
            {
                case MilestoneTypes.VM_Research: return Constants.MS_RESEARCH;
                case MilestoneTypes.VM_Catbird: return Constants.MS_CATBIRD;
                case MilestoneTypes.VM_Elephantbird: return Constants.MS_ELEPHANTBIRD;
                case MilestoneTypes.VM_Cabin: return Constants.MS_CABIN;
                case MilestoneTypes.VM_ExplosiveBuildings: return Constants.MS_EXPLOSIVEBUILDINGS;
                case MilestoneTypes.VM_LlamaBomb: return Constants.MS_LLAMABOMB;
                case MilestoneTypes.VM_Superzombies: return Constants.MS_SUPERZOMBIES;
                case MilestoneTypes.VM_BigOutbreaks: return Constants.MS_BIGOUTBREAKS;
                default: return Constants.MS_LLAMAPURCHASEABLE;
            }
        }

        /// <summary>
        /// Unlocks each milestone whose threshold the campaign's score (both sides' points) has
        /// passed, and logs it.
        /// </summary>
        void CheckMilestones()
        {
            // Both sides count: humans 30 and zombies 25 give 55, which unlocks any milestone with
            // a threshold from 1 to 55.
            int score = humanScore + zombieScore;
            foreach (MilestoneTypes milestone in Enum.GetValues(typeof(MilestoneTypes)))
            {
                int threshold = MilestoneThreshold(milestone);
                // Milestones with thresholds of 0 or below are never set here, and one already set
                // is not logged again.
                if (threshold <= 0 || MilestoneFlag(milestone) || score < threshold)
                    continue;
                SetMilestone(milestone, true);
                // Substring(3) drops the name's first three characters, so VM_Cabin logs as
                // "Cabin".
                AddLog(String.Format("Milestone reached: {0}\n", milestone.ToString().Substring(3)));
            }
        }
        #endregion

        #region Scores
        public int MaxVictoryPoints { get { return maxVictoryPoints; } }
        public int HumanScore { get { return humanScore; } }
        public int ZombieScore { get { return zombieScore; } }

        public void SetVictoryPoints(int points)
        {
            // With a floor of 1, two zero scores never count as reaching victory.
            maxVictoryPoints = Math.Max(1, points);
        }

        public void AddHumanScore(int amount)
        {
            // Clamped at 0, so large penalties stop there. Milestones are only ever set, never
            // cleared, so a falling score keeps those already reached.
            humanScore = Math.Max(0, humanScore + amount);
            CheckMilestones();
        }

        public void AddZombieScore(int amount)
        {
            zombieScore = Math.Max(0, zombieScore + amount);
            CheckMilestones();
        }

        /// <summary>
        /// Whether either side has reached the campaign's victory points.
        /// </summary>
        public bool IsCampaignOver { get { return humanScore >= maxVictoryPoints || zombieScore >= maxVictoryPoints; } }

        /// <summary>
        /// A tie at or above the target goes to the humans: target 100 with both sides on 100 is a
        /// win.
        /// </summary>
        public bool HasWon { get { return humanScore >= maxVictoryPoints && humanScore >= zombieScore; } }
        #endregion

        #region Supplies, scientists, missions
        public int Supplies { get { return supplies; } }
        public int DisplaySupplies { get { return (int)displaySupplies; } }
        public int Scientists { get { return scientists; } }
        public int MissionCount { get { return missionCount; } }
        public float TimeScale { get { return timeScale; } set { timeScale = value; } }

        public void AddSupplies(int amount)
        {
            // Not clamped, so a negative amount can take supplies below zero.
            supplies += amount;
        }

        public void AddScientists(int amount)
        {
            scientists = Math.Max(0, scientists + amount);
        }

        /// <summary>
        /// Counts a mission as it starts.
        /// </summary>
        public void AddMission()
        {
            missionCount++;
        }

        /// <summary>
        /// Counts a month's start; true for every month after the campaign's first.
        /// </summary>
        public bool StartMonth()
        {
            // The first call returns false, and each later call returns true.
            monthsStarted++;
            return monthsStarted > 1;
        }

        /// <summary>
        /// Rolls the shown supplies toward the real amount.
        /// </summary>
        public void Update(float elapsedTime)
        {
            // Steps toward the real amount without overshooting: shown 10, real 40, elapsed 0.25
            // gives 10 + 15 = 25.
            if (displaySupplies < supplies)
                displaySupplies = Math.Min(supplies, displaySupplies + SUPPLYTICKRATE * elapsedTime);
            else if (displaySupplies > supplies)
                displaySupplies = Math.Max(supplies, displaySupplies - SUPPLYTICKRATE * elapsedTime);
        }
        #endregion

        #region Log and zedpedia
        /// <summary>
        /// Returns a copy, so changes to the array leave the log untouched.
        /// </summary>
        public string[] Log { get { return log.ToArray(); } }

        public void AddLog(string entry)
        {
            log.Add(entry);
        }

        public List<string> zedpedia_Pages { get { return zedpediaPages; } }

        public void AddZedpediaPage(string page)
        {
            // A page is kept once; adding it again is ignored.
            if (!zedpediaPages.Contains(page))
                zedpediaPages.Add(page);
        }
        #endregion

        #region Cards
        /// <summary>
        /// The month's card; a neutral card until the first is drawn.
        /// </summary>
        public Card ActiveCard { get { return activeCard; } }

        public Card[] GenerateCards()
        {
            // Builds new instances on each call and does not store them in cards.
            return new Card[]
            {
                new EV_Aurora(), new EV_FastZombies(), new EV_Levee(), new EV_LlamaBomb(),
                new EV_Malfunction(), new EV_MidnightSun(), new EV_Petroleum(), new EV_Salad(),
                new EV_SlowZombies(), new EV_SuperArty(), new EV_SuperFastZombies(), new EV_Swarm(),
                new EV_Virulent(),
            };
        }

        /// <summary>
        /// The cards that may be drawn with the missions played so far.
        /// </summary>
        public List<Card> GetEligibleCards()
        {
            List<Card> eligible = new List<Card>();
            for (int i = 0; i < cards.Length; i++)
            {
                // Eligibility is decided by each card from the number of missions played.
                if (cards[i].IsEligible(missionCount))
                    eligible.Add(cards[i]);
            }
            return eligible;
        }

        public void SetActiveCard(Card card)
        {
            // Null becomes the neutral card, and each card set here has its forced llama turned
            // off.
            activeCard = card ?? new Card();
            activeCard.ForceLlama(false);
        }
        #endregion

        #region Mercenaries
        /// <summary>
        /// Fills the pool of mercenaries that rescues and hot starts hand out, MERCS_AMT_* of
        /// each kind, and returns it.
        /// </summary>
        public List<Goodie> GenerateMercPool()
        {
            // Replaces the whole pool, dropping anything left in it; goodies go in grouped by
            // kind, and GetRandomGoodie supplies the randomness.
            goodiePool = new List<Goodie>();
            for (int i = 0; i < Constants.MERCS_AMT_ARTILLERY; i++)
                goodiePool.Add(new GdBomb());
            for (int i = 0; i < Constants.MERCS_AMT_DYNAMITE; i++)
                goodiePool.Add(new GdDynamite());
            for (int i = 0; i < Constants.MERCS_AMT_SNIPERS; i++)
                goodiePool.Add(new GdSnipers());
            for (int i = 0; i < Constants.MERCS_AMT_NECTAR; i++)
                goodiePool.Add(new GdNectar());
            for (int i = 0; i < Constants.MERCS_AMT_INFANTRY; i++)
                goodiePool.Add(new GdInfantry());
            for (int i = 0; i < Constants.MERCS_AMT_LANDMINE; i++)
                goodiePool.Add(new GdLandmine());
            for (int i = 0; i < Constants.MERCS_AMT_BARRICADE; i++)
                goodiePool.Add(new GdBarricade());
            return goodiePool;
        }

        public void ClearGoodiePool()
        {
            goodiePool.Clear();
        }

        public bool IsGoodieAvailable()
        {
            return goodiePool.Count > 0;
        }

        /// <summary>
        /// Takes a random goodie out of the pool, or null when it is empty.
        /// </summary>
        public Goodie GetRandomGoodie()
        {
            if (goodiePool.Count <= 0)
                return null;
            int index = Helpers.RandInt(0, goodiePool.Count);
            Goodie goodie = goodiePool[index];
            // Removed so each goodie is handed out only once.
            goodiePool.RemoveAt(index);
            return goodie;
        }

        public void AddMode(ControlMode mode)
        {
            // Builds a new array, so code holding the old controlmodes array does not see the
            // added unit.
            List<ControlMode> modes = new List<ControlMode>(controlmodes);
            modes.Add(mode);
            controlmodes = modes.ToArray();
        }

        public void AddMercBase(SniperMode mode)
        {
            mercBases.Add(mode);
        }

        /// <summary>
        /// The first purchase brings the artillery into the roster; each adds to its shells.
        /// </summary>
        public void AddMaxBombs(int amount, string squadName)
        {
            // Shells go to the first artillery unit found; a new unit is made only when none
            // exists.
            for (int i = 0; i < controlmodes.Length; i++)
            {
                if (controlmodes[i] is ArtilleryMode)
                {
                    ((ArtilleryMode)controlmodes[i]).AddMaxBombs(amount);
                    return;
                }
            }
            ArtilleryMode artillery = new ArtilleryMode();
            artillery.SetSquadName(squadName);
            artillery.AddMaxBombs(amount);
            AddMode(artillery);
        }

        /// <summary>
        /// The first purchase brings the dynamite into the roster; later ones add charges.
        /// </summary>
        public void AddMaxDynamite(int amount, string squadName)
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
            dynamite.SetSquadName(squadName);
            AddMode(dynamite);
        }

        /// <summary>
        /// Zed bait joins the roster under the squad's name.
        /// </summary>
        public void AddNectarBomb(string squadName)
        {
            // Each call adds another bait unit; existing ones are not merged.
            NectarMode bait = new NectarMode();
            bait.SetSquadName(squadName);
            AddMode(bait);
        }

        /// <summary>
        /// One battery for each artillery site in the human territories, on top of the bought
        /// ones: new sites join the artillery.
        /// </summary>
        public void SetMaxBombs(GeoScape geoscape)
        {
            int sites = 0;
            // Only human-owned territories with artillery locations count.
            for (int i = 0; i < geoscape.Territories.Length; i++)
            {
                Territory territory = geoscape.Territories[i];
                if (territory.Owner == Faction.human && territory.ArtyLocations != null)
                    sites += territory.ArtyLocations.Length;
            }
            // Only growth adds batteries: going from 3 sites to 5 adds 2; dropping to 2 lowers
            // maxBombs without removing any, so climbing back to 4 adds 2 more.
            if (sites > maxBombs)
                AddMaxBombs(sites - maxBombs, Resources.bombName);
            maxBombs = sites;
        }

        public int UpgradeArray(UpgradeType upgrade)
        {
            return upgrades[(int)upgrade];
        }

        #endregion

        #region Zeppelins and loading
        public Zeppelin[] Zeppelins { get { return zeppelins; } }
        public string ZeppelinName { get { return zeppelinName; } }

        void BuildZeppelins()
        {
            // One assault zeppelin, named from zeppelinName.
            AssaultZeppelin zeppelin = new AssaultZeppelin();
            zeppelin.SetName(zeppelinName);
            zeppelins = new Zeppelin[] { zeppelin };
        }

        [OnSerializing]
        void OnSerializing(StreamingContext context)
        {
            cardTypes = new string[cards.Length];
            // The active card is matched by reference, so the neutral card, which is not in cards,
            // saves as -1.
            activeCardIndex = -1;
            for (int i = 0; i < cards.Length; i++)
            {
                cardTypes[i] = cards[i].GetType().FullName;
                if (cards[i] == activeCard)
                    activeCardIndex = i;
            }
            goodiePoolTypes = new string[goodiePool.Count];
            for (int i = 0; i < goodiePool.Count; i++)
                goodiePoolTypes[i] = goodiePool[i].GetType().FullName;
            controlmodeTypes = new string[controlmodes.Length];
            controlmodeSquadNames = new string[controlmodes.Length];
            // Always written, so saves made from here on carry each unit's availability.
            controlmodeAvailable = new bool[controlmodes.Length];
            for (int i = 0; i < controlmodes.Length; i++)
            {
                controlmodeTypes[i] = controlmodes[i].GetType().FullName;
                controlmodeSquadNames[i] = controlmodes[i].SquadName;
                controlmodeAvailable[i] = controlmodes[i].IsAvailable;
            }
            // Each unit reports its own progress array, stored in the same order as
            // controlmodeTypes.
            controlmodeProgress = new int[controlmodes.Length][];
            for (int i = 0; i < controlmodes.Length; i++)
                controlmodeProgress[i] = controlmodes[i].GetProgress();
            mercBaseTypes = new string[mercBases.Count];
            for (int i = 0; i < mercBases.Count; i++)
                mercBaseTypes[i] = mercBases[i].GetType().FullName;
        }

        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            LoadPlayerData();
        }

        /// <summary>
        /// Rebuilds what is not saved as it is: the cards and the month's card, the goodie pool,
        /// the units with their squad names, the zeppelins. Safe to call more than once.
        /// </summary>
        public void LoadPlayerData()
        {
            // Cards are rebuilt only when the count differs from the saved types, so a second call
            // on a loaded player leaves them alone.
            if (cardTypes != null && (cards == null || cards.Length != cardTypes.Length))
            {
                cards = new Card[cardTypes.Length];
                for (int i = 0; i < cardTypes.Length; i++)
                    cards[i] = (Card)Activator.CreateInstance(Type.GetType(cardTypes[i]));
                // The month's card is taken from the rebuilt cards, so it stays the same object as
                // its entry in cards.
                activeCard = activeCardIndex >= 0 ? cards[activeCardIndex] : new Card();
            }
            if (cards == null)
                cards = new Card[0];
            if (activeCard == null)
                activeCard = new Card();
            // The pool is rebuilt only when it is missing, which after loading it is, since it is
            // not saved.
            if (goodiePool == null)
            {
                goodiePool = new List<Goodie>();
                if (goodiePoolTypes != null)
                {
                    for (int i = 0; i < goodiePoolTypes.Length; i++)
                        goodiePool.Add((Goodie)Activator.CreateInstance(Type.GetType(goodiePoolTypes[i])));
                }
            }
            // Units come back in saved order with squad name, availability and progress; the last
            // two are set only when the save holds them.
            if (controlmodes == null)
            {
                controlmodes = new ControlMode[controlmodeTypes.Length];
                for (int i = 0; i < controlmodeTypes.Length; i++)
                {
                    controlmodes[i] = (ControlMode)Activator.CreateInstance(Type.GetType(controlmodeTypes[i]));
                    controlmodes[i].SetSquadName(controlmodeSquadNames[i]);
                    if (controlmodeAvailable != null)
                        controlmodes[i].SetAvailable(controlmodeAvailable[i]);
                    // The length check leaves units without a saved progress entry at their
                    // default progress.
                    if (controlmodeProgress != null && i < controlmodeProgress.Length)
                        controlmodes[i].SetProgress(controlmodeProgress[i]);
                }
            }
            if (mercBases == null)
            {
                mercBases = new List<ControlMode>();
                for (int i = 0; i < mercBaseTypes.Length; i++)
                    mercBases.Add((ControlMode)Activator.CreateInstance(Type.GetType(mercBaseTypes[i])));
            }
            if (zeppelins == null)
                BuildZeppelins();
            // Snaps the shown supplies so no roll-up plays right after loading.
            displaySupplies = supplies;
        }
        #endregion
    }
}
