/*
 * Animates scored icons along arcs to two tallies at the bottom of the screen, staggering their
 * start times. Update calls Advance until the screen closes. Advance counts down each icon's
 * delay, moves it, and adds its value to the player's score when it lands. When nothing is flying,
 * Advance clears the list, raises animationDoneEvent and, unless the handler added icons, counts
 * down CLOSEWAIT before Close. Draw paints the tally box with a progress bar per side, then the
 * icons in flight and their peeps, with tooltips last.
 */
using System;
using System.Collections.Generic;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// The victory-point track: icons fly from the territories to the human (0) or the Zed (1)
    /// tally, each adding its value to that side's score as it lands. When every icon has landed
    /// animationDoneEvent fires (its sender is this screen) and may send more; once none are left
    /// the screen closes and fires its done event. Each icon carries a few VictoryPeeps: rescued
    /// humans or infected Zed, named when hovered.
    /// </summary>
    public class VictoryTrack : Screen
    {
        /// <summary>
        /// Each flight takes FLYTIME seconds. Icon i waits i × STAGGER before starting, so the
        /// fifth icon (i = 4) leaves after 0.48 s.
        /// </summary>
        const float FLYTIME = 0.7f;
        const float STAGGER = 0.12f;
        const float CLOSEWAIT = 0.8f;
        const int MAXPEEPS = 8;

        class Icon
        {
            public Vector2 start;
            public int value;
            public int side;
            public float delay;
            public float transition;
            public bool landed;
            public VictoryPeep[] peeps;
        }

        EventHandler<GenericArgs> doneEvent;
        public event EventHandler<GenericArgs> animationDoneEvent;
        Player player;
        List<Icon> icons = new List<Icon>();
        float closeTimer;
        bool closing;

        public VictoryTrack(EventHandler<GenericArgs> doneEvent, Player player)
        {
            this.doneEvent = doneEvent;
            this.player = player;
            transitionOnTime = 0.2f;
            transitionOffTime = 0.2f;
        }

        /// <summary>
        /// values and sides must have at least as many entries as starts; any extra entries are
        /// ignored.
        /// </summary>
        public VictoryTrack(EventHandler<GenericArgs> doneEvent, Player player, Vector2[] starts, int[] values, int[] sides)
            : this(doneEvent, player)
        {
            GenerateVictoryIcons(starts, values, sides);
        }

        public void GenerateVictoryIcons(Vector2[] starts, int[] values, int[] sides)
        {
            for (int i = 0; i < starts.Length; i++)
            {
                // The delay counts from index 0 within each call, so a later batch staggers from
                // zero again.
                Icon icon = new Icon { start = starts[i], value = values[i], side = sides[i], delay = i * STAGGER };
                icon.peeps = MakePeeps(icon.value, icon.side);
                icons.Add(icon);
            }
            // This cancels a pending close countdown, so the new batch plays out before the screen
            // closes.
            closing = false;
        }

        /// <summary>
        /// The people an icon carries: rescued humans to the human tally, infected Zed to the
        /// Zed's; one for each point, up to MAXPEEPS.
        /// </summary>
        static VictoryPeep[] MakePeeps(int value, int side)
        {
            // The peep count is the value clamped to 1..8. A value of 0 still carries one peep,
            // and a value of 12 carries eight.
            VictoryPeep[] peeps = new VictoryPeep[Helpers.Clamp(value, 1, MAXPEEPS)];
            for (int i = 0; i < peeps.Length; i++)
            {
                // Only side 0 is human. Any other side gets the Zed colour and career here and is
                // scored to the Zed in Advance.
                peeps[i] = new VictoryPeep(side == 0 ? Constants.GEOHUMANCOLOR : Constants.ZOMBIECOLOR);
                if (side != 0)
                    peeps[i].SetCareer("Infected");
            }
            return peeps;
        }

        /// <summary>
        /// Where an icon is along its arc, and its people around it.
        /// </summary>
        Vector2 PlaceIcon(Icon icon)
        {
            // smoothstep eases progress along the straight line. The sine term lifts the icon by
            // up to 60 pixels at transition 0.5 and by none at either end.
            Vector2 pos = Helpers.Lerp(icon.start, Destination(icon.side), Helpers.smoothstep(icon.transition));
            pos.Y -= 60 * (float)Math.Sin(icon.transition * Math.PI);
            for (int i = 0; i < icon.peeps.Length; i++)
                icon.peeps[i].SetPosition(pos + new Vector2((i % 4) * 14 - 21, (i / 4) * 20 - 34));
            return pos;
        }

        public void ClearAnimationDoneEvent()
        {
            // Removing every subscriber means the next time nothing is flying, the close countdown
            // starts.
            animationDoneEvent = null;
        }

        Vector2 Destination(int side)
        {
            Vector2 center = Helpers.GetScreenCenter();
            // The tallies sit 160 pixels left and right of the centre, 90 pixels above the bottom
            // of the configured video height.
            return new Vector2(center.X + (side == 0 ? -160 : 160), Constants.optionsData.VideoHeight - 90);
        }

        /// <summary>
        /// Moves the icons and scores the ones that land; fires the events as the animation ends.
        /// </summary>
        void Advance(float elapsedTime)
        {
            // An icon still waiting out its delay also counts as flying, so the screen keeps
            // running.
            bool anyFlying = false;
            for (int i = 0; i < icons.Count; i++)
            {
                Icon icon = icons[i];
                if (icon.landed)
                    continue;
                anyFlying = true;
                if (icon.delay > 0)
                {
                    // The frame in which the delay passes zero is spent only waiting; the leftover
                    // time is not added to the flight.
                    icon.delay -= elapsedTime;
                    continue;
                }
                icon.transition = Helpers.Clamp(icon.transition + Helpers.GetDelta(elapsedTime, FLYTIME));
                PlaceIcon(icon);
                if (icon.transition >= 1)
                {
                    // The landed flag means each icon scores exactly once, and later frames skip
                    // it.
                    icon.landed = true;
                    if (icon.side == 0)
                        player.AddHumanScore(icon.value);
                    else
                        player.AddZombieScore(icon.value);
                    // The beep is skipped when there is no audio manager.
                    if (Assets.screenManager.audiomanager != null)
                        Assets.screenManager.audiomanager.PlaySound("cashbeep");
                }
            }
            // While icons are in the air or the countdown is running, Advance returns here, so the
            // countdown advances only in this branch.
            if (anyFlying || closing)
            {
                if (closing)
                {
                    closeTimer += elapsedTime;
                    if (closeTimer >= CLOSEWAIT)
                        Close();
                }
                return;
            }
            // The list is cleared before the event is raised, so icons a handler adds form a fresh
            // batch without the landed ones.
            icons.Clear();
            if (animationDoneEvent != null)
            {
                animationDoneEvent(this, new GenericArgs());
                // If the handler added icons, the screen keeps running. Otherwise, and when there
                // is no handler, the countdown begins. With an empty starting list this happens on
                // the first Update.
                if (icons.Count > 0)
                    return;
            }
            closing = true;
            closeTimer = 0;
        }

        /// <summary>
        /// closed makes Close run only once and stops Advance from being called again.
        /// </summary>
        bool closed;

        void Close()
        {
            if (closed)
                return;
            closed = true;
            ExitScreen();
            if (doneEvent != null)
                doneEvent(this, new GenericArgs());
        }

        public override void Update(float elapsedTime)
        {
            if (!closed)
                Advance(elapsedTime);
            // base.Update keeps running after Close.
            base.Update(elapsedTime);
        }

        /// <summary>
        /// A person under the pointer shows who they were.
        /// </summary>
        public override void UpdateInput(float elapsedTime, InputManager inputManager)
        {
            for (int i = 0; i < icons.Count; i++)
            {
                // Only peeps of icons in flight respond to hover, matching the ones Draw shows.
                if (icons[i].landed || icons[i].delay > 0)
                    continue;
                for (int j = 0; j < icons[i].peeps.Length; j++)
                    icons[i].peeps[j].IsHovering(elapsedTime, inputManager);
            }
        }

        public override void Draw(float elapsedTime)
        {
            Vector2 human = Destination(0);
            Vector2 zed = Destination(1);
            Color paper = Helpers.fadeColor(new Color(0, 0, 0, 140), Transition);
            Assets.screenManager.drawmanager.DrawRectangle(human.X - 130, human.Y - 30, zed.X - human.X + 260, 60, paper);
            // max is at least 1 to avoid dividing by zero. With 15 points out of 20, a bar is 240
            // × 0.75 = 180 pixels wide, capped at 240.
            float max = Math.Max(1, player.MaxVictoryPoints);
            string humanText = String.Format("NUEVOS AIRES {0} / {1}", player.HumanScore, player.MaxVictoryPoints);
            string zedText = String.Format("ZED {0} / {1}", player.ZombieScore, player.MaxVictoryPoints);
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.din018, humanText, human, Helpers.fadeColor(Constants.GEOHUMANCOLOR, Transition), 0, TextAlign.CenterCenter, 0.6f);
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.din018, zedText, zed, Helpers.fadeColor(new Color(255, 80, 60), Transition), 0, TextAlign.CenterCenter, 0.6f);
            Assets.screenManager.drawmanager.DrawRectangle(human.X - 120, human.Y + 16, 240 * Math.Min(1, player.HumanScore / max), 6, Constants.GEOHUMANCOLOR);
            Assets.screenManager.drawmanager.DrawRectangle(zed.X - 120, zed.Y + 16, 240 * Math.Min(1, player.ZombieScore / max), 6, new Color(255, 80, 60));
            for (int i = 0; i < icons.Count; i++)
            {
                Icon icon = icons[i];
                if (icon.landed || icon.delay > 0)
                    continue;
                Vector2 pos = PlaceIcon(icon);
                Color color = icon.side == 0 ? Constants.GEOHUMANCOLOR : new Color(255, 80, 60);
                Assets.screenManager.drawmanager.Draw(Sprites.menu.circle24, pos, color, 0, 1);
                for (int j = 0; j < icon.peeps.Length; j++)
                    icon.peeps[j].Draw(Transition);
                Assets.screenManager.drawmanager.DrawStringOutline(Assets.Fonts.accid027, "+" + icon.value, pos, Color.White, Color.Black, 0, TextAlign.CenterCenter, 0.6f);
            }
            // Tooltips are drawn in a second pass so they appear above every icon and peep.
            for (int i = 0; i < icons.Count; i++)
            {
                if (icons[i].landed || icons[i].delay > 0)
                    continue;
                for (int j = 0; j < icons[i].peeps.Length; j++)
                    icons[i].peeps[j].DrawToolTip();
            }
        }
    }
}
