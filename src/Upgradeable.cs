/*
 * Models one upgradable stat as an array of values indexed by level and draws its row on an
 * upgrade screen: a label, the current value, a blinking plus button, a preview of the next value
 * and tooltips. UpdateInput tracks mouse hover over three regions. A click on the plus button
 * raises the level and spends one of the owning ControlMode's upgrade points. SetOwnerControlmode
 * must be called before UpdateInput, Draw or DoAnimationChime, because the button check reads the
 * owner's available points.
 */
using System;
using SFML.Graphics;

namespace TalnoNo
{
    public class Upgradeable
    {
        private string name;
        private int currentLevel;
        private int maxLevel;
        /// <summary>
        /// Level n reads upgradeSteps[n], so three steps give levels 0 to 2 and a maxLevel of 2.
        /// </summary>
        private float[] upgradeSteps; // use indexer as upgrade level
        public string Name
        {
            get
            {
                return this.name;
            }
        }
        public int CurrentLevel
        {
            get
            {
                return this.currentLevel;
            }
        }
        public int MaxLevel
        {
            get
            {
                return this.maxLevel;
            }
        }
        public float[] UpgradeSteps
        {
            get
            {
                return upgradeSteps;
            }
        }

        private Vector2 ui_position;
        public Vector2 ui_Position
        {
            get
            {
                return this.ui_position;
            }
        }

        private float addHoverTransition;
        private float barHoverTransition;
        private float descHoverTransition;

        private ControlMode ownerControlMode;

        private string[] descTooltip;
        private string[] addTooltip;
        private string unitName;

        /// <summary>
        /// Scales only the displayed value and the preview; GetCurrentValue returns the unscaled
        /// step.
        /// </summary>
        private float displayStatModifier = 1;

        public Upgradeable(String statName, float[] upgradesteps, String[] desctooltip, String[] bartooltip, String[] addtooltip, String unitStr)
        {
            this.name = statName;
            this.upgradeSteps = upgradesteps;
            this.maxLevel = upgradesteps.Length - 1;
            this.descTooltip = desctooltip;
            this.addTooltip = addtooltip;
            this.unitName = unitStr;
        }

        public Upgradeable(String statName, float[] upgradesteps, String[] desctooltip, String[] bartooltip, String[] addtooltip, float modifier, string unitStr)
        {
            this.name = statName;
            this.upgradeSteps = upgradesteps;
            this.maxLevel = upgradesteps.Length - 1;
            this.descTooltip = desctooltip;
            this.addTooltip = addtooltip;
            this.displayStatModifier = modifier;
            this.unitName = unitStr;
        }

        /// <summary>
        /// Runs from 0 to 1 after DoAnimation resets it, and drives the shrinking glow behind the
        /// plus button.
        /// </summary>
        private float flashAnimationTransition;

        /// <summary>
        /// Horizontal distance from ui_position to the plus button; the bar hover region stops 20
        /// pixels short of it.
        /// </summary>
        private const int ADDPOS_OFFSET = 105;

        public void SetCurrentLevel(int amount)
        {
            // Stored as given. It must lie between 0 and maxLevel, because GetCurrentValue and
            // Draw index upgradeSteps with it.
            this.currentLevel = amount;
        }

        public float GetCurrentValue()
        {
            return upgradeSteps[currentLevel];
        }

        public void SetUIPosition(Vector2 pos)
        {
            this.ui_position = pos;
        }

        public void SetOwnerControlmode(ControlMode mode)
        {
            this.ownerControlMode = mode;
        }

        public void UpdateInput(float elapsedTime, InputManager inputManager)
        {
            this.flashAnimationTransition = Helpers.Transition(elapsedTime, this.flashAnimationTransition, 0.5f);

            this.UpdateAddButton(elapsedTime, inputManager);
            this.UpdateBar(elapsedTime, inputManager);
        }

        void UpdateBar(float elapsedTime, InputManager inputManager)
        {
            int x = inputManager.MousePos.X;
            int y = inputManager.MousePos.Y;

            // All hover regions share a 30-pixel band centred on ui_position.Y.
            bool insideBar = (y > this.ui_position.Y - 15 && y < this.ui_position.Y + 15);

            if (insideBar && x > this.ui_position.X && x < this.ui_position.X + (ADDPOS_OFFSET - 20))
            {
                // Hover values ease up while the mouse stays inside and drop straight to 0 when it
                // leaves.
                barHoverTransition = Helpers.Clamp(barHoverTransition + Helpers.GetDelta(elapsedTime, 0.2f));
            }
            else
            {
                barHoverTransition = 0;
            }

            // The description region reaches from 130 pixels left of ui_position, over the label,
            // to 80 pixels right of it.
            if (insideBar && x > this.ui_position.X - 130 && x < this.ui_position.X + 80)
            {
                descHoverTransition = Helpers.Clamp(descHoverTransition + Helpers.GetDelta(elapsedTime, 0.2f));
            }
            else
            {
                descHoverTransition = 0;
            }
        }

        void UpdateAddButton(float elapsedTime, InputManager inputManager)
        {
            // When no upgrade is possible, the button ignores the mouse and its hover is cleared.
            if (!AddButtonAvailable())
            {
                addHoverTransition = 0;
                return;
            }

            Vector2 addPos = ui_position + new Vector2(ADDPOS_OFFSET, 0);
            // Helpers.GetDistanceCheap tests the mouse position against addPos with 15 as its
            // limit.
            if (Helpers.GetDistanceCheap((int)addPos.X, (int)addPos.Y, inputManager.MousePos.X, inputManager.MousePos.Y, 15))
            {
                addHoverTransition = Helpers.Clamp(addHoverTransition + Helpers.GetDelta(elapsedTime, 0.2f));
                if (inputManager.MouseLeftClick)
                {
                    DoUpgrade();
                }
            }
            else
            {
                addHoverTransition = 0;
            }
        }

