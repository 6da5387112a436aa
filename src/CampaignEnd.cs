using System;

namespace TalnoNo
{
    /// <summary>
    /// Ends a campaign once either side's score reaches the victory points: the profile records
    /// the finished campaign, the saves are removed, and a popup leads back to the title screen.
    /// </summary>
    public static class CampaignEnd
    {
        /// <summary>
        /// Records the end in the profile and the log; true when the player won.
        /// </summary>
        public static bool Record(Player player, ProfileData profile)
        {
            bool won = player.HasWon;
            player.AddLog(won ? "Nuevos Aires is saved.\n" : "Nuevos Aires has fallen to the Zed.\n");
            if (profile != null)
            {
                profile.hasCompletedCampaign = true;
                StorageManager.SaveProfile(profile);
            }
            return won;
        }

        /// <summary>
        /// Ends the geoscape's campaign and shows the outcome.
        /// </summary>
        public static void Finish(GeoScape geoscape)
        {
            bool won = Record(geoscape.player1, Constants.profileData);
            StorageManager.DeleteCampaign(geoscape.SaveFilename);
            StorageManager.DeleteCampaign(geoscape.SaveFilename + StorageManager.AUTOSAVEPREFIX);
            geoscape.SetDormant(true);
            Popup popup = won
                ? new Popup("VICTORY", String.Format("The Zed are beaten back. Nuevos Aires owes you everything, {0}.", geoscape.player1.Name))
                : new Popup("DEFEAT", "The Zed have overrun Nuevos Aires.");
            popup.doneEvent += ReturnToTitle;
            Assets.screenManager.audiomanager.PlayMusic(won ? MusicTypes.victory : MusicTypes.defeat);
            Assets.screenManager.AddScreen(popup);
        }

        static void ReturnToTitle(object sender, EventArgs e)
        {
            Assets.screenManager.KillAllScreens();
            Assets.screenManager.AddScreen(new TitleScreen());
        }
    }
}
