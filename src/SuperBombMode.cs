/*
 * Wraps a BombManager as a selectable control mode. Reset reads the owner's elephantbird upgrade
 * level and passes it into the manager, together with the first artillery reload and impact times
 * and a fixed deviation, and sets the clip from the matching amount. While the city is in its
 * action state, Update advances the manager, and an action press made off the control bar calls
 * Fire. Kills the manager reports come back through OnBombKill, which adds them to the mission
 * tally and to the owner box's points.
 */
using System;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// The Elephantbird, the super artillery of the SuperArty card: in such a mission it stands
    /// in for the roster beside the helicopter. Its clip and shells per barrage grow with the
    /// player's Elephantbird level; a right-click fires while the clip lasts, then it reloads.
    /// </summary>
    public class SuperBombMode : ControlMode
    {
        /// <summary>
        /// Passed unchanged to SetStats on every Reset; unlike the clip, it does not grow with the
        /// level.
        /// </summary>
        const int DEVIATION = 3;

        BombManager bombManager;

        public SuperBombMode() : base()
        {
            name = "Elephantbird";
            buttonColor = new Color(255, 40, 40);
            modeColor = new Color(255, 40, 40);
            modeType = ModeType.Useable;
            hovertipDescription = "Elephantbird super artillery. During action phase, right-click to fire a barrage.";
            InitializeHovertip();

            // There is a single upgradeable, so index 0 means clip size everywhere below; its
            // per-level values are the ELEPHANTBIRDAMOUNTS ints widened to float, and Reset casts
            // the current one back to int.
            upgradeables = new Upgradeable[]
            {
                new Upgradeable("Clip Size", Array.ConvertAll(Constants.ELEPHANTBIRDAMOUNTS, v => (float)v), new string[] { "Barrages fired", "before a reload." }, null, new string[] { "Left-click to upgrade", "clip size." }, String.Empty),
            };

            bombManager = new BombManager(OnBombKill, null);
        }

        public override void Reset()
        {
            base.Reset();
            // The level stays 0 without a geoscape owner and is clamped to 0..MaxLevel before it
            // is set; for example, a stored level of 7 against a MaxLevel of 4 becomes 4.
            int level = 0;
            if (OwnerGeoscape != null)
                level = Helpers.Clamp(OwnerGeoscape.player1.UpgradeArray(UpgradeType.elephantbirdLevel), 0, upgradeables[0].MaxLevel);
            upgradeables[0].SetCurrentLevel(level);
            bombManager.Reset();
            // Reload and impact times always come from index 0 of the artillery tables; only the
            // level argument varies.
            bombManager.SetStats(Constants.STAT_ARTY_RELOADTIME[0], Constants.STAT_ARTY_IMPACTTIME[0], level, DEVIATION);
            bombManager.SetMaxBombs((int)upgradeables[0].GetCurrentValue());
        }

        void OnBombKill(object sender, GenericArgs e)
        {
            // e.int01 carries the kill count of one hit and feeds both the mission tally and, when
            // there is an owner box, its points.
            missionKills += e.int01;
            if (OwnerBox != null)
                OwnerBox.AddCatbirdPoints(e.int01);
        }

        public override string GetXPString()
        {
            return Resources.xpKills;
        }

        public override int GetXP(GenericArgs e)
        {
            // Integer division: 8 kills give 2 XP, and 2 kills give 0.
            return MissionKills / 3;
        }

        protected override void UpdateInputAction(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world)
        {
            // cursorX and cursorY go to Fire as its tile arguments.
            if (!inputManager.ActionPress(PlayerIndex) || Helpers.MouseOnControlBar(PlayerIndex))
                return;
            Fire(cursorX, cursorY);
        }

        /// <summary>
        /// A barrage on the tile; refused while reloading.
        /// </summary>
        public bool Fire(int tileX, int tileY)
        {
            if (!bombManager.PlayerBombRequest(tileX, tileY))
            {
                Assets.screenManager.audiomanager.PlaySound("clickerror");
                return false;
            }
            Assets.screenManager.audiomanager.PlaySound("whoosh");
            return true;
        }

        public override void Update(float elapsedTime, float gameTime, World world)
        {
            base.Update(elapsedTime, gameTime, world);
            // The manager advances only in the action state, so no barrage progresses in any other
            // city state.
            if (OwnerBox.OwnerCity.cityState == CityScape.CityScapeState.action)
                bombManager.Update(elapsedTime, gameTime, world, OwnerBox.OwnerCity.gamemessagemanager, null);
        }

        public override void VictoryCleanup()
        {
            bombManager.Reset();
        }

        public override void Draw(float elapsedTime)
        {
            if (!IsActive || Helpers.MouseOnControlBar(PlayerIndex) || OwnerBox.OwnerCity.cityState != CityScape.CityScapeState.action)
                return;
            if (bombManager.isReloading)
                Assets.screenManager.drawmanager.DrawHelpline("Elephantbird reloading", ActivateTransition);
            else
                Assets.screenManager.drawmanager.DrawHelpline(string.Format("Right-click to fire the Elephantbird ({0} left)", bombManager.GetAvailableBombs), ActivateTransition);
        }

        public override void Draw3D()
        {
            bombManager.Draw();
            bombManager.Draw3D();
        }

        public override void DrawButtonIcon(float offset)
        {
            Vector2 pos = new Vector2(PositionX, PositionY + offset);
            if (bombManager.isReloading)
            {
                // While reloading, a ring filled by 1 - ReloadTimer takes the place of the icon.
                Assets.screenManager.drawmanager.DrawRing(pos, Color.White, 1f - bombManager.ReloadTimer, 14f, 0.1f, 0.7f);
                return;
            }
            Color iconColor = IsActive ? Color.White : Color.Black;
            Assets.screenManager.drawmanager.Draw(Sprites.bomb.elephantbirdIcon, pos, iconColor, 0f, 1f);
        }
    }
}
