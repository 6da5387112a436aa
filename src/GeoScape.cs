/*
 * Runs the campaign world map: it either builds a new map or restores one from CampaignData, then
 * handles per-frame input, update and drawing while the map screen is active. A new map is made by
 * scattering spaced capitals and growing each territory outward one tile per round until no free
 * tiles remain. The easternmost capital then becomes the human base, and artillery, goodies and
 * research factors are seeded. The region grid, which holds a territory index in each cell, feeds
 * sprite selection, hover lookup, drawing and saving, so width and height must match its
 * dimensions. Mission results come back through ReturnToGeoscape, which can switch to refugee
 * selection until RefugeemodeDone returns the screen to orders.
 */
using System;
using System.Collections.Generic;

namespace TalnoNo
{
    public class GeoScape : Screen
    {
        /// <summary>
        /// Screen states that route input in UpdateInput and decide whether refugee lines are
        /// drawn; a new screen starts in orders, the enum's first value.
        /// </summary>
        enum GeoscapeState
        {
            orders,
            refugeeSelection,
        };

        /// <summary>
        /// Used as a negative rate for Helpers.Transition, so initialFade falls from 1 toward 0
        /// during the first frames of Draw.
        /// </summary>
        const float INITIALFADETIME = 0.8f;
        /// <summary>
        /// Shared cap for three loops: region growth rounds, city placement tries and random
        /// direction draws.
        /// </summary>
        const int ATTEMPTS = 8192;

        GeoscapeState geoscapeState;
        int dateYear;
        int dateMonth;
        public int DateYear { get { return dateYear; } }
        public int DateMonth { get { return dateMonth; } }
        /// <summary>
        /// Sets the date directly with no range check; elsewhere dateMonth stays in 0 to 11 through
        /// TimeAdvance and is read as a zero-based month by DrawDate.
        /// </summary>
        public void MP_SetDate( int year, int month )
        {
            dateYear  = year;
            dateMonth = month;
        }
        /// <summary>
        /// Created from the modifiers in the constructor, then replaced by the saved player when a
        /// save is loaded.
        /// </summary>
        Player player;
        public Player player1 { get { return player; } }
        GeoControlBox geoControlbox;
        GeoDisplay geoDisplay;
        FilterWindow filterWindow;
        HelpSystem helpSystem;
        public HelpSystem helpsystem { get { return helpSystem; } }
        /// <summary>
        /// Defaults for new maps; LoadMap replaces both with the saved grid's dimensions, so every
        /// grid-sized array built later follows the save.
        /// </summary>
        int width = Constants.GEO_WIDTH;
        int height = Constants.GEO_HEIGHT;
        public int Width { get { return width; } }
        public int Height { get { return height; } }
        int maxCities = Constants.GEO_MAXCITIES;
        readonly int CITYBUFFER = Constants.GEO_CITYBUFFER;
        readonly int BORDERBUFFER = Constants.GEO_BORDERBUFFER;
        /// <summary>
        /// Tile under the mouse, recomputed each UpdateInput; an axis is -1 when the mouse is off
        /// the map on that axis.
        /// </summary>
        int cursorX;
        public int CursorX { get { return cursorX; } }
        int cursorY;
        public int CursorY { get { return cursorY; } }
        /// <summary>
        /// Index of the territory whose assault is under way, or -1. It is saved, and on load a
        /// value of 0 or more makes the constructor send the first zeppelin back there.
        /// ReturnToGeoscape resets it.
        /// </summary>
        public int currentAssaultTerritory = -1;

        Territory[] territories;
        public Territory[] Territories { get { return territories; } }
        /// <summary>
        /// Territory index per tile, indexed [x, y]; -1 marks a tile no territory has claimed.
        /// </summary>
        int[,] regions;
        public int[,] Regions { get { return regions; } }
        /// <summary>
        /// Territory under the cursor, or -1. Only UpdateHoverTerritory sets it, while the debug
        /// keys, Update and Draw read it.
        /// </summary>
        int hoverTerritory = -1;
        /// <summary>
        /// Border sprite and rotation per tile, filled once by GenerateTileSprites from the
        /// finished region grid.
        /// </summary>
        SpriteData[,] regionSprites;
        Cardinal[,] regionSpriteDirections;
        /// <summary>
        /// doHoverdraw gates the filter window's input and drawing, and doHoverTerritory gates the
        /// hover highlight; SetHoverDraw sets both at once.
        /// </summary>
        bool doHoverdraw;
        bool doHoverTerritory;
        RefugeeMode refugeeMode;
        /// <summary>
        /// Opacity of the black fade-in overlay; it starts fully opaque and is drawn only while
        /// above 0.
        /// </summary>
        float initialFade = 1;
        Camera camera;
        /// <summary>
        /// While true, Update and Draw return at once; ReturnToGeoscape clears it.
        /// </summary>
        bool isDormant;
        public Camera camera1 { get { return camera; } }
        /// <summary>
        /// Set from the loaded mod on a new game or from the save on load; SaveGame writes the
        /// currently loaded mod name instead of this field.
        /// </summary>
        string modName;
        string saveFilename;
        public int HoverTerritory { get { return hoverTerritory; } }
        public string ModName { get { return modName; } }
        public void SetModName( string mod ) { modName = mod; }

        public string SaveFilename { get { return saveFilename; } }

