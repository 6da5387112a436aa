/*
 * Defines buildable structures: a base class holding a name, button colour and wrapped tooltip,
 * whose build, cost-drawing and cursor-drawing hooks do nothing by default (OnBuild just returns
 * false), and a laboratory subclass that overrides all three. The laboratory's OnBuild runs a
 * chain of checks on the player and the hovered territory, and only when every check passes does
 * it spend scientists, place the lab and play a sound.
 */
using System;

namespace TalnoNo
{
	public class Buildable
	{
		protected string name;
	    protected SFML.Graphics.Color buttonColor;
        
        private string tooltip;
        /// <summary>
        /// tooltipWidth is the wrap width used by SetTooltip; tooltipHeight stays 0 until
        /// SetTooltip has been called.
        /// </summary>
        private int tooltipWidth = 300, tooltipHeight;

        public string Name { get { return name; } }
        public SFML.Graphics.Color ButtonColor { get { return buttonColor; } }
        public string Tooltip {get {return tooltip;}}
        public int TooltipHeight {get {return tooltipHeight;}}
        public int TooltipWidth {get {return tooltipWidth;}}

        public Buildable() { }

		/// <summary>
		/// Creates a tooltip
		/// </summary>
        public void SetTooltip(string text)
        {
            // The text is wrapped first and then the wrapped result is measured, with the same
            // font and 0.6 scale, so the stored height matches the multi-line text that will
            // actually be drawn.
            tooltip = Assets.screenManager.drawmanager.StringWrap(text, tooltipWidth, Assets.Fonts.share018, 0.6f);
            tooltipHeight = (int)Assets.screenManager.drawmanager.GetStringHeight(tooltip, Assets.Fonts.share018, 0.6f);
        }

		/// <summary>
		/// Instantiate building of this type at location if the player has sufficient resources
		/// </summary>
	    public virtual bool OnBuild(GeoScape geoscape, int cursorX, int cursorY) { return false; }
        
		/// <summary>
		/// Draws the resource cost of the buildable next to the building selection cursor
		/// </summary>
		/// <param name="boxPos">Position of background box</param>
		/// <param name="player">Player</param>
	    public virtual void DrawCost(SFML.Graphics.Vector2 boxPos, Player player) { }

		/// <summary>
		/// Draws the placement cursor for this building
		/// </summary>
        public virtual void DrawHoverIcon(int cursorX, int cursorY) { }
    }

	class BLD_Laboratory : Buildable
	{

		/// <summary>
		/// Constructor
		/// </summary>
        public BLD_Laboratory()
            : base()
        {
			name = "Laboratory";
			buttonColor = Constants.RESEARCHCOLOR;
            SetTooltip("Labs research the Zed threat and develop new technologies.\n\nA territory with a high Research Bonus grants increased research speed.");
        }

		/// <summary>
		/// Instantiate lab of this type at location
		/// </summary>
        public override bool OnBuild(GeoScape geoscape, int cursorX, int cursorY)
        {
            // The checks run in order, and the first one that fails shows a popup and returns
            // false before anything is spent, so a refused build leaves the player and territory
            // unchanged.
            if (geoscape.player1.Scientists < Constants.GAME_RESEARCHLAB_SCIENTISTCOST)
            {
                string messageText = string.Format("In order to build a laboratory, you need {0} scientists. You currently have {1} scientists.", Constants.GAME_RESEARCHLAB_SCIENTISTCOST, geoscape.player1.Scientists);
                Assets.screenManager.AddScreen(new Popup("INSUFFICIENT SCIENTISTS", messageText));
                return false;
            }
            // The territory is chosen by geoscape.HoverTerritory, not by the cursor arguments; the
            // cursor coordinates are only used as the lab's placement inside that territory.
            if (geoscape.Territories[geoscape.HoverTerritory].ZombieLevel > 0)
            {
                Assets.screenManager.AddScreen(new Popup("ZED PROXIMITY ALERT", "Buildings cannot be constructed in zed-infested territories."));
                return false;
            }
            // A non-null LabLocations is treated as an existing lab, which limits each territory
            // to one.
            if (geoscape.Territories[geoscape.HoverTerritory].LabLocations != null)
            {
                Assets.screenManager.AddScreen(new Popup("LAB ALREADY EXISTS", "A territory can support only one laboratory."));
                return false;
            }
            // Scientists are deducted only after every check has passed, then the lab is placed
            // and the "lab" cue is played.
            geoscape.player1.AddScientists(-Constants.GAME_RESEARCHLAB_SCIENTISTCOST);
            geoscape.Territories[geoscape.HoverTerritory].SetResearchLab(cursorX, cursorY);
            Assets.screenManager.audiomanager.PlaySound("lab");
            return true;
        }

		/// <summary>
		/// Draws the placement cursor
		/// </summary>
        public override void DrawHoverIcon(int cursorX, int cursorY)
        {
            // The cursor arrives in tile units and is multiplied by TILESIZE to get the pixel
            // position of the placement marker.
            Assets.screenManager.drawmanager.DrawPoly(
                cursorX * Constants.TILESIZE,
                cursorY * Constants.TILESIZE,
                4f, 0f, 0f, 80, 80, 0f, Sprites.menu.circle24, Cardinal.north, Constants.RESEARCHCOLOR);
        }

		/// <summary>
		/// Draws the cost beside the placement cursor
		/// </summary>
		/// <param name="boxPos">Origin position</param>
		/// <param name="player">Player</param>
        public override void DrawCost(SFML.Graphics.Vector2 boxPos, Player player)
		{
			// The cost is drawn white when the player has at least the required scientists and in
			// INSUFFICIENTCOSTCOLOR otherwise, so a player one scientist short sees the number in
			// the warning colour.
			SFML.Graphics.Color resourceColor = (player.Scientists >= Constants.GAME_RESEARCHLAB_SCIENTISTCOST ) ? SFML.Graphics.Color.White : Constants.INSUFFICIENTCOSTCOLOR;

			// The scientist icon sits 10 pixels right of the box origin and the cost number 24
			// pixels right and 3 up, so the number follows the icon.
			Assets.screenManager.drawmanager.DrawScientistIcon(boxPos + new SFML.Graphics.Vector2(10f, 0f));
			string costText = String.Format("{0}", Constants.GAME_RESEARCHLAB_SCIENTISTCOST);
			Assets.screenManager.drawmanager.DrawString(Assets.Fonts.share018, costText, boxPos + new SFML.Graphics.Vector2(24f, -3f), resourceColor, 0f, TextAlign.leftCenter, 0.6f);
		}
	}
}
