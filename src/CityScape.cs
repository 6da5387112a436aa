// Provisional: declared for the campaign files; the city issue fills it.
using System;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// A territory's city mission. Until the city issue lands it only says so; closing it returns
    /// to the world map with nobody rescued.
    /// </summary>
    public class CityScape : Screen
    {
        public enum VictoryState
        {
            hidden,
            dormant,
            active,
            allCiviliansGone,
            allZombiesGone,
            insufficientRescued,
            scorchedEarthSuccess,
            scorchedEarthFail,
            scorchedEarthVictory,
        }

        public enum CityScapeState
        {
            planning,
            action,
        }

        GeoScape ownerGeoscape;
        int territoryIndex;
        public MissionType missiontype;

        public CityScape(GeoScape geoscape, int territory, MissionType missionType)
        {
            ownerGeoscape = geoscape;
            territoryIndex = territory;
            missiontype = missionType;
        }

        public override void UpdateInput(float elapsedTime, InputManager inputManager)
        {
            if (inputManager.MouseLeftClick || inputManager.PressEsc || inputManager.PressEnter)
            {
                ExitScreen();
                ownerGeoscape.ReturnToGeoscape(0, 0, territoryIndex, VictoryState.insufficientRescued);
            }
        }

        public override void Draw(float elapsedTime)
        {
            Assets.screenManager.drawmanager.DrawFade(new Color(0, 0, 0, 220));
            Vector2 center = Helpers.GetScreenCenter();
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.accid063, ownerGeoscape.Territories[territoryIndex].Name, center + new Vector2(0, -40), Color.White, 0, TextAlign.CenterCenter, 1.5f);
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.din018, "The city mission is not in this build yet. Click to return.", center + new Vector2(0, 30), Color.White, 0, TextAlign.CenterCenter, 0.6f);
        }
    }
}