        /// <summary>
        /// Builds a new campaign when saveData is null and otherwise restores player and map from
        /// the save. Both paths then share the same setup of territories, UI, camera and music, and
        /// end by picking the control box mode.
        /// </summary>
        public GeoScape( CampaignData saveData, int maxVictoryPoints, bool[] modifiers )
        {
            player = new Player( modifiers );

            string logString;
            if( saveData == null )
            {
                saveFilename = StorageManager.GetAvailableSaveName( Constants.profileData != null ? Constants.profileData.name : null );

                if( !String.IsNullOrEmpty( Constants.loadedModName ) )
                {
                    modName = Constants.loadedModName;
                }

                if( Constants.profileData != null )
                {
                    player.Name = Constants.profileData.name;
                }

                // Starting scientists are granted only when the constant is positive.
                if( Constants.SCI_STARTINGAMOUNT > 0 )
                {
                    player.AddScientists( Constants.SCI_STARTINGAMOUNT );
                }

                player.SetVictoryPoints( maxVictoryPoints );

                player.cards = player.GenerateCards();
                

                GenerateNewMap();

                // The log header uses the real start date. DateTime months run 1 to 12, so one is
                // subtracted to fit GetMonthName's zero-based index; for example, March (3)
                // becomes 2.
                DateTime currentDate = DateTime.Today.Date;
                logString = String.Format( "Atom Zombie Smasher\nCommander:  {0}\nStart date: {1} {2}, {3}\nZeppelin:   {4}\nCodename:   {5}\n\n",
                    player.Name,
                    Helpers.GetMonthName( currentDate.Month - 1 ),
                    currentDate.Day,
                    currentDate.Year,
                    player.ZeppelinName,
                    SaveFilename );

                // Lists enabled campaign modifiers under a single header, which is added when the
                // first enabled one is found. Flags at positions at or beyond the enum's count are
                // ignored, so CAMPAIGNMODIFIERNAMES is only indexed below that count.
                bool hasModifier = false;
                int modCount = Enum.GetValues( typeof( CampaignModifier ) ).Length;
                for( int i = 0; i < player.GameModifiers.Length; i++ )
                {
                    if( i <= modCount - 1 )
                    {
                        if( player.GameModifiers[i] )
                        {
                            if( hasModifier == false )
                            {
                                hasModifier = true;
                                logString += "Campaign modifiers:\n";
                            }
                            logString += String.Format( "- {0}\n", Constants.CAMPAIGNMODIFIERNAMES[i] );
                        }
                    }
                }
                player.AddLog( logString );

                // The llama modifier unlocks both llama milestones from the start.
                if( Helpers.GameFlag( CampaignModifier.llamas, player.GameModifiers ) )
                {
                    player.SetMilestone( MilestoneTypes.VM_LlamaPurchaseable, true );
                    player.SetMilestone( MilestoneTypes.VM_LlamaBomb, true );
                }


                // a milestone setting of 0 enables the milestone at the start
                if( Constants.MS_CATBIRD == 0 ) { player.SetMilestone( MilestoneTypes.VM_Catbird, true ); }
                if( Constants.MS_CABIN == 0 ) { player.SetMilestone( MilestoneTypes.VM_Cabin, true ); }
                if( Constants.MS_LLAMABOMB == 0 ) { player.SetMilestone( MilestoneTypes.VM_LlamaBomb, true ); }
                if( Constants.MS_RESEARCH == 0 ) { player.SetMilestone( MilestoneTypes.VM_Research, true ); }
                if( Constants.MS_ELEPHANTBIRD == 0 ) { player.SetMilestone( MilestoneTypes.VM_Elephantbird, true ); }
                if( Constants.MS_SUPERZOMBIES == 0 ) { player.SetMilestone( MilestoneTypes.VM_Superzombies, true ); }
                if( Constants.MS_EXPLOSIVEBUILDINGS == 0 ) { player.SetMilestone( MilestoneTypes.VM_ExplosiveBuildings, true ); }
                if( Constants.MS_BIGOUTBREAKS == 0 ) { player.SetMilestone( MilestoneTypes.VM_BigOutbreaks, true ); }

                // force campaign modifiers
                if( Constants.FORCE_NOQUARTER > 0 ) { player.SetGameModifiers( CampaignModifier.noQuarter, true ); }
                if( Constants.FORCE_PERMADEATH > 0 ) { player.SetGameModifiers( CampaignModifier.permadeath, true ); }
                if( Constants.FORCE_COMBATANT > 0 ) { player.SetGameModifiers( CampaignModifier.combatant, true ); }
                if( Constants.FORCE_CHOOSER > 0 ) { player.SetGameModifiers( CampaignModifier.chooser, true ); }
                // Hot start unlocks every milestone whose constant is 0 or more, so a negative
                // milestone constant keeps it locked even here. The unconditional block above only
                // unlocks constants of exactly 0, and only this block covers VM_LlamaPurchaseable.
                if( Helpers.GameFlag( CampaignModifier.hotStart, player.GameModifiers ) )
                {
                    if( Constants.MS_CATBIRD >= 0 ) { player.SetMilestone( MilestoneTypes.VM_Catbird, true ); }
                    if( Constants.MS_CABIN >= 0 ) { player.SetMilestone( MilestoneTypes.VM_Cabin, true ); }
                    if( Constants.MS_LLAMABOMB >= 0 ) { player.SetMilestone( MilestoneTypes.VM_LlamaBomb, true ); }
                    if( Constants.MS_RESEARCH >= 0 ) { player.SetMilestone( MilestoneTypes.VM_Research, true ); }
                    if( Constants.MS_ELEPHANTBIRD >= 0 ) { player.SetMilestone( MilestoneTypes.VM_Elephantbird, true ); }
                    if( Constants.MS_SUPERZOMBIES >= 0 ) { player.SetMilestone( MilestoneTypes.VM_Superzombies, true ); }
                    if( Constants.MS_EXPLOSIVEBUILDINGS >= 0 ) { player.SetMilestone( MilestoneTypes.VM_ExplosiveBuildings, true ); }
                    if( Constants.MS_BIGOUTBREAKS >= 0 ) { player.SetMilestone( MilestoneTypes.VM_BigOutbreaks, true ); }
                    if( Constants.MS_LLAMAPURCHASEABLE >= 0 ) { player.SetMilestone( MilestoneTypes.VM_LlamaPurchaseable, true ); }
                }

                // With hot start or the all-mercs override, every merc in the generated pool is
                // bought at once under a fresh squad name, and the goodie pool is cleared
                // afterward.
                if( Helpers.GameFlag( CampaignModifier.hotStart, player.GameModifiers )
                    || Constants.FORCE_ALLMERCS > 0 )
                {
                    List<Goodie> mercPool = player.GenerateMercPool();
                    for( int i = 0; i < mercPool.Count; i++ )
                    {
                        mercPool[i].OnPurchase( Assets.screenManager.namegenerator.GenerateSquadName(), player );
                    }
                    player.ClearGoodiePool();
                }
            }
            else
            {
                player = saveData.player;
                // Besides the map and date, LoadMap resets width and height from the saved grid,
                // which the sprite arrays and camera below depend on.
                LoadMap( saveData );
            }

            // Runs for new and loaded maps alike; for a loaded map this is the only place
            // territories receive the region grid.
            for( int i = 0; i < territories.Length; i++ )
            {
                territories[i].Initialize( regions, i );
            }

            // These are built only after the map exists, since GenerateTileSprites reads the
            // region grid and its dimensions.
            geoControlbox = new GeoControlBox( player, this );
            GenerateTileSprites();

            helpSystem = new HelpSystem();
            refugeeMode = new RefugeeMode( this );
            geoDisplay = new GeoDisplay( regions, territories.Length );

            // Camera bounds use the map's tile width and height, which on load come from the saved
            // grid.
            camera = new Camera( width, height, Constants.CAM_GEOMAXCAMDIST, Constants.CAM_GEOMINCAMDIST );
            camera.ResetCameraSnap();

            // Choosing save in the filter window runs SaveGameAndQuit.
            filterWindow = new FilterWindow( player, SaveGameAndQuit );
            filterWindow.researchButtonAvailable = true;
            filterWindow.llamaButtonAvailable = true;
            filterWindow.Activate();
            Assets.screenManager.audiomanager.PlayMusic( MusicTypes.worldmap );

            // A loaded game starts the control box in inactive mode. If an assault was under way
            // when saved, the first zeppelin, cast to AssaultZeppelin, is sent back to that
            // territory. Only a new game opens in start mode.
            if( saveData != null )
            {
                if( currentAssaultTerritory >= 0 )
                {
                    geoControlbox.ActivateMode( (int)GeoControlBox.GeoMode.Inactive, null );
                    ( player.Zeppelins[0] as AssaultZeppelin ).GotoTerritory( currentAssaultTerritory );
                    return;
                }
                geoControlbox.ActivateMode( (int)GeoControlBox.GeoMode.Inactive, null );
                return;
            }
            geoControlbox.ActivateMode( (int)GeoControlBox.GeoMode.Start, null );
        }

        /// <summary>
        /// Copies map, date and assault state from the save. Each territory's population is set
        /// again to its own value, so SetPopulation's own logic runs on the loaded figure.
        /// </summary>
        void LoadMap( CampaignData saveData )
        {
            modName = saveData.modName;
            saveFilename = saveData.savefile;
            regions = saveData.regions;
            territories = saveData.territories;
            dateMonth = saveData.dateMonth;
            dateYear = saveData.dateYear;
            currentAssaultTerritory = saveData.currentAssaultTerritory;
            width = regions.GetLength( 0 );
            height = regions.GetLength( 1 );
            for( int i = 0; i < territories.Length; i++ )
            {
                territories[i].SetPopulation( territories[i].Population );
            }
            player.LoadPlayerData();
        }

        /// <summary>
        /// Order matters here. Capitals fix the territory count, regions grow from the capitals,
        /// and territories receive the finished grid. The human base and neighbour lists come next,
        /// and artillery is placed before goodies so the goodie search's ArtyLocations test runs
        /// after artillery placement.
        /// </summary>
        void GenerateNewMap()
        {
            Point[] capitals = GenerateCapitals();
            territories = new Territory[capitals.Length];
            for( int i = 0; i < territories.Length; i++ )
            {
                territories[i] = new Territory( capitals[i], i );
            }
            GenerateRegions();

            for( int i = 0; i < territories.Length; i++ )
            {
                territories[i].Initialize( regions, i );
            }

            InitializeGeo();
            PopulateArtillery();
            PopulateGoodies();
            PopulateResearchFactors();
        }

        /// <summary>
        /// Sets the research and llama button flags to the same value.
        /// </summary>
        public void ShowResearchLlamaButton( bool value )
        {
            filterWindow.researchButtonAvailable = value;
            filterWindow.llamaButtonAvailable = value;
        }

        /// <summary>
        /// Forces the active card into llama use, then returns the control box to its previous
        /// mode.
        /// </summary>
        public void GotoLlamaMode()
        {
            player.ActiveCard.ForceLlama( true );
            geoControlbox.GotoPreviousMode( null, null );
        }

        /// <summary>
        /// Months run 0 to 11, and advancing past 11 wraps to 0 and adds a year; for example, month
        /// 11 of year 2 becomes month 0 of year 3.
        /// </summary>
        public void TimeAdvance()
        {
            dateMonth++;
            if( dateMonth > 11 )
            {
                dateMonth = 0;
                dateYear++;
            }
        }

