/*
 * Holds one map region's state and draws it. The setters keep values in range: population and
 * scientists never drop below 0, and the zombie level is clamped. Any change of owner or zombie
 * level recomputes the cached land colour. The colour, the hover timers and the goodie object are
 * not serialized, so OnSerializing records the goodie's type name and OnDeserialized builds a new
 * goodie of that type. Each frame, Update eases the hover values, and Draw, DrawGoodie and Draw3D
 * render the marker, the goodie and the artillery sites.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// One region of the world map: its capital, neighbours, owner, population, zombie level,
    /// scientists, goodie and artillery sites. The goodie is saved as its type name.
    /// </summary>
    [Serializable]
    public class Territory
    {
        /// <summary>
        /// Update passes it with its sign setting the direction: +0.15 while hovered and -0.15
        /// otherwise.
        /// </summary>
        const float HOVERTIME = 0.15f;

        int index;
        Point capitalPosition;
        int[] neighbors = new int[0];
        Faction owner = Faction.unclaimed;
        bool isHumanBase;
        int population;
        int zombieLevel;
        int scientists;
        float researchFactor = 1;
        /// <summary>
        /// Both arrays stay null until the first site is added; Draw3D checks for that before
        /// looping.
        /// </summary>
        Point[] artyLocations;
        Point[] labLocations;
        string name = string.Empty;
        /// <summary>
        /// Not saved. After a binary load it holds the default colour, because deserialization
        /// skips field initializers, until Initialize or an owner or zombie change recomputes it.
        /// </summary>
        [NonSerialized]
        Color landColor = Constants.GEOUNCLAIMEDCOLOR;

        [NonSerialized]
        Goodie goodie;
        /// <summary>
        /// Filled only by OnSerializing, and read back in OnDeserialized to rebuild the goodie.
        /// </summary>
        string goodieType;
        [NonSerialized]
        float hoverTransition;
        [NonSerialized]
        float goodieTransition;

        public Territory()
        {
        }

        public Territory(Point capital, int index)
        {
            capitalPosition = capital;
            this.index = index;
            // The name stays empty when there is no name generator, and the population starts
            // random between the two population constants.
            if (Assets.screenManager != null && Assets.screenManager.namegenerator != null)
                name = Assets.screenManager.namegenerator.GenerateCityName();
            SetPopulation(Helpers.RandInt(Constants.GAME_POPULATIONMIN, Constants.GAME_POPULATIONMAX));
        }

        /// <summary>
        /// Rebuilds what depends on the region grid and the owner.
        /// </summary>
        public void Initialize(int[,] regions, int index)
        {
            this.index = index;
            UpdateLandColor();
        }

        public int Index { get { return index; } }
        public string Name { get { return name; } }
        public Point CapitalPosition { get { return capitalPosition; } }
        public int[] Neighbors { get { return neighbors; } }
        public Faction Owner { get { return owner; } }
        public bool IsHumanBase { get { return isHumanBase; } }
        public int Population { get { return population; } }
        public int ZombieLevel { get { return zombieLevel; } }
        public int Scientists { get { return scientists; } }
        public Point[] ArtyLocations { get { return artyLocations; } }
        public Point[] LabLocations { get { return labLocations; } }
        public Color LandColor { get { return landColor; } }
        public float HoverTransition { get { return hoverTransition; } }
        public Goodie goodie1 { get { return goodie; } }

        public void SetNeighbors(int[] value)
        {
            // A null argument becomes an empty array, so Neighbors is never null.
            neighbors = value ?? new int[0];
        }

        public void SetOwner(Faction value)
        {
            owner = value;
            UpdateLandColor();
        }

        /// <summary>
        /// The home city starts with GAME_HOMEPOPULATION people.
        /// </summary>
        public void SetHumanBase(bool value)
        {
            isHumanBase = value;
            // Passing false leaves the population as it was.
            if (value)
                SetPopulation(Constants.GAME_HOMEPOPULATION);
        }

        /// <summary>
        /// The territory joins the human side.
        /// </summary>
        public void HumanCapture()
        {
            SetOwner(Faction.human);
        }

        public void SetPopulation(int value)
        {
            // Negative input becomes 0; for example, -5 gives 0.
            population = Math.Max(0, value);
        }

        public void IncreaseZombieLevel(int amount)
        {
            SetZombieLevel(zombieLevel + amount);
        }

        /// <summary>
        /// Clamped to 0..GAME_MAXZOMBIELEVEL.
        /// </summary>
        public void SetZombieLevel(int value)
        {
            // An increase past the maximum stays at the maximum, and a negative amount that would
            // drop below 0 gives 0.
            zombieLevel = Helpers.Clamp(value, 0, Constants.GAME_MAXZOMBIELEVEL);
            UpdateLandColor();
        }

        public void ClearZombieLevel()
        {
            SetZombieLevel(0);
        }

        public void SetScientists(int value)
        {
            scientists = Math.Max(0, value);
        }

        public void SetResearchFactor(float value)
        {
            researchFactor = value;
        }

        public void SetGoodie(Goodie value)
        {
            goodie = value;
            // Stamps the goodie with this territory's index as it stands now.
            if (goodie != null)
                goodie.originTerritory = index;
        }

        public void ClearGoodie()
        {
            goodie = null;
        }

        /// <summary>
        /// An artillery site at the capital.
        /// </summary>
        public void SetArtyLocation()
        {
            SetArtyLocation(capitalPosition.X, capitalPosition.Y);
        }

        public void SetArtyLocation(int x, int y)
        {
            // Copies the sites into a list and back, growing the array by one; the same site can
            // be added twice.
            List<Point> sites = artyLocations == null ? new List<Point>() : new List<Point>(artyLocations);
            sites.Add(new Point(x, y));
            artyLocations = sites.ToArray();
        }

        public void SetResearchLab(int x, int y)
        {
            List<Point> labs = labLocations == null ? new List<Point>() : new List<Point>(labLocations);
            labs.Add(new Point(x, y));
            labLocations = labs.ToArray();
        }

        /// <summary>
        /// Human land in its colour, unclaimed land pale; zombies redden it by level.
        /// </summary>
        void UpdateLandColor()
        {
            Color baseColor = owner == Faction.human ? Constants.GEOHUMANCOLOR : Constants.GEOUNCLAIMEDCOLOR;
            // The maximum-level check guards the division. A level of 0 keeps the base colour;
            // otherwise the base is first pulled 35% toward (200,60,50) and then blended toward
            // (150,20,20) by level over maximum, so with a maximum of 10, level 5 blends halfway.
            float zed = Constants.GAME_MAXZOMBIELEVEL > 0 ? (float)zombieLevel / Constants.GAME_MAXZOMBIELEVEL : 0;
            landColor = zombieLevel > 0 ? Helpers.Lerp(Helpers.Lerp(baseColor, new Color(200, 60, 50), 0.35f), new Color(150, 20, 20), zed) : baseColor;
        }

        public void Update(float elapsedTime, bool isHover)
        {
            // Both values ease with the same hover flag; goodieTransition is what DrawGoodie hands
            // to the goodie icon.
            hoverTransition = Helpers.Transition(elapsedTime, hoverTransition, isHover ? HOVERTIME : -HOVERTIME);
            goodieTransition = Helpers.Transition(elapsedTime, goodieTransition, isHover ? HOVERTIME : -HOVERTIME);
        }

        public void DrawGoodie()
        {
            if (goodie == null)
                return;
            goodie.DrawTerritoryIcon(capitalPosition.X, capitalPosition.Y, goodieTransition, owner == Faction.human, zombieLevel);
            goodie.DrawInfoBox(capitalPosition.X, capitalPosition.Y);
        }

        /// <summary>
        /// The capital's marker: the name, the population, and the zombie level when infested.
        /// </summary>
        public void Draw()
        {
            Vector2 pos = Helpers.GetCoordsFromWorld(capitalPosition.X * Constants.TILESIZE, capitalPosition.Y * Constants.TILESIZE);
            // The label alpha rises with hover: 0 gives 128, and 0.5 gives 191 after the byte cast
            // truncates 191.5.
            Color ink = new Color(0, 0, 0, (byte)(128 + 127 * hoverTransition));
            Assets.screenManager.drawmanager.Draw(Sprites.menu.circle24, pos, isHumanBase ? Constants.GEOZEPPELINCOLOR : new Color(0, 0, 0, 160), 0, 0.4f);
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.din015, name, pos + new Vector2(0, 10), ink, 0, TextAlign.CenterTop, 0.45f);
            if (population > 0)
                Assets.screenManager.drawmanager.DrawString(Assets.Fonts.din015, population.ToString(), pos + new Vector2(0, 22), new Color(0, 0, 0, 110), 0, TextAlign.CenterTop, 0.4f);
            if (zombieLevel > 0)
            {
                Assets.screenManager.drawmanager.Draw(Sprites.geoscape.outbreakIcon, pos + new Vector2(0, -14), Color.White, 0, 0.5f);
                Assets.screenManager.drawmanager.DrawString(Assets.Fonts.accid027, zombieLevel.ToString(), pos + new Vector2(0, -14), Color.White, 0, TextAlign.CenterCenter, 0.6f);
            }
        }

        /// <summary>
        /// Artillery sites as small dark squares on the ground; called inside the map's GL_QUADS.
        /// </summary>
        public void Draw3D()
        {
            if (artyLocations == null)
                return;
            // Each site is drawn 24 pixels right of and below its tile's pixel origin, 16 by 16,
            // in translucent grey.
            for (int i = 0; i < artyLocations.Length; i++)
                Assets.screenManager.drawmanager.DrawPoly(artyLocations[i].X * Constants.TILESIZE + 24, artyLocations[i].Y * Constants.TILESIZE + 24, 3, 0, 0, 16, 16, 0, Sprites.blank, Cardinal.north, new Color(60, 60, 60, 200));
        }

        [OnSerializing]
        void OnSerializing(StreamingContext context)
        {
            // Only the full type name is saved, or null when there is no goodie.
            goodieType = goodie == null ? null : goodie.GetType().FullName;
        }

        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            // A new instance comes from the type's parameterless constructor, so only the type
            // survives a load; SetGoodie also stamps it again with the loaded index.
            if (!String.IsNullOrEmpty(goodieType))
                SetGoodie((Goodie)Activator.CreateInstance(Type.GetType(goodieType)));
        }
    }
}
