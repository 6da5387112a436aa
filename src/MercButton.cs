using System;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// A unit's card on the mission results: its squad and name, level, the experience this
    /// mission earned and its upgrade points. A click opens the unit's UpgradeScreen. The
    /// mission's experience is added to the unit once, by AdvanceMissionCount.
    /// </summary>
    public class MercButton : MenuButton
    {
        const float XPCOUNTTIME = 1.2f;
        const int XPBARWIDTH = 200;

        /// <summary>
        /// Set once the mission's experience has been added to the unit.
        /// </summary>
        public bool hasClickedMercButton;

        int associatedControlIndex = -1;
        ControlMode mode;
        int startExperience;
        int missionExperience;
        bool wentOnMission;
        string experienceLabel = string.Empty;
        float experienceTransition;

        public MercButton(int centreX, int centreY, int width, int height, EventHandler<EventArgs> onClick)
            : base(centreX, centreY, width, height, onClick)
        {
        }

        /// <summary>
        /// The unit's index in the player's control modes.
        /// </summary>
        public int AssociatedControlIndex { get { return associatedControlIndex; } }

        /// <summary>
        /// Whether the unit has points to spend, or will have once this mission's experience is
        /// added.
        /// </summary>
        public bool IsUpgradeAvailable
        {
            get
            {
                if (mode == null)
                    return false;
                if (mode.AvailableUpgradePoints > 0)
                    return true;
                return !hasClickedMercButton && PendingLevels() > 0 && mode.UpgradeStepsLeft() > 0;
            }
        }

        /// <summary>
        /// Ties the card to the unit at the index and reads what this mission earned it.
        /// </summary>
        public void SetMercData(int index, ControlMode[] modes, Player player)
        {
            associatedControlIndex = index;
            mode = modes[index];
            startExperience = mode.Experience;
            GenericArgs args = new GenericArgs();
            if (mode.OwnerBox != null && mode.OwnerBox.OwnerCity != null)
                args.int01 = mode.OwnerBox.OwnerCity.PeopleRescued;
            // Under the Elephantbird only the helicopter goes (ControlBox.SetupSuperArty); the
            // others keep the last mission's counts and earn nothing here.
            wentOnMission = player.ActiveCard == null || !player.ActiveCard.SuperArty || mode is HeliMode;
            missionExperience = wentOnMission ? Math.Max(0, mode.GetXP(args)) : 0;
            experienceLabel = mode.GetXPString();
            active = mode.Upgradeables != null && mode.Upgradeables.Length > 0;
        }

        int PendingLevels()
        {
            return ControlMode.GetLevel(startExperience + missionExperience) - ControlMode.GetLevel(startExperience);
        }

        /// <summary>
        /// Adds the mission and its experience to the unit, once.
        /// </summary>
        public void AdvanceMissionCount(ControlMode[] modes)
        {
            if (hasClickedMercButton || associatedControlIndex < 0 || !wentOnMission)
                return;
            modes[associatedControlIndex].AddMissionExperience(missionExperience);
        }

        /// <summary>
        /// Hover and click as a menu button; the mission's experience counts up on the card.
        /// </summary>
        public new void UpdateInput(float elapsedTime, InputManager inputManager)
        {
            base.UpdateInput(elapsedTime, inputManager);
            experienceTransition = Helpers.Clamp(experienceTransition + Helpers.GetDelta(elapsedTime, XPCOUNTTIME));
        }

        /// <summary>
        /// The card, moved by the offset as the results slide in.
        /// </summary>
        public void DrawMerc(Vector2 offset, ControlMode[] modes)
        {
            if (associatedControlIndex < 0 || associatedControlIndex >= modes.Length)
                return;
            ControlMode unit = modes[associatedControlIndex];
            DrawManager dm = Assets.screenManager.drawmanager;
            Vector2 topLeft = new Vector2(PositionX - Width / 2, PositionY - Height / 2) + offset;

            Color frame = Helpers.Lerp(Constants.UI_BUTTONIDLEGLOW, Constants.UICOLOR, HoverTransition);
            dm.DrawPaper(topLeft.X - 3, topLeft.Y - 3, Width + 6, Height + 6, frame);
            dm.DrawPaper(topLeft.X, topLeft.Y, Width, Height, Constants.PAPERCOLOR);

            // The unit's badge: its colour and its goodie's icon.
            Vector2 badge = topLeft + new Vector2(44, Height / 2);
            dm.Draw(Sprites.menu.circle40, badge, Color.Black, 0, 1.7f);
            dm.Draw(Sprites.menu.circle40, badge, unit.ModeColor, 0, 1.5f);
            if (unit.AssociatedGoodie != null && unit.AssociatedGoodie.iconimage != null)
                dm.Draw(unit.AssociatedGoodie.iconimage, badge, Color.Black, 0, 1f);

            Vector2 text = topLeft + new Vector2(88, 10);
            string title = String.IsNullOrEmpty(unit.SquadName) ? unit.Name : unit.SquadName;
            dm.DrawString(Assets.Fonts.din018, title.ToUpper(), text, Color.Black, 0, TextAlign.leftTop, 0.6f);
            int experience = hasClickedMercButton ? unit.Experience : startExperience + (int)(missionExperience * experienceTransition);
            int level = ControlMode.GetLevel(experience);
            dm.DrawString(Assets.Fonts.share018, String.Format("{0}  -  Level {1}  -  Missions {2}", unit.Name, level,
                unit.MissionsCompleted + (hasClickedMercButton || !wentOnMission ? 0 : 1)), text + new Vector2(0, 22), new Color(0, 0, 0, 192), 0, TextAlign.leftTop, 0.55f);
            dm.DrawString(Assets.Fonts.share018, String.Format("+{0} {1}", (int)(missionExperience * experienceTransition), experienceLabel),
                text + new Vector2(0, 42), new Color(0, 0, 0, 192), 0, TextAlign.leftTop, 0.55f);
            DrawExperienceBar(text + new Vector2(0, 68), experience, level);

            DrawUpgradeNotice(topLeft + new Vector2(Width - 16, 0), unit, level > ControlMode.GetLevel(startExperience));
            if (active && IsHovering && unit.OwnerBox != null && Assets.screenManager.IsTopScreen(unit.OwnerBox.OwnerCity))
                dm.DrawTooltip(new string[] { title, "Left-click to view and buy", "this unit's upgrades." }, Constants.TOOLTIPCOLOR, HoverTransition);
        }

        /// <summary>
        /// Experience from this level's milestone to the next.
        /// </summary>
        void DrawExperienceBar(Vector2 pos, int experience, int level)
        {
            DrawManager dm = Assets.screenManager.drawmanager;
            int[] milestones = Constants.LEVELMILESTONES;
            int from = level >= 2 ? milestones[level - 2] : 0;
            int to = level - 1 < milestones.Length ? milestones[level - 1] : from;
            float fill = to > from ? (float)(experience - from) / (to - from) : 1f;
            dm.DrawRectangle(pos.X, pos.Y, XPBARWIDTH, 8, new Color(0, 0, 0, 96));
            dm.DrawRectangle(pos.X, pos.Y, XPBARWIDTH * Helpers.Clamp(fill), 8, Constants.UI_BUTTONIDLEGLOW);
            string next = to > from ? String.Format("{0} / {1} XP", experience, to) : String.Format("{0} XP", experience);
            dm.DrawString(Assets.Fonts.share018, next, pos + new Vector2(XPBARWIDTH + 8, 4), new Color(0, 0, 0, 160), 0, TextAlign.leftCenter, 0.5f);
        }

        /// <summary>
        /// At the card's right edge: a level gained, and the points to spend.
        /// </summary>
        void DrawUpgradeNotice(Vector2 topRight, ControlMode unit, bool levelUp)
        {
            DrawManager dm = Assets.screenManager.drawmanager;
            if (levelUp)
                dm.DrawStringOutline(Assets.Fonts.din018, "LEVEL UP!", topRight + new Vector2(0, 12), Constants.UICOLOR, Color.Black, 0, TextAlign.RightTop, 0.6f);
            if (!IsUpgradeAvailable)
                return;
            int points = Math.Max(unit.AvailableUpgradePoints, hasClickedMercButton ? 0 : Math.Min(PendingLevels(), unit.UpgradeStepsLeft()));
            Vector2 plus = topRight + new Vector2(-12, 62);
            float pulse = 1f + Helpers.Pulse(0.1f, 6f);
            dm.Draw(Sprites.menu.plusButton, plus, Constants.UICOLOR, 0, pulse);
            dm.DrawString(Assets.Fonts.din018, String.Format("{0} UPGRADE{1}", points, points == 1 ? string.Empty : "S"), plus + new Vector2(-20, 0),
                Color.Black, 0, TextAlign.RightCenter, 0.55f);
        }
    }
}