        /// <summary>
        /// Builds a pool from the per-type counts, then draws goodies in random order so no type is
        /// placed first every time. Each pass removes one goodie, so the loop runs exactly as many
        /// times as the pool holds.
        /// </summary>
        void PopulateGoodies()
        {
            List<Goodie> goodies = new List<Goodie>();
            for( int i = 0; i < Constants.GAME_GOODIEAMOUNT_SNIPERS; i++ )
            {
                goodies.Add( new GdSnipers() );
            }
            for( int i = 0; i < Constants.GAME_GOODIEAMOUNT_INFANTRY; i++ )
            {
                goodies.Add( new GdInfantry() );
            }
            for( int i = 0; i < Constants.GAME_GOODIEAMOUNT_LANDMINES; i++ )
            {
                goodies.Add( new GdLandmine() );
            }

            while( goodies.Count > 0 )
            {
                int newGood = Helpers.RandInt( 0, goodies.Count );
                // A -1 result means every territory already holds a goodie; the drawn goodie is
                // then dropped.
                int targetTerritory = FindTerritoryInBounds( goodies[newGood].MinX, goodies[newGood].MaxX );
                if( targetTerritory < 0 )
                {
                    goodies.RemoveAt( newGood );
                    continue;
                }
                territories[targetTerritory].SetGoodie( goodies[newGood] );
                goodies.RemoveAt( newGood );
            }
        }

        /// <summary>
        /// Picks artillery sites among territories not owned by humans. Nine draws are made with
        /// replacement, so one territory can be chosen more than once.
        /// </summary>
        void PopulateArtillery()
        {
            int artyCount = 9;
            List<int> candidateTerritories = new List<int>();
            for( int i = 0; i < territories.Length; ++i )
            {
                if( territories[i].Owner == Faction.human )
                {
                    continue;
                }
                candidateTerritories.Add( i );
            }
            for( int i = 0; i < artyCount; i++ )
            {
                // RandInt's upper bound is exclusive here, as the result is used directly as a
                // list index.
                int randomCity = Helpers.RandInt( 0, candidateTerritories.Count );
                territories[candidateTerritories[randomCity]].SetArtyLocation();
            }
        }

