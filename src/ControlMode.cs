using System;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// The base of every unit mode: its button on the control bar, hotkey and hover tip, its
    /// activation by a player, and the planning and action input handlers the units fill in.
    /// </summary>
    public class ControlMode
    {
        /// <summary>
        /// Fortification modes are placed in planning; useable modes act during the action.
        /// </summary>
        [Flags]
        public enum ModeType
        {
            Fortification = 1,
            Useable = 2
        }

        protected string name = string.Empty;
        protected string squadName = string.Empty;
        protected Goodie associatedGoodie;
        protected Color buttonColor = Color.White;
        protected Color modeColor = Color.White;
        protected ModeType modeType = ModeType.Fortification;
        protected MissionType missionFilters = MissionType.rescue | MissionType.scorchedEarth;
        protected string hovertipDescription = string.Empty;
        protected string[] hovertip;
        protected Upgradeable[] upgradeables;
        protected ActionButton[] actionButtons;
        protected bool isAvailable = true;
        protected int missionKills;

        public int hotkeyNumber;
        public float hoverTransition;

        ControlBox ownerBox;
        GeoScape ownerGeoscape;
        int playerIndex;
        bool isActive;
        float activateTransition;
        int positionX;
        int positionY;
        bool isHovering;
        int availableUpgradePoints;
        int experience;
        int missionsCompleted;

        public ControlMode()
        {
        }

        public ControlBox OwnerBox { get { return ownerBox; } }
        public GeoScape OwnerGeoscape { get { return ownerGeoscape; } }
        public int PlayerIndex { get { return playerIndex; } }
        public bool IsActive { get { return isActive; } }
        public float ActivateTransition { get { return activateTransition; } }
        public bool IsHovering { get { return isHovering; } }
        public int PositionX { get { return positionX; } }
        public int PositionY { get { return positionY; } }
        public bool IsAvailable { get { return isAvailable; } }
        public ModeType modetype { get { return modeType; } }
        public MissionType missionfilters { get { return missionFilters; } }
        public int MissionKills { get { return missionKills; } }
        public string Name { get { return name; } }
        public string SquadName { get { return squadName; } }
        public Goodie AssociatedGoodie { get { return associatedGoodie; } }
        public Upgradeable[] Upgradeables { get { return upgradeables; } }
        public int AvailableUpgradePoints { get { return availableUpgradePoints; } }
        public Color ModeColor { get { return modeColor; } }
        public int Experience { get { return experience; } }
        public int MissionsCompleted { get { return missionsCompleted; } }
        public int Level { get { return GetLevel(experience); } }

        public void SetAvailable(bool available) { isAvailable = available; }
        public void SetSquadName(string s) { squadName = s; }
        public void AddAvailableUpgradePoints(int amount) { availableUpgradePoints = Math.Max(0, availableUpgradePoints + amount); }
        public void SetGeoscape(GeoScape geoscape) { ownerGeoscape = geoscape; }
        public void SetOwner(ControlBox box) { ownerBox = box; }

        /// <summary>
        /// The level for an amount of experience: 1, and one more for each of LEVELMILESTONES
        /// reached.
        /// </summary>
        public static int GetLevel(int xp)
        {
            int level = 1;
            for (int i = 0; i < Constants.LEVELMILESTONES.Length; i++)
            {
                if (xp >= Constants.LEVELMILESTONES[i])
                    level = i + 2;
            }
            return level;
        }

        /// <summary>
        /// Upgrade steps not yet bought, less the points already held for them.
        /// </summary>
        public int UpgradeStepsLeft()
        {
            int steps = 0;
            if (upgradeables != null)
            {
                for (int i = 0; i < upgradeables.Length; i++)
                    steps += upgradeables[i].MaxLevel - upgradeables[i].CurrentLevel;
            }
            return Math.Max(0, steps - availableUpgradePoints);
        }

        /// <summary>
        /// Counts a finished mission and the experience it earned. Each level gained gives an
        /// upgrade point while there are upgrade steps left to spend it on. Returns the levels
        /// gained.
        /// </summary>
        public int AddMissionExperience(int xp)
        {
            int before = Level;
            experience += Math.Max(0, xp);
            missionsCompleted++;
            int gained = Level - before;
            AddAvailableUpgradePoints(Math.Min(gained, UpgradeStepsLeft()));
            return gained;
        }

        /// <summary>
        /// Experience, missions, unspent points and each upgradeable's level, for the campaign's
        /// save.
        /// </summary>
        public int[] GetProgress()
        {
            int count = upgradeables != null ? upgradeables.Length : 0;
            int[] progress = new int[4 + count];
            progress[0] = experience;
            progress[1] = missionsCompleted;
            progress[2] = availableUpgradePoints;
            progress[3] = SavedStock;
            for (int i = 0; i < count; i++)
                progress[4 + i] = upgradeables[i].CurrentLevel;
            return progress;
        }

        /// <summary>
        /// What the unit holds beyond its upgrades (artillery batteries, extra dynamite), kept in
        /// a save.
        /// </summary>
        protected virtual int SavedStock
        {
            get { return 0; }
            set { }
        }

        public void SetProgress(int[] progress)
        {
            if (progress == null || progress.Length < 4)
                return;
            experience = progress[0];
            missionsCompleted = progress[1];
            availableUpgradePoints = progress[2];
            SavedStock = progress[3];
            for (int i = 4; i < progress.Length && upgradeables != null && i - 4 < upgradeables.Length; i++)
                upgradeables[i - 4].SetCurrentLevel(Math.Min(progress[i], upgradeables[i - 4].MaxLevel));
        }

        public void SetPosition(int x, int y)
        {
            positionX = x;
            positionY = y;
        }

        /// <summary>
        /// Called after the bar has placed the button: lays out the action buttons above it and
        /// ties the upgradeables to this mode.
        /// </summary>
        public virtual void Initialize()
        {
            if (actionButtons != null)
            {
                for (int i = 0; i < actionButtons.Length; i++)
                    actionButtons[i].SetPosition(positionX + i * 48, positionY - Constants.BARHEIGHT);
            }
            if (upgradeables != null)
            {
                for (int i = 0; i < upgradeables.Length; i++)
                    upgradeables[i].SetOwnerControlmode(this);
            }
        }

        /// <summary>
        /// Lays the upgradeables out for an upgrade screen, each row gap below the one before,
        /// and ties each to this mode, whose points its upgrade spends.
        /// </summary>
        public void SetUpgradeablePositions(Vector2 position, float gap)
        {
            if (upgradeables == null)
                return;
            for (int i = 0; i < upgradeables.Length; i++)
            {
                upgradeables[i].SetOwnerControlmode(this);
                upgradeables[i].SetUIPosition(position + new Vector2(0, i * gap));
            }
        }

        /// <summary>
        /// Builds the hover tip from the name and the description, wrapped to the tip's width.
        /// </summary>
        protected void InitializeHovertip()
        {
            string wrapped = hovertipDescription;
            if (Assets.screenManager != null && Assets.screenManager.drawmanager != null)
                wrapped = Assets.screenManager.drawmanager.StringWrap(hovertipDescription, 260, Assets.Fonts.din015, 1f);
            string[] lines = wrapped.Split('\n');
            hovertip = new string[lines.Length + 2];
            hovertip[0] = name;
            hovertip[1] = string.Empty;
            Array.Copy(lines, 0, hovertip, 2, lines.Length);
        }

        public virtual void Reset()
        {
            isActive = false;
            activateTransition = 0f;
            missionKills = 0;
        }

        public virtual void Activate(int playerIndex, GenericArgs e)
        {
            this.playerIndex = playerIndex;
            isActive = true;
            activateTransition = 0f;
        }

        /// <summary>
        /// Ends the selection; the box calls it before the slot is handed elsewhere.
        /// </summary>
        public virtual void Deactivate()
        {
        }

        public virtual void ClearMode() { }
        public virtual void VictoryCleanup() { }
        public virtual void OnLostFocus() { }
        public virtual void OnDeath() { }
        public virtual string ReadyForAction() { return null; }
        public virtual Point[] GetOccupiedTiles() { return null; }
        public virtual int GetOccupiedBuilding() { return -1; }
        public virtual void BuildingDestroyed(int buildingIndex) { }
        public virtual void OnAddCatbirdpoints(int amount) { }
        public virtual void OnSavePositions() { }
        public virtual void OnRestorePositions() { }
        public virtual void OnClearSavePositions() { }
        public virtual string GetXPString() { return string.Empty; }
        public virtual int GetXP(GenericArgs e) { return 0; }
        public virtual bool isCurrentlyPlacing() { return false; }
        protected virtual bool isBarButtonClickable() { return true; }

        public virtual void GetPosition(out float x, out float y, out float z)
        {
            x = -1;
            y = -1;
            z = 0;
        }

        /// <summary>
        /// Squared screen distance from the mouse to the unit on the map; int.MaxValue when it
        /// has no place there.
        /// </summary>
        public virtual int GetDistanceTo(int x, int y)
        {
            return int.MaxValue;
        }

        public virtual void Update(float elapsedTime, float gameTime, World world)
        {
            if (actionButtons != null && ownerBox != null && ownerBox.OwnerCity.cityState == CityScape.CityScapeState.action)
            {
                for (int i = 0; i < actionButtons.Length; i++)
                    actionButtons[i].UpdateBaseInput(Assets.screenManager.inputmanager);
            }
        }

        /// <summary>
        /// The box's per-frame input call. held says a player has this mode selected; the return
        /// says the mode's bar button is under that player's pointer and may be clicked.
        /// </summary>
        public virtual bool UpdateBaseInput(float elapsedTime, bool held, InputManager inputManager, int cursorX, int cursorY, World world, int selectPress)
        {
            activateTransition = held ? Helpers.Clamp(activateTransition + Helpers.GetDelta(elapsedTime, 0.2f)) : 0f;
            isActive = held;
            Point mouse = inputManager.GetMousePos(held ? playerIndex : 0);
            isHovering = Math.Abs(mouse.X - positionX) <= Sprites.menu.modebutton.rectangle.Width / 2
                && Math.Abs(mouse.Y - positionY) <= Sprites.menu.modebutton.rectangle.Height / 2;
            if (held && !(ownerBox != null && ownerBox.OwnerCity != null && ownerBox.OwnerCity.levelIsDone))
                UpdateInput(elapsedTime, inputManager, cursorX, cursorY, world);
            return isHovering && isBarButtonClickable();
        }

        protected virtual void UpdateInput(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world)
        {
            HandleInput(elapsedTime, inputManager, cursorX, cursorY, world);
        }

        /// <summary>
        /// Hands the input to the planning or the action handler by the city's phase.
        /// </summary>
        protected void HandleInput(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world)
        {
            if (ownerBox == null || ownerBox.OwnerCity == null)
                return;
            if (ownerBox.OwnerCity.cityState == CityScape.CityScapeState.planning)
                UpdateInputPlanning(elapsedTime, inputManager, cursorX, cursorY, world);
            else
                UpdateInputAction(elapsedTime, inputManager, cursorX, cursorY, world);
        }

        protected virtual void UpdateInputPlanning(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world) { }
        protected virtual void UpdateInputAction(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world) { }

        public virtual void Draw(float elapsedTime) { }
        public virtual void Draw3D() { }
        public virtual void DrawLines() { }
        public virtual void DrawHoverCircle() { }
        public virtual void PositionMenuItems() { }

        public virtual void DrawMouseCursor(float elapsedTime)
        {
        }

        /// <summary>
        /// The mode's own picture on its bar button.
        /// </summary>
        public virtual void DrawButtonIcon(float offset)
        {
        }

        /// <summary>
        /// The bar button: frame, icon, hotkey, hover tip and, in the action, the action buttons.
        /// </summary>
        public virtual void DrawBarButton(float offset, int index)
        {
            DrawManager dm = Assets.screenManager.drawmanager;
            Color frame = isActive ? buttonColor : Helpers.Lerp(Color.Black, buttonColor, 0.5f + hoverTransition * 0.5f);
            dm.Draw(Sprites.menu.modebutton, new Vector2(positionX, positionY + offset), frame, 0f, 1f);
            DrawButtonIcon(offset);
            dm.DrawString(Assets.Fonts.din015, ((hotkeyNumber + 1) % 10).ToString(), new Vector2(positionX - 24, positionY - 24 + offset), Color.White, 0f, TextAlign.leftTop, 0.6f);
            if (actionButtons != null && ownerBox != null && ownerBox.OwnerCity.cityState == CityScape.CityScapeState.action && isActive)
            {
                for (int i = 0; i < actionButtons.Length; i++)
                    actionButtons[i].Draw();
            }
            if (isHovering && hovertip != null)
                dm.DrawTooltip(hovertip, buttonColor, 1f);
        }

        /// <summary>
        /// A check mark on the button of a unit that stands on the map.
        /// </summary>
        protected void DrawButtonPlacedIcon(int x, int y, float offset)
        {
            Assets.screenManager.drawmanager.Draw(Sprites.menu.checkbox28Frame, new Vector2(x + 20, y - 20 + offset), modeColor, 0f, 0.6f);
        }

        /// <summary>
        /// A pulsing mark on the button of a unit still to be placed.
        /// </summary>
        protected void DrawButtonUnplacedIcon()
        {
            Color c = Helpers.fadeColor(Color.Red, 0.6f + Helpers.Pulse(0.4f, 4f));
            Assets.screenManager.drawmanager.Draw(Sprites.menu.plusButton, new Vector2(positionX + 20, positionY - 20), c, 0f, 0.6f);
        }

        /// <summary>
        /// The squad's hotkey number beside the unit on the map.
        /// </summary>
        protected void DrawSquadHotkey(Vector2 pos)
        {
            Assets.screenManager.drawmanager.DrawStringOutline(Assets.Fonts.din015, ((hotkeyNumber + 1) % 10).ToString(), pos, Color.White, Color.Black, 0f, TextAlign.CenterCenter, 0.7f);
        }
    }
}
