using System;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// The llama-bomb phase, when the month's card or ForceLlama calls for it: the player drops
    /// the llama bomb on an infested territory, which wipes it out, or skips with Esc or a right
    /// click. Otherwise it passes straight on.
    /// </summary>
    class LLamaMode : GeoControlMode
    {
        GeoScape ownerGeoscape;
        event EventHandler<GenericArgs> onDone;
        bool isActive;

        public LLamaMode(GeoScape geoscape, EventHandler<GenericArgs> doneEvent)
        {
            ownerGeoscape = geoscape;
            onDone = doneEvent;
        }

        public override void Activate(int playerIndex, GenericArgs e)
        {
            if (!ownerGeoscape.player1.ActiveCard.LlamaBombActive)
            {
                isActive = false;
                onDone(this, new GenericArgs());
                return;
            }
            // The button bar stays hidden, so the llama button cannot call this phase again.
            ownerGeoscape.SetHoverDraw(false);
            Assets.screenManager.audiomanager.PlaySound("fanfare");
            base.Activate(playerIndex, e);
        }

        public override void StartOrders()
        {
            isActive = true;
            ownerGeoscape.SetHoverDrawTerritory(true);
        }

        protected override void UpdateInput(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world)
        {
            UpdateFanfare(elapsedTime, inputManager);
            if (!isActive)
                return;
            if (inputManager.PressEsc || inputManager.MouseRightClick)
            {
                Finish();
                return;
            }
            int target = ownerGeoscape.HoverTerritory;
            if (inputManager.MouseLeftClick && target >= 0 && ownerGeoscape.Territories[target].ZombieLevel > 0)
            {
                DropLlama(ownerGeoscape, target);
                Finish();
            }
        }

        /// <summary>
        /// The bomb kills every Zed and every person in the territory.
        /// </summary>
        public static void DropLlama(GeoScape geoscape, int territory)
        {
            Assets.screenManager.audiomanager.PlaySound("explosion");
            geoscape.Territories[territory].ClearZombieLevel();
            geoscape.Territories[territory].SetPopulation(0);
            geoscape.player1.AddLog(String.Format("Llama bomb dropped on {0}.\n", geoscape.Territories[territory].Name));
            if (Constants.profileData != null)
            {
                Constants.profileData.stat_llamas++;
                StorageManager.SaveProfile(Constants.profileData);
            }
        }

        void Finish()
        {
            isActive = false;
            ownerGeoscape.player1.ActiveCard.ForceLlama(false);
            onDone(this, new GenericArgs());
        }

        public override void Draw(float elapsedTime)
        {
            DrawFanfare("LLAMA BOMB", "Choose an infested territory. [Esc] to hold fire.", new Color(255, 200, 0));
            if (isActive)
                Assets.screenManager.drawmanager.DrawHelpline("Click an infested territory to drop the llama bomb. [Esc] to hold fire.");
        }
    }
}