        /// <summary>
        /// Turns fractional bounds into tile columns; for example, width 40 with 0.25 and 0.5 gives
        /// columns 10 to 20 inclusive. The first pass wants a capital in those columns with neither
        /// goodie nor artillery. The fallback takes any territory without a goodie, anywhere,
        /// artillery or not. It returns -1 only when all territories have one.
        /// </summary>
        int FindTerritoryInBounds( float minX, float maxX )
        {
            int widthMin = (int)( regions.GetLength( 0 ) * minX );
            int widthMax = (int)( regions.GetLength( 0 ) * maxX );
            for( int i = 0; i < territories.Length; i++ )
            {
                if( territories[i].CapitalPosition.X >= widthMin && territories[i].CapitalPosition.X <= widthMax )
                {
                    if( territories[i].goodie1 == null && territories[i].ArtyLocations == null )
                    {
                        return i;
                    }
                }
            }
            for( int i = 0; i < territories.Length; i++ )
            {
                if( territories[i].goodie1 == null )
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Gives each territory a research factor from its capital's horizontal position across the
        /// map, rounded to one decimal, so 1.37 becomes 1.4.
        /// </summary>
        void PopulateResearchFactors()
        {
            for( int i = 0; i < territories.Length; i++ )
            {
                int X = territories[i].CapitalPosition.X;
                // X over width gives 0 at the west edge and rises toward 1 eastward; Clamp bounds
                // it before the lookup.
                float transition = Helpers.Clamp( (float)X / width );
                float factor = GetResearchFactor( transition );
                factor = (float)Math.Round( factor, 1 );
                territories[i].SetResearchFactor( factor );
            }
        }

        /// <summary>
        /// Piecewise linear. West of the cutoff the factor moves from MAXFACTOR to MIDFACTOR, and
        /// east of it from MIDFACTOR to MINFACTOR. Each half is rescaled to 0 to 1. With a cutoff
        /// of 0.5, transition 0.25 becomes 0.5, halfway from MAX to MID, and 0.75 becomes 0.5 in
        /// the second half, halfway from MID to MIN.
        /// </summary>
        float GetResearchFactor( float transition )
        {
            if( transition < Constants.GAME_RESEARCH_MAPCUTOFFPOINT )
            {
                float specialTransition = transition * ( 1f / Constants.GAME_RESEARCH_MAPCUTOFFPOINT );
                return Helpers.Lerp( Constants.GAME_RESEARCH_MAXFACTOR, Constants.GAME_RESEARCH_MIDFACTOR, specialTransition );
            }
            else
            {
                float specialTransition = ( transition - Constants.GAME_RESEARCH_MAPCUTOFFPOINT ) * ( 1f / ( 1f - Constants.GAME_RESEARCH_MAPCUTOFFPOINT ) );
                return Helpers.Lerp( Constants.GAME_RESEARCH_MIDFACTOR, Constants.GAME_RESEARCH_MINFACTOR, specialTransition );
            }
        }

        /// <summary>
        /// Does nothing when the territory has no goodie. Otherwise it opens a contract screen for
        /// the goodie and clears it, so a goodie is granted only once.
        /// </summary>
        public void GiveGoodie( int territoryToCapture )
        {
            if( Territories[territoryToCapture].goodie1 == null )
            {
                return;
            }
            Assets.screenManager.AddScreen( new MercContract( Territories[territoryToCapture].goodie1, player ) );
            Territories[territoryToCapture].ClearGoodie();
        }

        /// <summary>
        /// Turns both hover flags on or off together, whereas SetHoverDrawTerritory changes only
        /// the territory highlight.
        /// </summary>
        public void SetHoverDraw( bool value )
        {
            doHoverdraw = value;
            doHoverTerritory = value;
        }

        public void SetHoverDrawTerritory( bool value )
        {
            doHoverTerritory = value;
        }

        public void SetDormant( bool value )
        {
            isDormant = value;
        }

        /// <summary>
        /// Hands this screen to the filter window before base initialization runs.
        /// </summary>
        public override void Initialize()
        {
            filterWindow.SetGeoscape( this );

            base.Initialize();
        }

        /// <summary>
        /// The capital with the largest X becomes the human starting base. A strict greater-than
        /// means ties go to the lower index. If every capital has X of 0, easternmost stays -1.
        /// </summary>
        void InitializeGeo()
        {
            int maxX = 0;
            int easternmost = -1;
            for( int i = 0; i < territories.Length; i++ )
            {
                if( territories[i].CapitalPosition.X > maxX )
                {
                    maxX = territories[i].CapitalPosition.X;
                    easternmost = i;
                }
            }

            territories[easternmost].SetOwner( Faction.human );
            territories[easternmost].SetHumanBase( true );

            // Every territory's neighbour list is computed after the base is assigned, from
            // Helpers.GetAllFreeNeighbors over this screen.
            for( int i = 0; i < territories.Length; i++ )
            {
                territories[i].SetNeighbors( Helpers.GetAllFreeNeighbors( this, i ) );
            }
        }

        #region Draw Tiles
        /// <summary>
        /// Works out each tile's border sprite once, so Draw only looks it up. The region grid must
        /// be final before this runs.
        /// </summary>
        void GenerateTileSprites()
        {
            regionSpriteDirections = new Cardinal[width, height];
            regionSprites = new SpriteData[width, height];
            for( int Y = 0; Y < height; Y++ )
            {
                for( int X = 0; X < width; X++ )
                {
                    if( X >= 0 && X <= width - 1 && Y >= 0 && Y <= height - 1 )
                    {
                        Cardinal direction;
                        SpriteData targetSprite = GetTileSprite( X, Y, Regions[X, Y], out direction );
                        regionSprites[X, Y] = targetSprite;
                        regionSpriteDirections[X, Y] = direction;
                    }
                }
            }
        }

        /// <summary>
        /// Classifies a tile by which of its eight neighbours share its territory, with up meaning
        /// y + 1. Tests run from most open sides to fewest: dead end (three sides open), corner
        /// (two touching sides), straight, elbow (only a diagonal open) and otherwise blank. The
        /// order matters because a later test such as right == false would also match dead ends and
        /// corners. The returned direction rotates the sprite.
        /// </summary>
        SpriteData GetTileSprite( int x, int y, int territoryIndex, out Cardinal direction )
        {
            bool downLeft = BelongsToTile( x - 1, y - 1, territoryIndex );
            bool down = BelongsToTile( x, y - 1, territoryIndex );
            bool downRight = BelongsToTile( x + 1, y - 1, territoryIndex );
            bool left = BelongsToTile( x - 1, y, territoryIndex );
            bool right = BelongsToTile( x + 1, y, territoryIndex );
            bool upLeft = BelongsToTile( x - 1, y + 1, territoryIndex );
            bool up = BelongsToTile( x, y + 1, territoryIndex );
            bool upRight = BelongsToTile( x + 1, y + 1, territoryIndex );

            #region SINGLE DEADEND
            // Also catches a tile open on all four sides, which becomes a north dead end. A tile
            // whose only same-territory cardinal neighbour is below also lands here.
            if( up == false && left == false && right == false )
            {
                direction = Cardinal.north;
                return Sprites.geoscape.tileDeadend;
            }
            if( down == false && left == false && right == false )
            {
                direction = Cardinal.south;
                return Sprites.geoscape.tileDeadend;
            }
            if( left == false && up == false && down == false )
            {
                direction = Cardinal.west;
                return Sprites.geoscape.tileDeadend;
            }
            if( right == false && up == false && down == false )
            {
                direction = Cardinal.east;
                return Sprites.geoscape.tileDeadend;
            }
            #endregion

            #region SINGLE CORNER
            // A corner needs the two closed-off sides' opposites to be shared; for example, up and
            // left open with right and down shared gives a north corner.
            if( up == false && left == false )
            {
                if( right == true )
                {
                    if( down == true )
                    {
                        direction = Cardinal.north;
                        return Sprites.geoscape.tileCorner;
                    }
                }
            }

            if( up == false )
            {
                if( left == true && right == false )
                {
                    if( down == true )
                    {
                        direction = Cardinal.east;
                        return Sprites.geoscape.tileCorner;
                    }
                }
            }
            if( up == true && left == false )
            {
                if( right == true && down == false )
                {
                    direction = Cardinal.west;
                    return Sprites.geoscape.tileCorner;
                }
            }

            if( up == true )
            {
                if( left == true && right == false && down == false )
                {
                    direction = Cardinal.south;
                    return Sprites.geoscape.tileCorner;
                }
            }
            #endregion

            #region STRAIGHT
            // Remaining tiles with any open side take the first matching rotation here, including
            // tiles open on two opposite sides, such as up and down, which become east.
            if( right == false )
            {
                direction = Cardinal.south;
                return Sprites.geoscape.tileStraight;
            }
            if( left == false )
            {
                direction = Cardinal.north;
                return Sprites.geoscape.tileStraight;
            }
            if( up == false )
            {
                direction = Cardinal.east;
                return Sprites.geoscape.tileStraight;
            }
            if( down == false )
            {
                direction = Cardinal.west;
                return Sprites.geoscape.tileStraight;
            }
            #endregion

            #region ELBOW
            // All four sides are shared by now, so only a missing diagonal neighbour still needs a
            // border piece.
            if( upLeft == false )
            {
                direction = Cardinal.north;
                return Sprites.geoscape.tileElbow;
            }

            if( upRight == false )
            {
                direction = Cardinal.east;
                return Sprites.geoscape.tileElbow;
            }

            if( downRight == false )
            {
                direction = Cardinal.south;
                return Sprites.geoscape.tileElbow;
            }

            if( downLeft == false )
            {
                direction = Cardinal.west;
                return Sprites.geoscape.tileElbow;
            }
            #endregion

            // A tile surrounded on all eight sides gets the blank sprite.
            direction = Cardinal.north;
            return Sprites.blank;
        }

        /// <summary>
        /// Tiles outside the map count as belonging, so the map edge draws no border. Inside, a
        /// tile belongs when its region value equals territoryIndex.
        /// </summary>
        bool BelongsToTile( int x, int y, int territoryIndex )
        {
            if( x < 0 || x > width - 1 || y < 0 || y > height - 1 )
            {
                return true;
            }
            try
            {
                if( regions[x, y] == territoryIndex )
                {
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }
        #endregion

        #region Generate landmass
        /// <summary>
        /// Resets every tile to -1, then stamps each capital's tile with its territory index as the
        /// seed for growth. A capital outside the grid is left unstamped.
        /// </summary>
        void InitializeRegions()
        {
            regions = new int[width, height];
            for( int X = 0; X < width; X++ )
            {
                for( int Y = 0; Y < height; Y++ )
                {
                    regions[X, Y] = -1;
                }
            }

            for( int i = 0; i < territories.Length; i++ )
            {
                try
                {
                    regions[territories[i].CapitalPosition.X, territories[i].CapitalPosition.Y] = i;
                }
                catch{}
            }
        }

        /// <summary>
        /// Grows territories like a flood fill. Each round, every territory still growing claims
        /// one free tile beside its land, so sizes stay close. A territory that finds no free tile
        /// is marked finished for good, since claimed tiles never become free again. Growth stops
        /// when all are finished or after ATTEMPTS rounds, and any tile left unclaimed stays -1.
        /// </summary>
        void GenerateRegions()
        {
            InitializeRegions();
            if( territories == null )
            {
                return;
            }
            bool[] outOfMap = new bool[territories.Length];
            int outOfMapCount = 0;
            for( int attempts = 0; attempts < ATTEMPTS; attempts++ )
            {
                for( int i = 0; i < territories.Length; i++ )
                {
                    if( outOfMap[i] == true )
                    {
                        continue;
                    }
                    // The frontier of territory i is its own tiles that have at least one free
                    // cross neighbour. It is rebuilt by a full grid scan for each territory every
                    // round.
                    List<Point> landPoints = new List<Point>();
                    for( int X = 0; X < width; X++ )
                    {
                        for( int Y = 0; Y < height; Y++ )
                        {
                            if( X >= 0 && X <= regions.GetLength( 0 ) - 1 && Y >= 0 && Y <= regions.GetLength( 1 ) - 1 )
                            {
                                if( regions[X, Y] != i )
                                {
                                    continue;
                                }
                            }
                            if( TileHasFreeNeighbor( X, Y ) == false )
                            {
                                continue;
                            }
                            landPoints.Add( new Point( X, Y ) );
                        }
                    }
                    int candidateX;
                    int candidateY;
                    FindRegionCandidate( landPoints.ToArray(), out candidateX, out candidateY );
                    // No candidate marks the territory finished and counts it, so it is skipped in
                    // every later round.
                    if( candidateX < 0 || candidateY < 0 )
                    {
                        outOfMap[i] = true;
                        outOfMapCount += 1;
                        continue;
                    }
                    else
                    {
                        if( candidateX >= 0 && candidateX <= regions.GetLength( 0 ) - 1 && candidateY >= 0 && candidateY <= regions.GetLength( 1 ) - 1 )
                        {
                            regions[candidateX, candidateY] = i;
                        }
                    }
                }

                if( outOfMapCount >= territories.Length )
                {
                    break;
                }
            }
        }

        /// <summary>
        /// True when any of the four cross neighbours is inside the map and unclaimed.
        /// </summary>
        bool TileHasFreeNeighbor( int x, int y )
        {
            for( int i = 0; i < 4; i++ )
            {
                int newX = x + Helpers.surroundingCross( i ).X;
                int newY = y + Helpers.surroundingCross( i ).Y;
                if( IsTileInBorders( newX, newY ) == false )
                {
                    continue;
                }
                if( regions[newX, newY] >= 0 )
                {
                    continue;
                }
                return true;
            }
            return false;
        }

        bool IsTileInBorders( int X, int Y )
        {
            if( X < 0 || X > width - 1 || Y < 0 || Y > height - 1 )
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// In-place Fisher–Yates shuffle: k is drawn from 0 to n - 1 before n is decremented, so
        /// each slot swaps with itself or a slot below it.
        /// </summary>
        public void ShuffleArray( Point[] points )
        {
            int n = points.Length;
            while( n > 1 )
            {
                int k = Helpers.random.Next( n );
                n--;
                int newX = points[n].X;
                int newY = points[n].Y;
                points[n] = points[k];
                points[k].X = newX;
                points[k].Y = newY;
            }
        }

        /// <summary>
        /// Walks the shuffled frontier and tries the four directions of each tile in random order,
        /// returning the first free in-bounds neighbour. Callers pass only tiles that had a free
        /// neighbour, so the first tile normally succeeds. A result of (-1, -1) means the input was
        /// empty or no free neighbour was found.
        /// </summary>
        void FindRegionCandidate( Point[] currentPoints, out int outX, out int outY )
        {
            if( currentPoints.Length <= 0 )
            {
                outX = -1;
                outY = -1;
                return;
            }

            ShuffleArray( currentPoints );

            int currentPoint = 0;
            for( int CHECKEDTILES = 0; CHECKEDTILES < currentPoints.Length; CHECKEDTILES++ )
            {
                int[] directions = getRandomSearchDirections();
                for( int tries = 0; tries < directions.Length; tries++ )
                {
                    int newX = currentPoints[currentPoint].X + Helpers.surroundingCross( directions[tries] ).X;
                    int newY = currentPoints[currentPoint].Y + Helpers.surroundingCross( directions[tries] ).Y;

                    if( IsTileInBorders( newX, newY ) == false )
                    {
                        continue;
                    }

                    if( regions[newX, newY] >= 0 )
                    {
                        continue;
                    }

                    outX = newX;
                    outY = newY;
                    return;
                }
                currentPoint++;
            }
            outX = -1;
            outY = -1;
        }

        /// <summary>
        /// Returns 0 to 3 in random order by rejection sampling. In practice all four directions
        /// are found long before ATTEMPTS runs out.
        /// </summary>
        int[] getRandomSearchDirections()
        {
            List<int> dirs = new List<int>();
            for( int tries = 0; tries < ATTEMPTS; tries++ )
            {
                int newDir = Helpers.RandInt( 0, 4 );
                bool isNew = true;
                for( int i = 0; i < dirs.Count; i++ )
                {
                    if( dirs[i] == newDir )
                    {
                        isNew = false;
                        break;
                    }
                }
                if( isNew )
                {
                    dirs.Add( newDir );

                    if( dirs.Count >= 4 )
                    {
                        return dirs.ToArray();
                    }
                }
            }

            return dirs.ToArray();
        }

        /// <summary>
        /// Places up to maxCities capitals. A failed placement is skipped, so the territory count
        /// can be lower than maxCities.
        /// </summary>
        Point[] GenerateCapitals()
        {
            List<Point> capitals = new List<Point>();
            Point newCapital;
            for( int i = 0; i < maxCities; i++ )
            {
                newCapital = generateCandidateCity( capitals );
                if( newCapital.X < 0 || newCapital.Y < 0 )
                {
                    //  no room left but we're done anyway
                    continue;
                }
                capitals.Add( newCapital );
            }
            return capitals.ToArray();
        }

        /// <summary>
        /// Draws random positions at least BORDERBUFFER from the low edges, with width or height
        /// minus BORDERBUFFER as the upper bound. A true result from GetDistanceCheap against any
        /// existing city rejects the candidate, and after ATTEMPTS rejections the method returns
        /// (-1, -1).
        /// </summary>
        Point generateCandidateCity( List<Point> existingCities )
        {
            for( int attempts = 0; attempts < ATTEMPTS; attempts++ )
            {
                Point newCandidate = new Point( Helpers.RandInt( BORDERBUFFER, width - BORDERBUFFER ), Helpers.RandInt( BORDERBUFFER, height - BORDERBUFFER ) );
                bool valid = true;

                for( int i = 0; i < existingCities.Count; i++ )
                {
                    if( Helpers.GetDistanceCheap( newCandidate.X, newCandidate.Y, existingCities[i].X, existingCities[i].Y, CITYBUFFER ) )
                    {
                        valid = false;
                        break;
                    }
                }

                if( valid )
                {
                    //  we found a valid candidate
                    return newCandidate;
                }
            }

            //  we've run out of attempts, city invalid
            return new Point( -1, -1 );
        }
        #endregion

        #region Input and Update
        /// <summary>
        /// Each frame runs in order: cursor tile, help, camera, filter window, hover, the current
        /// state's handler, and then shortcut keys.
        /// </summary>
        public override void UpdateInput( float elapsedTime, InputManager inputManager )
        {
            double outX;
            double outY;
            Helpers.GetWorldFromMouse( ScreenManager.inputmanager.MousePos.X, ScreenManager.inputmanager.MousePos.Y, out outX, out outY );
            // World coordinates are offset by half a tile before dividing; with TILESIZE 16, world
            // x 23 gives (23 + 8) / 16 = 1. An off-map result becomes -1 on that axis.
            cursorX = (int)( ( outX + Constants.TILESIZE / 2 ) / Constants.TILESIZE );
            if( cursorX < 0 || cursorX > width - 1 )
            {
                cursorX = -1;
            }
            cursorY = (int)( ( outY + Constants.TILESIZE / 2 ) / Constants.TILESIZE );
            if( cursorY < 0 || cursorY > height - 1 )
            {
                cursorY = -1;
            }

            helpSystem.UpdateInput( elapsedTime, inputManager, player );
            camera.UpdateInput( elapsedTime, inputManager, cursorX, cursorY );
            // The filter window takes input only while hover drawing is on.
            if( doHoverdraw )
            {
                filterWindow.UpdateInput( elapsedTime, inputManager );
            }

            UpdateHoverTerritory( elapsedTime, inputManager, cursorX, cursorY );
            // By state, only the control box or refugee mode receives input.
            switch( geoscapeState )
            {
            case GeoscapeState.orders:
                geoControlbox.UpdateInput( elapsedTime, inputManager, cursorX, cursorY );
                break;
            case GeoscapeState.refugeeSelection:
                refugeeMode.UpdateBaseInput( elapsedTime, true, inputManager, cursorX, cursorY, null, 0 );
                break;
            }

            // K spends 3 supplies to reset a hovered territory that has zombies, setting
            // population to 0 and clearing its zombie level. With fewer than 3 supplies or no
            // zombies, nothing happens.
            if( inputManager.PressK && hoverTerritory >= 0 && player.Supplies >= 3 )
            {
                if( territories[hoverTerritory].ZombieLevel > 0 )
                {
                    player.AddSupplies( -3 );
                    territories[hoverTerritory].SetPopulation( 0 );
                    territories[hoverTerritory].ClearZombieLevel();
                }
            }

            // Under the chooser modifier, Enter or middle click in orders state, with this screen
            // on top, opens the merc chooser. An active card with SuperArty blocks this with a
            // popup and ends this frame's input early.
            if( Helpers.GameFlag( CampaignModifier.chooser, player.GameModifiers ) )
            {
                if( inputManager.PressEnter || inputManager.MouseMiddleClick )
                {
                    if( geoscapeState == GeoscapeState.orders )
                    {
                        if( Assets.screenManager.IsTopScreen( this ) )
                        {
                            if( player.ActiveCard.SuperArty )
                            {
                                Assets.screenManager.audiomanager.PlaySound( "elephantready" );
                                Assets.screenManager.AddScreen( new Popup( "ELEPHANTBIRD PROTOCOL", "The Elephantbird awakened and cannot be disarmed." ) );
                                return;
                            }
                            else
                            {
                                Assets.screenManager.AddScreen( new MercChooser( player ) );
                            }
                        }
                    }
                }
            }

            // Console shortcuts, active while Ctrl is held and console messages are shown. Ctrl+Z
            // raises the hovered territory's zombie level by one, or lowers it with Shift, and
            // sets population from CITYPOPULATIONS for the new level.
            if( Assets.screenManager.console.ShowMessages && inputManager.HoldControl )
            {
                if( inputManager.PressZ )
                {
                    if( hoverTerritory < 0 )
                    {
                        return;
                    }
                    if( inputManager.HoldShift )
                    {
                        territories[hoverTerritory].IncreaseZombieLevel( -1 );
                        territories[hoverTerritory].SetPopulation( Constants.CITYPOPULATIONS[territories[hoverTerritory].ZombieLevel] );
                        // Dropping to zero or below clears both the zombie level and the
                        // population.
                        if( territories[hoverTerritory].ZombieLevel <= 0 )
                        {
                            territories[hoverTerritory].ClearZombieLevel();
                            territories[hoverTerritory].SetPopulation( 0 );
                        }
                    }
                    else
                    {
                        territories[hoverTerritory].IncreaseZombieLevel( 1 );
                        int newLevel = territories[hoverTerritory].ZombieLevel;
                        // The raised level is clamped into CITYPOPULATIONS' index range before the
                        // lookup.
                        if( newLevel < 0 )
                        {
                            newLevel = 0;
                        }
                        if( newLevel > Constants.CITYPOPULATIONS.Length - 1 )
                        {
                            newLevel = Constants.CITYPOPULATIONS.Length - 1;
                        }
                        territories[hoverTerritory].SetPopulation( Constants.CITYPOPULATIONS[newLevel] );
                    }
                }

                // Ctrl+X acts as a won capture of the hovered territory. It advances the control
                // box, reports 60 rescued and no scientists as allCiviliansGone, and advances the
                // month.
                if( inputManager.PressX )
                {
                    if( hoverTerritory < 0 )
                    {
                        Assets.screenManager.AddScreen( new Popup( "DEBUG", "Hover the mouse over a territory to capture, then press X." ) );
                        return;
                    }
                    geoControlbox.GotoNextMode( null, null );
                    ReturnToGeoscape( 60, 0, hoverTerritory, CityScape.VictoryState.allCiviliansGone );
                    TimeAdvance();
                }
            }
        }

        /// <summary>
        /// Collects the distinct territories with zombies whose tiles fall inside the 5x5 circle
        /// around the cursor, skipping points off the map.
        /// </summary>
        int[] GetLlamaTerritories( int cursorX, int cursorY )
        {
            Point center = new Point( cursorX, cursorY );
            List<int> outputTerritories = new List<int>();
            for( int i = 0; i < Helpers.Get5x5Circle.Length; i++ )
            {
                Point testPoint = center + Helpers.Get5x5Circle[i];
                if( testPoint.X < 0 || testPoint.X > width - 1 )
                {
                    continue;
                }
                if( testPoint.Y < 0 || testPoint.Y > height - 1 )
                {
                    continue;
                }
                int territoryIndex = regions[testPoint.X, testPoint.Y];
                if( territories[territoryIndex].ZombieLevel <= 0 )
                {
                    continue;
                }
                if( outputTerritories.Contains( territoryIndex ) )
                {
                    continue;
                }
                outputTerritories.Add( territoryIndex );
            }

            return outputTerritories.ToArray();
        }

        /// <summary>
        /// Manual save: no filename suffix, and on success SaveSuccess shows the goodbye popup.
        /// </summary>
        public void SaveGameAndQuit( object sender, EventArgs e )
        {
            SaveGame( String.Empty, SaveSuccess );
        }

        /// <summary>
        /// Autosave appends AUTOSAVEPREFIX to the save name and runs no callback on success.
        /// </summary>
        public void AutosaveGame( object sender, EventArgs e )
        {
            SaveGame( StorageManager.AUTOSAVEPREFIX, null );
        }

        /// <summary>
        /// Packs the date, region grid, territories, player and assault territory into
        /// CampaignData; the mod name is the loaded mod's, or empty when none is loaded.
        /// </summary>
        void SaveGame( string filenameSuffix, EventHandler<EventArgs> doneEvent )
        {
            CampaignData data = new CampaignData();
            if( !String.IsNullOrEmpty( Constants.loadedModName ) )
            {
                data.modName = Constants.loadedModName;
            }
            else
            {
                data.modName = String.Empty;
            }
            data.savefile = saveFilename;
            data.dateMonth = dateMonth;
            data.dateYear = dateYear;
            data.regions = regions;
            data.territories = territories;
            data.player = player;
            data.currentAssaultTerritory = currentAssaultTerritory;
            // The first attempt uses the name plus suffix. On failure, up to three retries use the
            // bare save name. Any success fires doneEvent when one is given; if every attempt
            // fails, an error popup leads back to the title screen.
            if( StorageManager.SaveCampaignData( data, saveFilename + filenameSuffix ) )
            {
                if( doneEvent != null )
                {
                    doneEvent( null, null );
                }
            }
            else
            {
                for( int i = 0; i < 3; i++ )
                {
                    if( StorageManager.SaveCampaignData( data, saveFilename ) )
                    {
                        if( doneEvent != null )
                        {
                            doneEvent( null, null );
                        }
                        return;
                    }
                }

                //  Uh-oh
                Assets.screenManager.audiomanager.PlaySound( "clickerror" );
                Popup popup = new Popup( "FILE ERROR", "There was a problem saving the game." );
                popup.doneEvent += ReturnToTitlescreen;
                Assets.screenManager.AddScreen( popup );
            }
        }

        /// <summary>
        /// Plays a sound and shows a goodbye popup with the player's name; closing it returns to
        /// the title screen.
        /// </summary>
        void SaveSuccess( object sender, EventArgs e )
        {
            Assets.screenManager.audiomanager.PlaySound( "bark" );
            string popupDescription = String.Format( "See you soon, {0}.", player.Name );
            Popup popup = new Popup( "GAME SAVED", popupDescription );
            popup.doneEvent += ReturnToTitlescreen;
            Assets.screenManager.AddScreen( popup );
        }

        /// <summary>
        /// Closes every screen, this one included, and opens a fresh title screen.
        /// </summary>
        void ReturnToTitlescreen(object sender, EventArgs e)
        {
            Assets.screenManager.KillAllScreens();
            Assets.screenManager.AddScreen( new TitleScreen() );
        }

        /// <summary>
        /// Seconds the left button has been held. Past 0.1 s, hover is cleared as during a drag,
        /// and the timer resets once the button is released.
        /// </summary>
        float mouseLeftHoldTimer;
        /// <summary>
        /// Hover is -1 while the pointer is over the filter window or help, during a long
        /// left-button hold, or off the map. Otherwise it is the region value under the cursor.
        /// </summary>
        void UpdateHoverTerritory( float elapsedTime, InputManager inputManager, int cursorX, int cursorY )
        {
            if( filterWindow.isCurrentlyHovering() || helpsystem.HasHovering() )
            {
                hoverTerritory = -1;
                return;
            }
            if( inputManager.MouseLeftHeld )
            {
                mouseLeftHoldTimer += elapsedTime;
                if( mouseLeftHoldTimer > 0.1f )
                {
                    hoverTerritory = -1;
                    return;
                }
            }
            else if( mouseLeftHoldTimer > 0.0f )
            {
                mouseLeftHoldTimer = 0;
            }

            if( cursorX < 0 || cursorX > width - 1 || cursorY < 0 || cursorY > height - 1 )
            {
                hoverTerritory = -1;
                return;
            }
            hoverTerritory = regions[cursorX, cursorY];
        }
#endregion Input and Update

        /// <summary>
        /// Called when a city mission ends. It always clears the assault, restores map music, adds
        /// rescued scientists and wakes the screen; the outcome then chooses between refugee
        /// selection and a camera move.
        /// </summary>
        public void ReturnToGeoscape( int peopleRescued, int scientistsRescued, int territoryIndex, CityScape.VictoryState victoryState )
        {
            currentAssaultTerritory = -1;
            Assets.screenManager.audiomanager.PlayMusic( MusicTypes.worldmap );
            player.AddScientists( scientistsRescued );
            SetDormant( false );
            switch( victoryState )
            {
            // These four outcomes count as taking the territory: its population drops to 0 unless
            // it is the human base, and refugee selection starts for the rescued people.
            case CityScape.VictoryState.allCiviliansGone:
            case CityScape.VictoryState.scorchedEarthSuccess:
            case CityScape.VictoryState.allZombiesGone:
            case CityScape.VictoryState.scorchedEarthVictory:
                {
                    if( territories[territoryIndex].IsHumanBase == false )
                    {
                        territories[territoryIndex].SetPopulation( 0 );
                    }

                    geoscapeState = GeoscapeState.refugeeSelection;
                    // Only allZombiesGone and scorchedEarthVictory are flagged as scorched earth
                    // for refugee mode.
                    bool isScorchedEarth = victoryState == CityScape.VictoryState.scorchedEarthVictory || victoryState == CityScape.VictoryState.allZombiesGone;
                    refugeeMode.SetupData( territoryIndex, peopleRescued, isScorchedEarth );
                    // Adds one score point per ten rescued, rounded down, so 57 people give 5 and
                    // the debug capture's 60 gives 6.
                    int extraVictoryPoints = peopleRescued / 10;
                    player.AddHumanScore( extraVictoryPoints );

                    // The extra scientist reward applies only to scorchedEarthVictory.
                    if( victoryState == CityScape.VictoryState.scorchedEarthVictory )
                    {
                        player.AddScientists( Constants.GAME_ASSAULTSCIENTISTREWARD );
                    }
                }
                break;
            // Any other outcome moves the camera to the map centre in tiles times TILESIZE; a 40
            // by 30 grid targets tile 20, 15.
            default:
                {
                    int cameraX = Regions.GetLength( 0 ) / 2 * Constants.TILESIZE;
                    int cameraY = Regions.GetLength( 1 ) / 2 * Constants.TILESIZE;
                    camera.ChoreoMoveTo( cameraX, cameraY, 2, 1 );
                }
                break;
            }

            // The same two scorched-earth outcomes also clear the zombie level and hand over any
            // goodie the territory holds.
            if( victoryState == CityScape.VictoryState.scorchedEarthVictory || victoryState == CityScape.VictoryState.allZombiesGone )
            {
                territories[territoryIndex].ClearZombieLevel();
                GiveGoodie( territoryIndex );
            }
        }

        /// <summary>
        /// Called when refugee mode finishes; input and line drawing go back to orders.
        /// </summary>
        public void RefugeemodeDone()
        {
            geoscapeState = GeoscapeState.orders;
        }

        /// <summary>
        /// Nothing moves while dormant. Each territory is told whether it is the hovered one.
        /// </summary>
        public override void Update( float elapsedTime )
        {
            if( isDormant )
            {
                return;
            }

            camera.Update( elapsedTime );

            player.Update( elapsedTime );

            for( int i = 0; i < territories.Length; i++ )
            {
                bool hoverMode = hoverTerritory == i;
                territories[i].Update( elapsedTime, hoverMode );
            }

            base.Update( elapsedTime );
        }

        #region Draw
        /// <summary>
        /// Draws in passes: the opaque 3D floor, table and tiles, then lines, then blended quads
        /// for hover, display and territories, then 2D text and overlays. The fade comes last so it
        /// covers everything.
        /// </summary>
        public override void Draw( float elapsedTime )
        {
            if( isDormant )
            {
                return;
            }

            ScreenManager.drawmanager.Start3D();

            // Depth writes and blending are off for the opaque ground pass.
            Tao.OpenGl.Gl.glDepthMask( false );
            Tao.OpenGl.Gl.glDisable( Tao.OpenGl.Gl.GL_BLEND );
            Tao.OpenGl.Gl.glTranslatef( camera.finalCameraX, camera.finalCameraY, camera.Height );
            Tao.OpenGl.Gl.glRotatef( -2, 1, 0, 0 );

            Tao.OpenGl.Gl.glBegin( Tao.OpenGl.Gl.GL_QUADS );
            Assets.screenManager.drawmanager.DrawFloor( new SFML.Graphics.Color(229,196,145), 1 );
            Assets.screenManager.drawmanager.DrawTable( width, height, Constants.TILESIZE * 3, Sprites.geoWood, Sprites.geoWoodCorner );
            for( int Y = 0; Y < height; Y++ )
            {
                for( int X = 0; X < width; X++ )
                {
                    if( X >= 0 && X <= width - 1 && Y >= 0 && Y <= height - 1 )
                    {
                        // Tiles are darkened 10 percent toward black. In netbook mode, human-owned
                        // tiles without zombies are skipped.
                        SFML.Graphics.Color landColor = territories[Regions[X, Y]].LandColor;
                        landColor = Helpers.Lerp( landColor, SFML.Graphics.Color.Black, 0.1f );
                        
                        if( !Constants.optionsData.isNetbookMode || territories[Regions[X, Y]].ZombieLevel > 0 || territories[Regions[X, Y]].Owner != Faction.human )
                        {
                            Assets.screenManager.drawmanager.DrawTile( X * Constants.TILESIZE, Y * Constants.TILESIZE, 0, regionSprites[X, Y], regionSpriteDirections[X, Y], landColor );
                        }
                    }
                }
            }
            Tao.OpenGl.Gl.glEnd();

            Tao.OpenGl.Gl.glLineWidth( 2 );
            Tao.OpenGl.Gl.glBegin( Tao.OpenGl.Gl.GL_LINES );
            geoControlbox.DrawLines();
            // Refugee lines are drawn only during refugee selection.
            if( geoscapeState == GeoscapeState.refugeeSelection )
            {
                refugeeMode.DrawLines();
            }
            Tao.OpenGl.Gl.glEnd();

            Tao.OpenGl.Gl.glEnable( Tao.OpenGl.Gl.GL_BLEND );
            Tao.OpenGl.Gl.glBegin( Tao.OpenGl.Gl.GL_QUADS );
            // The highlight is a pulsing, partly transparent white quad at height 2 over each
            // hovered tile, faded by the territory's hover transition. Blending was enabled just
            // above so the transparency shows.
            if( hoverTerritory >= 0 && doHoverTerritory )
            {
                for( int Y = 0; Y < height; Y++ )
                {
                    for( int X = 0; X < width; X++ )
                    {
                        if( hoverTerritory == Regions[X, Y] )
                        {
                            float colHoverTransition = territories[hoverTerritory].HoverTransition;
                            SFML.Graphics.Color color = Helpers.Lerp( new SFML.Graphics.Color( 255, 255, 255, 128 ), SFML.Graphics.Color.White, 0.5f + Helpers.Pulse( 0.49f, 8 ) );
                            color = Helpers.fadeColor( color, colHoverTransition );
                            Assets.screenManager.drawmanager.DrawTile( X * Constants.TILESIZE, Y * Constants.TILESIZE, 2, Sprites.blank, Cardinal.north, color );
                        }
                    }
                }
            }

            geoDisplay.Draw();
            if( doHoverTerritory )
            {
                geoDisplay.DrawHover( hoverTerritory );
            }

            for( int i = 0; i < territories.Length; i++ )
            {
                territories[i].Draw3D();
            }
            geoControlbox.Draw3D();

            Tao.OpenGl.Gl.glEnd();

            ScreenManager.drawmanager.Start2D();

            if( !String.IsNullOrEmpty( Constants.loadedModName ) && !String.IsNullOrEmpty( Constants.loadedModPath ) )
            {
                DrawModName();
            }

            DrawDate();
            DrawCardData();

            DrawMercenaries();

            for( int i = 0; i < territories.Length; i++ )
            {
                territories[i].Draw();
            }

            geoControlbox.Draw2D( elapsedTime );
            refugeeMode.Draw(elapsedTime);

            // Help draws only when this screen is on top.
            if( Assets.screenManager.IsTopScreen( this ) )
            {
                helpSystem.Draw();
            }

            Assets.screenManager.drawmanager.DrawVignette();
            if( doHoverdraw )
            {
                filterWindow.Draw( CityScape.CityScapeState.action );
                // The scientist count also requires the research milestone.
                if( player.MilestoneFlag( MilestoneTypes.VM_Research ) )
                {
                    Assets.screenManager.drawmanager.DrawScientists( player.Scientists );
                }
            }

            // The fade shrinks each frame and stops drawing once it reaches 0.
            if( initialFade > 0 )
            {
                initialFade = Helpers.Transition( elapsedTime, initialFade, -INITIALFADETIME );
                Assets.screenManager.drawmanager.DrawFade( Helpers.fadeColor( SFML.Graphics.Color.Black, initialFade ) );
            }
        }

        public override void PositionMenuItems()
        {
            filterWindow.PositionMenuItems();
            geoControlbox.PositionMenuItems();
        }

        /// <summary>
        /// Anchored 5 tiles right of and 3 below the map in world space. Available mercs are listed
        /// first, then the SuperArty cannon line, then away mercs in a lower section. Each merc row
        /// takes 44 pixels: 16 for the squad name line and 28 more below it.
        /// </summary>
        void DrawMercenaries()
        {
            SFML.Graphics.Vector2 roster = Helpers.GetCoordsFromWorld( ( width + 5 ) * Constants.TILESIZE, ( height + 3 ) * Constants.TILESIZE );
            if( Helpers.GameFlag( CampaignModifier.chooser, player.GameModifiers ) )
            {
                Assets.screenManager.drawmanager.DrawString( Assets.Fonts.din015, "Press [Enter] to customize", roster + new SFML.Graphics.Vector2( 0, -20 ), new SFML.Graphics.Color( 0, 0, 0, 192 ), 0, TextAlign.leftTop, 0.5f );
            }
            Assets.screenManager.drawmanager.DrawString( Assets.Fonts.din015, "MERCENARY ROSTER", roster, new SFML.Graphics.Color( 0, 0, 0, 160 ), 0, TextAlign.leftTop, 0.5f );
            roster.Y += 24f;
            for( int i = 0; i < player.controlmodes.Length; i++ )
            {
                if( player.controlmodes[i].IsAvailable )
                {
                    Assets.screenManager.drawmanager.Draw( player.controlmodes[i].AssociatedGoodie.iconimage, roster + new SFML.Graphics.Vector2( 16, 16 ), new SFML.Graphics.Color( 0, 0, 0, 160 ), 0, 1 );
                    Assets.screenManager.drawmanager.DrawString( Assets.Fonts.din015, player.controlmodes[i].SquadName, roster + new SFML.Graphics.Vector2( 38, 0 ), new SFML.Graphics.Color( 0, 0, 0, 160 ), 0, TextAlign.leftTop, 0.5f );
                    roster.Y += 16f;
                    Assets.screenManager.drawmanager.DrawString( Assets.Fonts.din015, player.controlmodes[i].Name, roster + new SFML.Graphics.Vector2( 38, 0 ), new SFML.Graphics.Color( 0, 0, 0, 96 ), 0, TextAlign.leftTop, 0.5f );
                    roster.Y += 28f;
                }
            }
            if( player.ActiveCard.SuperArty )
            {
                Assets.screenManager.drawmanager.Draw( Sprites.menu.bombIcon, roster + new SFML.Graphics.Vector2( 16, 11 ), new SFML.Graphics.Color( 0, 0, 0, 160 ), 0, 1 );
                Assets.screenManager.drawmanager.DrawString( Assets.Fonts.din015, "ELEPHANTBIRD Cannon", roster + new SFML.Graphics.Vector2( 38, 0 ), new SFML.Graphics.Color( 0, 0, 0, 160 ), 0, TextAlign.leftTop, 0.5f );
                roster.Y += 28f;
            }
            // The away header's spot is fixed 32 pixels below the last row but is drawn only if
            // some merc is away; away rows start 56 pixels down.
            SFML.Graphics.Vector2 awayCoords = roster + new SFML.Graphics.Vector2( 0, 32 );
            roster.Y += 32f;
            roster.Y += 24f;
            bool drawWarning = false;
            for( int i = 0; i < player.controlmodes.Length; i++ )
            {
                if( !player.controlmodes[i].IsAvailable )
                {
                    Assets.screenManager.drawmanager.Draw( player.controlmodes[i].AssociatedGoodie.iconimage, roster + new SFML.Graphics.Vector2( 16, 16 ), new SFML.Graphics.Color( 0, 0, 0, 96 ), 0, 1 );
                    Assets.screenManager.drawmanager.DrawString( Assets.Fonts.din015, player.controlmodes[i].SquadName, roster + new SFML.Graphics.Vector2( 38, 0 ), new SFML.Graphics.Color( 0, 0, 0, 96 ), 0, TextAlign.leftTop, 0.5f );
                    roster.Y += 16f;
                    Assets.screenManager.drawmanager.DrawString( Assets.Fonts.din015, player.controlmodes[i].Name, roster + new SFML.Graphics.Vector2( 38, 0 ), new SFML.Graphics.Color( 0, 0, 0, 64 ), 0, TextAlign.leftTop, 0.5f );
                    roster.Y += 28f;
                    drawWarning = true;
                }
            }
            if( drawWarning )
            {
                Assets.screenManager.drawmanager.DrawString( Assets.Fonts.din015, "ON AWAY MISSIONS", awayCoords, new SFML.Graphics.Color( 0, 0, 0, 96 ), 0, TextAlign.leftTop, 0.5f );
            }
        }

        void DrawModName()
        {
            SFML.Graphics.Vector2 drawCoords = Helpers.GetCoordsFromWorld( Constants.TILESIZE * -3, Constants.TILESIZE * ( height + 3.5f ) );
            Assets.screenManager.drawmanager.DrawString( Assets.Fonts.din015, Constants.loadedModName, drawCoords, new SFML.Graphics.Color( 0, 0, 0, 160 ), 0, TextAlign.leftBottom, 0.5f );
        }

        /// <summary>
        /// Shows the month name and dateYear offset by START_YEAR, so year 2 displays as START_YEAR
        /// + 2.
        /// </summary>
        void DrawDate()
        {
            SFML.Graphics.Vector2 drawCoords = Helpers.GetCoordsFromWorld( Constants.TILESIZE * -3, Constants.TILESIZE * -3 );
            Assets.screenManager.drawmanager.DrawString( Assets.Fonts.din015, "NUEVOS AIRES", drawCoords, new SFML.Graphics.Color( 0, 0, 0, 96 ), 0, TextAlign.leftTop, 0.5f );
            string date = String.Format( "{0} {1}", Helpers.GetMonthName( dateMonth ), dateYear + Constants.START_YEAR );
            Assets.screenManager.drawmanager.DrawString( Assets.Fonts.din015, date, drawCoords + new SFML.Graphics.Vector2( 160, 0 ), new SFML.Graphics.Color( 0, 0, 0, 128 ), 0, TextAlign.leftTop, 0.5f );
        }

        /// <summary>
        /// Shows the active card's name and description, right-aligned three tiles right of the map
        /// and three tiles above it.
        /// </summary>
        void DrawCardData()
        {
            SFML.Graphics.Vector2 drawCoords = Helpers.GetCoordsFromWorld( ( width + 3 ) * Constants.TILESIZE, Constants.TILESIZE * -3 );
            Assets.screenManager.drawmanager.DrawString( Assets.Fonts.din015, player.ActiveCard.Name, drawCoords, new SFML.Graphics.Color( 0, 0, 0, 96 ), 0, TextAlign.RightTop, 0.5f );
            drawCoords.Y += 15;
            Assets.screenManager.drawmanager.DrawString( Assets.Fonts.din018, player.ActiveCard.Description, drawCoords, new SFML.Graphics.Color( 0, 0, 0, 128 ), 0, TextAlign.RightTop, 0.6f );
        }

        /// <summary>
        /// Distance picks a size band: at most 128, at most 256, or otherwise 384. Index 0, 1 and 2
        /// select arrows 3, 2 and 1 in that band, and any other index returns null.
        /// </summary>
        SpriteData GetZedArrow( int index, float distanceToTarget )
        {
            if( distanceToTarget <= 128 )
            {
                switch( index )
                {
                case 0: return Sprites.geoscape.zedArrow3_128;
                case 1: return Sprites.geoscape.zedArrow2_128;
                case 2: return Sprites.geoscape.zedArrow1_128;
                }
            }
            else if( distanceToTarget <= 256 )
            {
                switch( index )
                {
                case 0: return Sprites.geoscape.zedArrow3_256;
                case 1: return Sprites.geoscape.zedArrow2_256;
                case 2: return Sprites.geoscape.zedArrow1_256;
                }
            }
            else
            {
                switch( index )
                {
                case 0: return Sprites.geoscape.zedArrow3_384;
                case 1: return Sprites.geoscape.zedArrow2_384;
                case 2: return Sprites.geoscape.zedArrow1_384;
                }
            }
            return null;
        }

        /// <summary>
        /// Alpha pulses between roughly 96 and 255. Scale is distance over its band size, so 200
        /// falls in the 256 band and gives about 0.78. The arrow also bobs along its angle by a
        /// pulsing offset.
        /// </summary>
        void DrawSingleZedArrow( int arrowIndex, float distanceToTarget, SFML.Graphics.Vector2 zedCityPos, float arrowAngle, SFML.Graphics.Color arrowColor )
        {
            arrowColor = Helpers.Lerp( new SFML.Graphics.Color( arrowColor.R, arrowColor.G, arrowColor.B, 96 ), new SFML.Graphics.Color( arrowColor.R, arrowColor.G, arrowColor.B, 255 ), 0.5f + Helpers.Pulse( 0.49f, 2 ) );

            float distanceRatio;
            SpriteData zedArrow = GetZedArrow( arrowIndex, distanceToTarget );
            if( zedArrow == null )
            {
                return;
            }
            if( distanceToTarget <= 128 )
            {
                distanceRatio = distanceToTarget / 128;
            }
            else if( distanceToTarget <= 256 )
            {
                distanceRatio = distanceToTarget / 256;
            }
            else
            {
                distanceRatio = distanceToTarget / 384;
            }

            SFML.Graphics.Vector2 offsetCoords = Helpers.GetAngledVector( Helpers.Pulse( 4, 2 ), -arrowAngle );
            Assets.screenManager.drawmanager.Draw( zedArrow, zedCityPos + offsetCoords, arrowColor, arrowAngle, distanceRatio, TextAlign.leftBottom, new SFML.Graphics.Vector2( 0, 0 ) );
        }

        void DrawHoverTerritory()
        {
        }
#endregion

    }
}