        void DoUpgrade()
        {
            // Reached only through UpdateAddButton, which has already checked that a level and a
            // point are available.
            this.currentLevel++;
            this.ownerControlMode.AddAvailableUpgradePoints(-1);
            // Pitch rises with the new level: level 1 plays at 0.65 and level 3 at 0.95.
            float pitch = 0.5f + (this.currentLevel * 0.15f);
            Assets.screenManager.audiomanager.PlaySound("upgrade", pitch);
        }

        public void DoAnimationChime()
        {
            // Chimes only for stats that can be upgraded right now.
            if (AddButtonAvailable())
            {
                Assets.screenManager.audiomanager.PlaySound("chime");
            }
        }

        public void DoAnimation()
        {
            flashAnimationTransition = 0;
        }

        public void Draw(float offset)
        {
            string statLabel = String.Format("{0}:", name);
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.veteran027, statLabel, (this.ui_position + new Vector2(offset, -3)), new Color(0, 0, 0, 144), 0, TextAlign.RightCenter, 0.65f);

            string statValue = String.Format("{0} {1}", GetCurrentStat(), unitName);
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.veteran027, statValue, (this.ui_position + new Vector2(offset + 12, -3)), Color.Black, 0, TextAlign.leftCenter, 0.65f);


            // The preview of the next level's value shows only while the plus button has hover.
            if (addHoverTransition > 0)
            {
                Color dimcolor = Helpers.fadeColor(new Color(0, 0, 0, 160), addHoverTransition);
                string nextStat = String.Format("{0} {1}", GetNextStat(), unitName);
                Vector2 nextPos = this.ui_position + new Vector2(offset + ADDPOS_OFFSET + 40, 0);
                Assets.screenManager.drawmanager.Draw(Sprites.menu.arrow, nextPos + new Vector2(Helpers.Pulse(3, 5), 3), dimcolor, 3.14f, 1);
                Assets.screenManager.drawmanager.DrawString(Assets.Fonts.veteran027, nextStat, nextPos + new Vector2(18, 0), dimcolor, 0, TextAlign.leftCenter, 0.65f);
            }
            
            
            Color buttoncolor = Constants.UICOLOR;
            float plusSize = 0.9f;

            // Truncating worldTimer times 3 flips parity every third of a second. At 0.5 seconds
            // the value is 1 and the plain UICOLOR is used; at 0.7 it is 2, and the button turns
            // pale yellow and larger.
            if (( (int)(Constants.worldTimer * 3) ) % 2 == 0)
            {
                buttoncolor = new Color(255, 240, 150);
                plusSize = 1.1f;
            }

            // Hovering fades the idle blink toward fixed button colours.
            Color circlecolor = Helpers.Lerp(Constants.UI_BUTTONIDLEGLOW, Constants.UICOLOR, addHoverTransition);
            buttoncolor = Helpers.Lerp(buttoncolor, Constants.UI_BUTTONIDLE, addHoverTransition);

            if (AddButtonAvailable())
            {
                Vector2 addPos = this.ui_position + new Vector2(ADDPOS_OFFSET + offset, 0);
                if (flashAnimationTransition < 1)
                {
                    // The glow shrinks from scale 12 to 0 as the flash completes.
                    float tsize = Helpers.Lerp(12, 0, flashAnimationTransition);
                    Color tcolor = Helpers.Lerp(Helpers.fadeColor(Constants.UICOLOR), Constants.UICOLOR, flashAnimationTransition);
                    Assets.screenManager.drawmanager.Draw(Sprites.particles.lightdonut64, addPos, tcolor, 0, tsize, BlendMode.Add);
                }

                Assets.screenManager.drawmanager.Draw(Sprites.menu.checkbox28Frame, addPos, Color.White);
                Assets.screenManager.drawmanager.Draw(Sprites.menu.checkbox28Button, addPos, circlecolor);
                Assets.screenManager.drawmanager.Draw(Sprites.menu.plusButton, addPos, buttoncolor, 0, plusSize);

            }
        }

        public void DrawMouseCursor()
        {
            // The tooltip is placed 14 pixels right of the mouse and 28 pixels below it.
            int x = Assets.screenManager.inputmanager.MousePos.X + 14;
            int y = Assets.screenManager.inputmanager.MousePos.Y + 28;

            // The plus-button tooltip takes priority over the description tooltip when both have
            // hover.
            if (addHoverTransition > 0)
            {
                Assets.screenManager.drawmanager.DrawTooltip(x, y, this.addTooltip, null, Constants.TOOLTIPCOLOR, addHoverTransition);
            }
            else if (descHoverTransition > 0)
            {
                Assets.screenManager.drawmanager.DrawTooltip(x, y, this.descTooltip, null, Constants.TOOLTIPCOLOR, descHoverTransition);
            }
        }

        float GetCurrentStat()
        {
            float val = upgradeSteps[currentLevel];
            
            if (displayStatModifier != 1)
            {
                val = val * displayStatModifier;
            }

            return val;
        }

        float GetNextStat()
        {
            // At the top level there is no next step, so 0 is returned.
            if (currentLevel >= (upgradeSteps.Length - 1))
                return 0;

            float val = upgradeSteps[currentLevel + 1];
            
            if (displayStatModifier != 1)
            {
                val = val * displayStatModifier;
            }

            return val;
        }

        bool AddButtonAvailable()
        {
            // The plus button needs room to level up and at least one point left with the owner.
            if (currentLevel < maxLevel && ownerControlMode.AvailableUpgradePoints > 0)
                return true;
            return false;
        }
    }
}
