using System;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// The player's zeppelin. In its orders it waits for a click on an infested territory, flies
    /// there, and on arrival puts the world map to sleep and opens that territory's city mission:
    /// a rescue, or scorched earth when set so.
    /// </summary>
    public class AssaultZeppelin : Zeppelin
    {
        bool scorchedEarth;
        int targetTerritory = -1;

        public AssaultZeppelin()
        {
            typeName = "Assault zeppelin";
            image = Sprites.helicopter.icon;
            drawLength = 96;
            drawWidth = 48;
        }

        public void SetScorchedEarth(bool value)
        {
            scorchedEarth = value;
        }

        public override void Activate()
        {
            base.Activate();
            if (geoscape != null)
                geoscape.SetHoverDraw(true);
        }

        /// <summary>
        /// A territory can be assaulted while it holds Zed and people to evacuate.
        /// </summary>
        public static bool IsValidTarget(GeoScape geoscape, int territory)
        {
            return territory >= 0 && territory < geoscape.Territories.Length && geoscape.Territories[territory].ZombieLevel > 0
                && geoscape.Territories[territory].Population > 0;
        }

        static bool AnyTarget(GeoScape geoscape)
        {
            for (int i = 0; i < geoscape.Territories.Length; i++)
            {
                if (IsValidTarget(geoscape, i))
                    return true;
            }
            return false;
        }

        public override void UpdateInput(float elapsedTime, InputManager inputManager, bool isActive)
        {
            if (!isActive || geoscape == null || !Assets.screenManager.IsTopScreen(geoscape))
                return;
            if (!AnyTarget(geoscape))
            {
                // Nothing to fight this month: the zeppelin stays home.
                OnDoneEvent();
                return;
            }
            int hover = geoscape.HoverTerritory;
            if (inputManager.MouseLeftClick && IsValidTarget(geoscape, hover))
            {
                Assets.screenManager.audiomanager.PlaySound("click");
                GotoTerritory(hover);
            }
        }

        /// <summary>
        /// Flies to the territory's capital; the mission opens on arrival.
        /// </summary>
        public void GotoTerritory(int territory)
        {
            targetTerritory = territory;
            geoscape.SetHoverDraw(false);
            Point capital = geoscape.Territories[territory].CapitalPosition;
            GotoDestination(new Vector2(capital.X, capital.Y), OnArrive, null);
        }

        void OnArrive(object sender, EventArgs e)
        {
            // A resumed assault was counted when it first set off.
            if (geoscape.currentAssaultTerritory != targetTerritory)
                geoscape.player1.AddMission();
            geoscape.currentAssaultTerritory = targetTerritory;
            geoscape.SetDormant(true);
            MissionType mission = scorchedEarth ? MissionType.scorchedEarth : MissionType.rescue;
            Territory territory = geoscape.Territories[targetTerritory];
            Assets.screenManager.AddScreen(new CityScape(geoscape, targetTerritory, mission, territory.Population, territory.ZombieLevel));
        }

        public override void Draw2D()
        {
            if (ZepState != ZeppelinState.Orders || geoscape == null)
                return;
            int hover = geoscape.HoverTerritory;
            if (hover < 0)
                return;
            if (IsValidTarget(geoscape, hover))
                Assets.screenManager.drawmanager.DrawHelpline(String.Format("Left-click to send {0} to {1}", name, geoscape.Territories[hover].Name));
            else if (geoscape.Territories[hover].ZombieLevel > 0)
                Assets.screenManager.drawmanager.DrawHelpline(String.Format("{0} has nobody left to evacuate", geoscape.Territories[hover].Name));
            else
                Assets.screenManager.drawmanager.DrawHelpline(String.Format("{0} has no Zed to fight", geoscape.Territories[hover].Name));
        }
    }
}
