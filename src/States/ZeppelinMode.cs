/*
 * Runs the geoscape orders phase, in which the player's zeppelins take orders one after another.
 * The constructor finds the home base and hooks every zeppelin's done event to OnZeppelinDone.
 * Activate lines the zeppelins up beside that base and calls StartOrders, which activates the
 * first one. Each done event moves activeZeppelin forward, and once it passes the last zeppelin
 * the doneEvent given to the constructor fires. Input, 2D, line and 3D drawing all loop over the
 * zeppelins and tell each one whether it is the active one.
 */
namespace TalnoNo.States
{
    using System;
    using SFML.Graphics;

    internal class ZeppelinMode : GeoControlMode
    {
        /// <summary>
        /// Only the orders state lets zeppelins take input, shows territory goodies and draws order
        /// lines.
        /// </summary>
        private ZeppelinModeState currentState;
        private event EventHandler<GenericArgs> onDone;

        // player owner.
        private Player player;

        /// <summary>
        /// Index of the zeppelin taking orders. It is -1 before any is active, and equals the
        /// zeppelin count once all are done.
        /// </summary>
        private int activeZeppelin;

        private int homePosX;
        private int homePosY;

        private GeoScape ownerGeoscape;

        public ZeppelinMode(Player ownerPlayer, GeoScape geoscape, EventHandler<GenericArgs> doneEvent) : base()
        {
            this.onDone = doneEvent;

            this.ownerGeoscape = geoscape;
            this.player = ownerPlayer;

            Point homeBase = this.GetHomeBase(geoscape);

            this.homePosX = homeBase.X;
            this.homePosY = homeBase.Y;

            for (int i = 0; i < this.player.Zeppelins.Length; i++)
            {
                this.player.Zeppelins[i].SetInfo(geoscape, this);
                this.player.Zeppelins[i].SetDoneEvent(this.OnZeppelinDone);
            }
        }

        /// <summary>
        /// Returns the capital of the first territory flagged as the human base, or (1, 1) when no
        /// territory is flagged.
        /// </summary>
        private Point GetHomeBase(GeoScape geoscape)
        {
            for (int i = 0; i < geoscape.Territories.Length; i++)
            {
                if (geoscape.Territories[i].IsHumanBase)
                {
                    return geoscape.Territories[i].CapitalPosition;
                }
            }

            return new Point(1, 1);
        }

        public override void StartOrders()
        {
            this.currentState = ZeppelinModeState.orders;
            this.ActivateOrders();

            // Autosaves at the start of each orders phase, except while player1 has no missions
            // yet.
            if (this.ownerGeoscape.player1.MissionCount >= 1)
            {
                this.ownerGeoscape.AutosaveGame(null, null);
            }
        }

        public override void Activate(int playerIndex, GenericArgs e)
        {
            // Stays -1 if the player has no zeppelins, so the drawing code skips the
            // active-zeppelin parts.
            this.activeZeppelin = -1;

            // Zeppelins sit in a row 1.5 apart to the right of the base, all at the home Y. With
            // home X 10 they go to 11.5, 13 and 14.5.
            float basePosX = this.homePosX + 1.5f;
            int basePosY = this.homePosY;

            for (int i = 0; i < this.player.Zeppelins.Length; i++)
            {
                this.player.Zeppelins[i].ResetToReadyState();

                this.player.Zeppelins[i].SetBasePosition(basePosX, basePosY);

                basePosX += 1.5f;
            }

            this.StartOrders();

            // The welcome help entry is queued only while player1 has no missions.
            if (this.ownerGeoscape.player1.MissionCount <= 0)
            {
                this.ownerGeoscape.helpsystem.AddItem("Welcome!", "welcome", this.ownerGeoscape.player1);
            }
        }

        protected override void UpdateInput(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world)
        {
            if (this.currentState == ZeppelinModeState.orders)
            {
                for (int i = 0; i < this.player.Zeppelins.Length; i++)
                {
                    bool isActive = i == this.activeZeppelin;
                    this.player.Zeppelins[i].UpdateBaseInput(elapsedTime, inputManager, isActive);
                }
            }
        }

        /// <summary>
        /// With three zeppelins, the done event from index 2 makes activeZeppelin 3, which is past
        /// the last index, so the mode reports done instead of activating another zeppelin.
        /// </summary>
        private void OnZeppelinDone(object sender, EventArgs e)
        {
            this.activeZeppelin++;

            if (this.activeZeppelin > this.player.Zeppelins.Length - 1)
            {
                this.onDone.Invoke(this, new GenericArgs());
            }
            else
            {
                this.player.Zeppelins[this.activeZeppelin].Activate();
            }
        }

        private void ActivateOrders()
        {
            if (this.player.Zeppelins.Length > 0)
            {
                this.activeZeppelin = 0;
                this.player.Zeppelins[this.activeZeppelin].Activate();
            }
        }

