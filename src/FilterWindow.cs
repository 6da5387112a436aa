/*
 * Draws and runs the world map's corner buttons: Save & Quit whenever the bar is active, and the
 * llama bomb only while LlamaShown holds. Each frame the owner calls UpdateInput, which marks the
 * bar as shown and feeds input to the visible buttons, then isCurrentlyHovering, which reads and
 * clears that mark. Draw paints the buttons and the supply count. SetGeoscape must be called
 * before the llama button can appear, because its click handler calls into the geoscape.
 */
using System;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// The world map's button bar: Save &amp; Quit, and the llama bomb once it is unlocked. The
    /// research button has no research system behind it in this version and is not shown.
    /// </summary>
    public class FilterWindow
    {
        const int BUTTONWIDTH = 150;
        const int BUTTONHEIGHT = 34;

        public bool researchButtonAvailable;
        public bool llamaButtonAvailable;

        Player player;
        GeoScape geoscape;
        EventHandler<EventArgs> saveAndQuit;
        MenuButton saveButton;
        MenuButton llamaButton;
        public bool isActive;
        bool updatedThisFrame;
        float transition;

        public FilterWindow(Player player, EventHandler<EventArgs> saveAndQuitEvent)
        {
            this.player = player;
            saveAndQuit = saveAndQuitEvent;
            saveButton = new MenuButton(0, 0, BUTTONWIDTH, BUTTONHEIGHT, OnSaveAndQuit);
            saveButton.name = "SAVE & QUIT";
            llamaButton = new MenuButton(0, 0, BUTTONWIDTH, BUTTONHEIGHT, OnLlama);
            llamaButton.name = "LLAMA BOMB";
            PositionMenuItems();
        }

        public void SetGeoscape(GeoScape value)
        {
            geoscape = value;
        }

        public void Activate()
        {
            isActive = true;
        }

        public void PositionMenuItems()
        {
            // Both buttons sit at the bottom-right: at 1280 by 720, x is 1280 - 75 - 16 = 1189 and
            // y is 720 - 17 - 16 = 687, and the llama button goes 162 pixels left, one width plus
            // a 12-pixel gap. The video size is read here, so this must run again when it changes.
            int x = Constants.optionsData.VideoWidth - BUTTONWIDTH / 2 - 16;
            int y = Constants.optionsData.VideoHeight - BUTTONHEIGHT / 2 - 16;
            saveButton.SetPosition(x, y);
            llamaButton.SetPosition(x - BUTTONWIDTH - 12, y);
        }

        bool LlamaShown
        {
            // Needs the availability flag, the player's llama bomb milestone and a geoscape; the
            // null test keeps OnLlama from running without one, since a hidden button gets no
            // input.
            get { return llamaButtonAvailable && player.MilestoneFlag(MilestoneTypes.VM_LlamaBomb) && geoscape != null; }
        }

        /// <summary>
        /// Whether the mouse is on a button; only while the bar is shown, that is updated this
        /// frame (the geoscape asks after updating it).
        /// </summary>
        public bool isCurrentlyHovering()
        {
            // Because the mark is cleared, a second call in the same frame, or a call in a frame
            // without UpdateInput, reports no hover.
            bool shown = updatedThisFrame;
            updatedThisFrame = false;
            if (!isActive || !shown)
                return false;
            return saveButton.IsHovering || (LlamaShown && llamaButton.IsHovering);
        }

        public void UpdateInput(float elapsedTime, InputManager inputManager)
        {
            if (!isActive)
                return;
            updatedThisFrame = true;
            transition = Helpers.Transition(elapsedTime, transition, 0.2f);
            saveButton.UpdateInput(elapsedTime, inputManager);
            if (LlamaShown)
                llamaButton.UpdateInput(elapsedTime, inputManager);
        }

        void OnSaveAndQuit(object sender, EventArgs e)
        {
            if (saveAndQuit != null)
                saveAndQuit(this, e);
        }

        void OnLlama(object sender, EventArgs e)
        {
            geoscape.GotoLlamaMode();
        }

        public void Draw(CityScape.CityScapeState state)
        {
            if (!isActive)
                return;
            saveButton.Draw(new Vector2(0, 0), transition);
            if (LlamaShown)
                llamaButton.Draw(new Vector2(0, 0), transition);
            Assets.screenManager.drawmanager.DrawSupplies(player.DisplaySupplies);
        }
    }
}
