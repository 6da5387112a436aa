using System;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// The Catbird cannon: it joins the bar in the action once the player has it, charges with
    /// every zed the units kill (at the player's Catbird rate) and, once full, a right-click
    /// brings a heavy barrage down on a tile. Then it charges again.
    /// </summary>
    public class CatbirdMode : ControlMode
    {
        /// <summary>
        /// The charge a shot needs; each kill adds the rate of the player's Catbird level.
        /// </summary>
        public const float CHARGEPOINTS = 40f;
        const float FUSETIME = 1.5f;
        const int BARRAGELEVEL = 3;
        const int DEVIATION = 2;

        BombManager bombManager;
        float charge;

        public CatbirdMode() : base()
        {
            name = "Catbird";
            buttonColor = new Color(255, 80, 200);
            modeColor = new Color(255, 80, 200);
            modeType = ModeType.Useable;
            hovertipDescription = "Catbird cannon. Charges as your units kill Zed. When charged, right-click to bring a heavy barrage down.";
            InitializeHovertip();

            upgradeables = new Upgradeable[]
            {
                new Upgradeable("Charge Rate", Constants.CATBIRDAMOUNTS, new string[] { "Rate at which kills", "charge the cannon." }, null, new string[] { "Left-click to upgrade", "charge rate." }, 100f, "%"),
            };

            bombManager = new BombManager(OnBombKill, null);
        }

        /// <summary>
        /// The charge, 0 to 1.
        /// </summary>
        public float Charge
        {
            get { return Helpers.Clamp(charge / CHARGEPOINTS); }
        }

        public bool IsReady
        {
            get { return charge >= CHARGEPOINTS; }
        }

        public override void Reset()
        {
            base.Reset();
            charge = 0f;
            if (OwnerGeoscape != null)
                upgradeables[0].SetCurrentLevel(Helpers.Clamp(OwnerGeoscape.player1.UpgradeArray(UpgradeType.catbirdLevel), 0, upgradeables[0].MaxLevel));
            bombManager.Reset();
            bombManager.SetStats(0.1f, FUSETIME, BARRAGELEVEL, DEVIATION);
            bombManager.SetMaxBombs(1);
        }

        public override void OnAddCatbirdpoints(int amount)
        {
            if (IsReady || amount <= 0)
                return;
            charge += amount * upgradeables[0].GetCurrentValue();
            if (IsReady)
                Assets.screenManager.audiomanager.PlaySound("chime");
        }

        void OnBombKill(object sender, GenericArgs e)
        {
            missionKills += e.int01;
        }

        public override string GetXPString()
        {
            return Resources.xpKills;
        }

        public override int GetXP(GenericArgs e)
        {
            return MissionKills / 3;
        }

        protected override void UpdateInputAction(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world)
        {
            if (!inputManager.ActionPress(PlayerIndex) || Helpers.MouseOnControlBar(PlayerIndex))
                return;
            Fire(cursorX, cursorY);
        }

        /// <summary>
        /// The barrage on a tile; refused until the cannon is charged.
        /// </summary>
        public bool Fire(int tileX, int tileY)
        {
            if (!IsReady || !bombManager.PlayerBombRequest(tileX, tileY))
            {
                Assets.screenManager.audiomanager.PlaySound("clickerror");
                return false;
            }
            charge = 0f;
            Assets.screenManager.audiomanager.PlaySound("whoosh");
            return true;
        }

        public override void Update(float elapsedTime, float gameTime, World world)
        {
            base.Update(elapsedTime, gameTime, world);
            bombManager.Update(elapsedTime, gameTime, world, OwnerBox.OwnerCity.gamemessagemanager, null);
        }

        public override void VictoryCleanup()
        {
            bombManager.Reset();
        }

        public override void Draw3D()
        {
            bombManager.Draw();
            bombManager.Draw3D();
        }

        /// <summary>
        /// The catbird lives on the bar only, so its helpline is drawn with the cursor.
        /// </summary>
        public override void DrawMouseCursor(float elapsedTime)
        {
            if (Helpers.MouseOnControlBar(PlayerIndex))
                return;
            if (IsReady)
                Assets.screenManager.drawmanager.DrawHelpline("Right-click to fire the Catbird", ActivateTransition);
            else
                Assets.screenManager.drawmanager.DrawHelpline(string.Format("Catbird charging: {0}%", (int)(Charge * 100f)), ActivateTransition);
        }

        public override void DrawButtonIcon(float offset)
        {
            Vector2 pos = new Vector2(PositionX, PositionY + offset);
            if (!IsReady)
            {
                Assets.screenManager.drawmanager.DrawRing(pos, Color.White, Charge, 14f, 0.1f, 0.7f);
                return;
            }
            Color iconColor = IsActive ? Color.White : Color.Black;
            Assets.screenManager.drawmanager.Draw(Sprites.bomb.catbirdIcon, pos, iconColor, 0f, 1f + Helpers.Pulse(0.1f, 6f));
        }
    }
}