        public override void Draw(float elapsedTime)
        {
            // Nothing is drawn once every zeppelin has finished.
            if (this.activeZeppelin > this.player.Zeppelins.Length - 1)
            {
                return;
            }

            this.DrawUnitInfo();
            this.DrawInfoBox();

            for (int i = 0; i < this.player.Zeppelins.Length; i++)
            {
                bool isActive = i == this.activeZeppelin;
                this.player.Zeppelins[i].Draw(isActive);
            }

            if (this.currentState == ZeppelinModeState.orders)
            {
                for (int i = 0; i < this.ownerGeoscape.Territories.Length; i++)
                {
                    if (this.ownerGeoscape.Territories[i].goodie1 != null)
                    {
                        // Goodies show only for territories that have one and whose ZombieLevel is
                        // above zero.
                        if (this.ownerGeoscape.Territories[i].ZombieLevel > 0)
                        {
                            // Draw zombie goodies
                            this.ownerGeoscape.Territories[i].DrawGoodie();
                        }
                    }
                }
            }

            // Draw2D runs only for the active zeppelin, after the territory goodies.
            if (this.activeZeppelin >= 0)
            {
                this.player.Zeppelins[this.activeZeppelin].Draw2D();
            }
        }

        private void DrawUnitInfo()
        {
            if (this.activeZeppelin < 0)
            {
                return;
            }

            // The name and prompt appear only while the active zeppelin is in order mode.
            if (!this.player.Zeppelins[this.activeZeppelin].IsInOrderMode)
            {
                return;
            }

            int w = Constants.optionsData.VideoWidth;
            Vector2 namePos = new Vector2(w / 2, Constants.SUPPLYBAR_HEIGHT + 30);

            // The vertical offset follows the active zeppelin's ActiveTransition through PopLerp,
            // so the header moves with that transition.
            namePos.Y += Helpers.PopLerp(200, -40f, 0.0f, this.player.Zeppelins[this.activeZeppelin].ActiveTransition);

            // Crest, name and prompt each pulse with a different first argument, so they bob out
            // of step with each other.
            float crestFloating = Helpers.Pulse(2.0f, 3.0f);

            Assets.screenManager.drawmanager.Draw(
                Sprites.menu.glowRectangle,
                namePos + new Vector2(0.0f, 56.0f) + new Vector2(0.0f, crestFloating),
                Helpers.fadeColor(new Color(0, 0, 0, 72), this.player.Zeppelins[this.activeZeppelin].ActiveTransition),
                0.0f,
                3.0f);

            Assets.screenManager.drawmanager.Draw(
                Sprites.menu.nuevosCrest,
                namePos + new Vector2(0.0f, crestFloating - 4.0f),
                Color.White,
                0.0f,
                0.8f);

            namePos.Y += 28f;

            float floating = Helpers.Pulse(4.0f, 3.0f);

            // Shadow
            Assets.screenManager.drawmanager.DrawString(
                Assets.Fonts.fette036,
                this.player.Zeppelins[this.activeZeppelin].Name ?? "",
                namePos + new Vector2(3, 3) + new Vector2(0.0f, floating),
                Color.Black,
                0,
                TextAlign.CenterCenter,
                1.2f);

            // Drawn after a black copy offset by (3, 3), so the shadow shows behind the outlined
            // name. A null name draws as an empty string.
            Assets.screenManager.drawmanager.DrawStringOutline(
                Assets.Fonts.fette036, 
                this.player.Zeppelins[this.activeZeppelin].Name ?? "",
                namePos + new Vector2(0.0f, floating),
                Color.White,
                Color.Black,
                0.0f,
                TextAlign.CenterCenter,
                1.2f);

            namePos.Y += 38f;

            float promptFloating = Helpers.Pulse(7.0f, 3.0f);

            string zeppelinText = "Select territory to evacuate";

            // Shadow
            Assets.screenManager.drawmanager.DrawString(
                Assets.Fonts.accid036,
                zeppelinText,
                namePos + new Vector2(2, 2) + new Vector2(0.0f, promptFloating),
                Color.Black,
                0.0f,
                TextAlign.CenterCenter,
                1.2f);

            // Uses the same shadow-then-outline order as the name, with a (2, 2) shadow offset and
            // a translucent black outline.
            Assets.screenManager.drawmanager.DrawStringOutline(
                Assets.Fonts.accid036,
                zeppelinText,
                namePos + new Vector2(0.0f, promptFloating),
                new Color(255,200,0),
                new Color(0, 0, 0, 96),
                0.0f,
                TextAlign.CenterCenter,
                1.2f);
        }

        public void DrawInfoBox()
        {
        }

        public override void DrawLines()
        {
            // Order lines are drawn only during the orders state.
            if (this.currentState != ZeppelinModeState.orders)
            {
                return;
            }

            for (int i = 0; i < this.player.Zeppelins.Length; i++)
            {
                bool isActive = i == this.activeZeppelin;
                this.player.Zeppelins[i].DrawLines(isActive);
            }
        }

        public override void Draw3D()
        {
            for (int i = 0; i < this.player.Zeppelins.Length; i++)
            {
                if (this.activeZeppelin == i)
                {
                    // The active zeppelin blinks. It is skipped whenever worldTimer times 6
                    // truncates to an even number: at worldTimer 0.1 (0.6 truncates to 0) it is
                    // hidden, and at 0.2 (1.2 truncates to 1) it is drawn.
                    if ((int)(Constants.worldTimer * 6.0f) % 2 == 0)
                    {
                        continue;
                    }
                }

                this.player.Zeppelins[i].Draw3D();
            }
        }

        private enum ZeppelinModeState
        {
            orders,
            orderAnimation,
        }
    }
}
