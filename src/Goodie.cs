/*
 * Base class for purchasable items. Subclasses fill the protected fields in their constructors and
 * override the purchase and naming hooks, and the read-only properties expose those fields. The
 * class also draws its own map icon on a territory tile. It shows a name tooltip when the mouse
 * comes within a small radius of that tile.
 */
using SFML.Graphics;

namespace TalnoNo
{
    public class Goodie
    {
        protected float minX;
        protected float maxX;
        protected string name;
        protected string shortName;
        protected string squadName;
        protected string zedpediaName;
        protected string description;
        protected SpriteData iconImage;
        protected SpriteData photoImage;
        protected int amount;
        protected int cost;

        /// <summary>
        /// originTerritory and isPurchased are public and settable from outside; nothing shown here
        /// reads them.
        /// </summary>
        public int originTerritory;

        public bool isPurchased;

        public Goodie()
        {

        }

        public float MinX { get { return minX; } }
        public float MaxX { get { return maxX; } }
        public string Name { get { return name; } }
        public string shortname { get { return shortName; } }
        public string SquadName { get { return squadName; } }
        public string ZedpediaString { get { return zedpediaName; } }
        public string Description { get { return description; } }
        public SpriteData iconimage { get { return iconImage; } }
        public SpriteData PhotoImage { get { return photoImage; } }
        public int Amount { get { return amount; } }
        public int Cost { get { return cost; } }

        public virtual void SetName(string str) { name = str; }

        /// <summary>
        /// Sets the parameters for the goodie.
        /// </summary>
        /// <param name="controlmode"></param>
        public virtual void SetInfo(ControlMode controlmode)
        {

        }

        /// <summary>
        /// Sets the squad's display name.
        /// </summary>
        /// <param name="value"></param>
        public void SetSquadName(string value)
        {
            squadName = value;
        }

        /// <summary>
        /// By default every goodie asks for a name when bought; subclasses can override this to
        /// skip naming.
        /// </summary>
        public virtual bool RequiresNaming(Player player)
        {
            return true;
        }

        /// <summary>
        /// Called when purchased - providing a name - so the player can do extra stuff.
        /// </summary>
        public virtual void OnPurchase(string name, Player player)
        {

        }

        /// <summary>
        /// Draws the icon for this goodie.
        /// </summary>
        /// <param name="tileX"></param>
        /// <param name="tileY"></param>
        /// <param name="transition"></param>
        public void DrawTerritoryIcon(int tileX, int tileY, float transition, bool isHumanOwned, float zombieLevel)
        {
            //Paranoia
            if (iconImage == null)
                return;

		    const float iconScale = 0.6f;
            const float bgScale = 0.5f;

            // Tile coordinates are scaled by TILESIZE into world units and then mapped to screen
            // coordinates. The PopLerp offsets shift the icon up and left as transition changes.
            Vector2 position = Helpers.GetCoordsFromWorld(tileX * Constants.TILESIZE, tileY * Constants.TILESIZE);
            position.X += Helpers.PopLerp(0.0f, -3.0f, -2.0f, transition);
            position.Y += Helpers.PopLerp(0.0f, -3.0f, -2.0f, transition);
            // With any zombie level above zero, the icon moves 19 units right.
            if (zombieLevel > 0f) position.X += 19.0f;
            Color col;

            //Draw a ring to indicate where new mercs are available
            if (transition > 0.0f)
            {
                // The drop-shadow ring, offset by (3,3), is drawn only while transition is above
                // zero, so an idle icon has no shadow.
                col = Helpers.fadeColor(new Color(0, 0, 0, 128), transition);
                Assets.screenManager.drawmanager.Draw(Sprites.menu.circle40, position + new Vector2(3, 3), col, 0.0f, bgScale + 0.1f);
            }

            // c1 and c2 swap as transition goes from 0 to 1. At 0 the inner disc is the mercs
            // colour and the outer ring and icon are white; at 1 it is the reverse.
            Color c1 = Helpers.Lerp(Constants.MERCSCOLOR, Color.White, transition);
            Color c2 = Helpers.Lerp(Color.White, Constants.MERCSCOLOR, transition);

            // Draw order gives the layering: outer ring at scale 0.57, inner disc at 0.5, then the
            // icon on top at 0.6.
            Assets.screenManager.drawmanager.Draw(Sprites.menu.circle40, position, c2, 0.0f, bgScale + 0.07f);
            Assets.screenManager.drawmanager.Draw(Sprites.menu.circle40, position, c1, 0.0f, bgScale);
            Assets.screenManager.drawmanager.Draw(iconImage, position, c2, 0.0f, iconScale);
        }

        public void DrawInfoBox(int tileX, int tileY)
        {
            // Without a name there is nothing to show in the tooltip.
            if (name == null)
                return;

            Vector2 position = Helpers.GetCoordsFromWorld(tileX * Constants.TILESIZE, tileY * Constants.TILESIZE);
            float distance = Helpers.GetDistanceActual(Assets.screenManager.inputmanager.MousePos.X,
                Assets.screenManager.inputmanager.MousePos.Y, (int)position.X, (int)position.Y);

            // The tooltip appears only when the mouse is within 14 units of the tile's screen
            // position. For example, at distance 15 nothing is drawn.
            int hotZone = 14;
            if (distance > hotZone)
                return;
            // Places the tooltip 22 right of and 14 above the tile centre.
            position.X += 22;
            position.Y -= 14;

            Assets.screenManager.drawmanager.DrawTooltip(position.X, position.Y,
                new string[] { name }, null, Constants.MERCSCOLOR, 1.0f);
        }
    }
}
