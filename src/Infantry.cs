/*
 * Drives one infantry unit: each update it fires at the closest zombie it can see, rebuilds a
 * per-tile visibility grid from line of sight, and draws a four-figure squad, an animated path
 * line and a visibility overlay. Update counts down the fire timer and calls HandleFiring, which
 * reuses the current target or calls AcquireClosestZombie and then FireGun. AcquireClosestZombie
 * only looks at tiles that UpdateVisibilityData has marked visible, so targets come from the last
 * visibility pass run through UpdateHuman. Death and kill notifications go out through single
 * handlers set by SetDeathEvent and SetKillZombieEvent.
 */
using System;
using System.Linq;
using SFML.Graphics;
using SFML.Audio;
using SFML.Window;
using Tao.OpenGl;

namespace TalnoNo
{
    public class Infantry : Person
    {
        /// <summary>
        /// Duration passed to Helpers.GetDelta in HandleFiring, which sets how fast fireTimer runs
        /// down from 1 to 0 between shots.
        /// </summary>
        float refireTime = Constants.INFANTRY_REFIRE;
        /// <summary>
        /// A shot hits when Helpers.RandFloat() returns a value at or below this, so raising it
        /// gives more hits.
        /// </summary>
        float statFiringAccuracy = 0.7f;
        float statMoveSpeed = 1.0f;
        /// <summary>
        /// Duration passed to Helpers.GetDelta in Draw3D for one pass of pathTransition from 0 to
        /// 1.
        /// </summary>
        const float PATHTRANSITIONTIME = 1.5f;
        /// <summary>
        /// Seconds between flips of blinkOn in Update.
        /// </summary>
        const float BLINKTIMERMAX = 0.3f;

        /// <summary>
        /// Indexed [x, y] and sized to the world's width and height in the constructor;
        /// UpdateVisibilityData rewrites it, and both target acquisition and the overlay read it.
        /// </summary>
        bool[,] visibleTiles;
        /// <summary>
        /// Animation phase from 0 to 1 for the path line; Draw3D wraps it back to 0 once it reaches
        /// 1.
        /// </summary>
        float pathTransition;

        /// <summary>
        /// Half-width in tiles of the square window UpdateVisibilityData tests; 5 gives an 11 by 11
        /// tile window centred on the unit.
        /// </summary>
        int visionDistance;
        /// <summary>
        /// Index into world.persons of the zombie being shot at; -1 means no target.
        /// </summary>
        int currentTarget = -1;
        /// <summary>
        /// Runs from 1 down to 0; a shot is taken each time it reaches 0.
        /// </summary>
        float fireTimer;
        float blinkTimer;
        bool blinkOn;
        public bool infantryModeActive = false;
        float gunsoundTimer; //the gun makes a boom sound once a second

        /// <summary>
        /// Returns the same array this class keeps rewriting, so callers see later updates.
        /// </summary>
        public bool[,] VisibleTiles { get { return visibleTiles; } }

        //Event data we send back to GameScreen
        event EventHandler<GenericArgs> onDeathEvent;
        /// <summary>
        /// Both events are set by plain assignment in the setters, so each holds at most one
        /// handler at a time.
        /// </summary>
        event EventHandler<GenericArgs> onKillZombie;


        ////////////////////////////////////////
        public Infantry(int x, int y, World world) : base(x,y)
        {
            SetPosition(x, y);
            skinColor = new Color(Constants.INFANTRYCOLOR);
            useDiagonals = true;
            // Tile coordinates used later must stay inside these bounds; GetVisibility returns
            // false outside them.
            visibleTiles = new bool[world.Width,world.Height];
            visionDistance = 5;
            personType = PersonType.infantry;
            Initialize();
        }

        ////////////////////////////////////////
        public void SetKillZombieEvent(EventHandler<GenericArgs> onKill)
        {
            // Assignment replaces any handler set earlier rather than adding to it.
            onKillZombie = onKill;
        }

        public void SetStats(float accuracy, float movespeed)
        {
            statFiringAccuracy = accuracy;
            // Stored as 2 minus the input, so 1.0 gives 1.0 and 0.5 gives 1.5; GetMoveSpeed
            // returns this value unchanged.
            statMoveSpeed = 2.0f - movespeed; //the highest move speed increase is 1.0f so it will return 1.0f
        }

        ////////////////////////////////////////
        public void SetDeathEvent(EventHandler<GenericArgs> onDeath)
        {
            onDeathEvent = onDeath;
        }


        ////////////////////////////////////////
        public override void OnDeath()
        {
            // With no handler set, death raises nothing.
            if (onDeathEvent == null)
            {
                return;
            }
            onDeathEvent(this, new GenericArgs());
        }


        ////////////////////////////////////////
        public override void Update(float elapsedTime, World world)
        {
            // A dead unit skips everything below, so it neither fires nor moves its sound and
            // blink timers.
            if (IsDead)
            {
                return;
            }
            base.Update(elapsedTime, world);
            HandleFiring(elapsedTime, world);
            // Builds up toward the level FireGun checks before playing the gun sound, which holds
            // the sound back to one play per build-up no matter how often the gun fires.
            gunsoundTimer = Helpers.Clamp(gunsoundTimer + Helpers.GetDelta(elapsedTime, 0.9f));

            blinkTimer -= elapsedTime;
            if (blinkTimer <= 0f)
            {
                blinkTimer = BLINKTIMERMAX;
                blinkOn = !blinkOn;
            }
        }

        ////////////////////////////////////////
        void HandleFiring(float elapsedTime, World world)
        {
            // Clamped to 0..1, so a large elapsedTime gives at most one shot per update.
            fireTimer = Helpers.Clamp(fireTimer - Helpers.GetDelta(elapsedTime, refireTime), 0f, 1f);
            if (fireTimer <= 0f)
            {
                // Reset to 1 before firing, so the next shot waits a full refire period even when
                // nothing was shot.
                fireTimer = 1f;
                // A target that is still alive is kept, so after a miss the unit keeps shooting
                // the same zombie until it hits or the zombie dies.
                if (currentTarget < 0 || world.persons[currentTarget].IsDead)
                {   
                    currentTarget = AcquireClosestZombie(world);
                }
                FireGun(world);
            }
        }


        ////////////////////////////////////////
        void FireGun(World world)
        {
            // AcquireClosestZombie returns -1 when no visible zombie qualifies, so this and the
            // next check stop a shot at nothing.
            if (currentTarget < 0) 
            {
                return;
            }
            if (world.persons[currentTarget].IsDead)
            {
                return;
            }
            // The hit roll is made before the visuals, so a miss still shows muzzle flash and
            // tracer toward the target.
            bool success = Helpers.RandFloat() <= statFiringAccuracy;
            float targetx = world.persons[currentTarget].Position.X;
            float targety = world.persons[currentTarget].Position.Y;
            float angle = Helpers.GetVectorAngle(new Vector2(Position.X, Position.Y), new Vector2(targetx, targety));
            Assets.screenManager.particlemanager.DoInfantryMuzzle(Position.X, Position.Y, 1.0f, angle);
            Assets.screenManager.particlemanager.DoTracerFire(Position.X,Position.Y,targetx,targety);
            // The gun sound plays only when gunsoundTimer has built up to 1, then starts over from
            // 0.
            if (gunsoundTimer >= 1f)
            {
                gunsoundTimer = 0f;
                Assets.screenManager.audiomanager.PlaySound("guns");
            }
            if (!success)   
            {
                return;
            }
            // Each hit calls HitByBullet on the target once, then raises the kill event.
            world.persons[currentTarget].HitByBullet(world);
            Assets.screenManager.audiomanager.PlaySound("splat", Helpers.RandFloat(0.7f,1.3f));
            if (onKillZombie != null)
            {
                // The handler gets null for both sender and arguments.
                onKillZombie(null, null);
            }
            // Cleared after every hit so the next shot picks the closest visible zombie again.
            currentTarget = -1;
        }

        ////////////////////////////////////////
        int AcquireClosestZombie(World world)
        {
            // Starting bound on squared distance: only zombies closer than 99999 squared distance
            // units can be chosen.
            int closestDistance = 99999;
            int closestTarget = -1;
            // Scans rows (j) in the outer loop and columns (i) in the inner loop; because the test
            // below is a strict less-than, the first zombie found at a tied distance wins.
            for (int j = 0; j < visibleTiles.GetLength(1);j++)
            {
                for (int i = 0; i < visibleTiles.GetLength(0);i++)
                {
                    if (!visibleTiles[i, j]) //if this tile is not visible from our position, skip it
                    {
                        continue;
                    }
                    if (world.zombietile[i, j].maxIndex <= 0) //if there are no zombies here, skip it
                    {
                        continue;
                    }
                    for (int k = 0; k < world.zombietile[i, j].maxIndex; k++)
                    {
                        int zombieX = (int)world.zombietile[i, j].characterPosition[k].X;
                        int zombieY = (int)world.zombietile[i, j].characterPosition[k].Y;
                        // Measures from the unit's tile position scaled by TILESIZE, not from its
                        // exact Position, against each zombie's stored character position.
                        int dist = Helpers.GetDistanceSquared(zombieX, zombieY, this.TilePosition.X * Constants.TILESIZE, TilePosition.Y * Constants.TILESIZE);
                        if (dist < closestDistance)
                        {
                            closestDistance = dist;
                            // The stored characterIndex is what becomes currentTarget and is later
                            // used to index world.persons.
                            closestTarget = world.zombietile[i, j].characterIndex[k];
                        }
                    }

                }
            }
            // -1 when no visible tile holds a zombie within range.
            return closestTarget;
        }

        ////////////////////////////////////////
        protected override float GetMoveSpeed()
        {
            return statMoveSpeed;
        }

        ////////////////////////////////////////
        public override void ReachedEndOfPath(World world)
        {
        }

        ////////////////////////////////////////
        public override void UpdateHuman(float elapsedTime, World world, bool[] gameModifiers)
        {
            // Humans update only their visibility grid here; firing happens in Update.
            UpdateVisibilityData(world);
        }

        //Re-explores tiles it's already seen if you add more obstacles to the city
        ////////////////////////////////////////
        void UpdateVisibilityData(World world) 
        {
            // When the unit stands on a tile that is not free, the whole grid keeps its last
            // values.
            if (!world.PositionIsFree(this.TilePosition)) //if we're not on a free tile, visibility remains where it is
            {
                return;
            }

            for (int j = 0; j < world.Height; j++) //for every square on the map
            {
                for (int i = 0; i < world.Width; i++)
                {
                    // Keeps columns with |i - X| <= visionDistance; with X = 10 and distance 5,
                    // columns 5 to 15 pass and all others are cleared.
                    if (this.TilePosition.X > i + visionDistance || this.TilePosition.X < i - visionDistance) //if this is outside our horizontal circle of perception
                    {
                        SetNotVisible(i, j);
                        continue;
                    }
                    // Blocked tiles are always marked not visible, so no zombie on them can be
                    // targeted.
                    if (!world.PositionIsFree(i,j))
                    {
                        SetNotVisible(i, j);
                        continue;
                    }
                    // The same test on rows; a tile that passes all three checks gets its
                    // visibility from Helpers.LineOfSight between it and the unit's tile.
                    if (this.TilePosition.Y > j + visionDistance || this.TilePosition.Y < j - visionDistance) //if this is outside our vertical circle of perception
                    {
                        SetNotVisible(i, j);
                        continue;
                    }
                    //by this point we should be on a free square
                    visibleTiles[i, j] = Helpers.LineOfSight(i, j, this.TilePosition.X, this.TilePosition.Y, world);
                }
            }
        }

        void SetNotVisible(int x, int y)
        {
            visibleTiles[x, y] = false;
        }
        

        ////////////////////////////////////////
        public override void Draw3D(float elapsedTime)
        {
            if (IsDead)  //this person is in `play dead` mode
            {
                return;
            }

            // Advances the path animation phase; because of the clamp it reaches exactly 1 and
            // then wraps to 0 below.
            pathTransition = Helpers.Clamp(pathTransition + Helpers.GetDelta(elapsedTime, PATHTRANSITIONTIME), 0f, 1f);
            if (pathTransition >= 1f)
            {
                pathTransition = 0f;
            }
           // While infantryModeActive, the squad is drawn only when worldTimer * 4 truncates to an
           // even number, so it blinks; otherwise it is always drawn.
           if ((int)(Constants.worldTimer * 4) % 2 == 0 || !infantryModeActive)
            {
                // Each of the four figures is placed at a Helpers.surrounding offset multiplied by
                // this spacing around the unit's Position.
                int spacing = 10; //how spaced apart the infantry shadow prints are
                for (int i = 0; i < 4; i++)
                {
                    Point loc = Helpers.surrounding(i);
                    loc.X *= spacing;
                    loc.Y *= spacing;
                    float pawnx = Position.X + loc.X;
                    float pawny = Position.Y + loc.Y;
                    Assets.screenManager.drawmanager.DrawPerson(Constants.PERSONWIDTH, pawnx, pawny, skinColor.R, skinColor.G, skinColor.B);
                }
            }

            // Ends the current primitive batch, draws the path as 3-pixel GL_LINES, then reopens
            // GL_QUADS, so this expects to be called inside a glBegin(GL_QUADS) block.
            if (pathPoints.Count > 0)
            {
                Gl.glEnd();
                Gl.glLineWidth(3.0f);
                Gl.glBegin(Gl.GL_LINES);
                DrawPath();
                Gl.glEnd();
                Gl.glBegin(Gl.GL_QUADS);
            }
        }

        ////////////////////////////////////////
        public void DrawVisibilityTiles()
        {
            if (IsDead)
            {
                return;
            }
            // Only visible tiles are drawn, and GetVisTexture skips those that have no visible
            // neighbour or all four, so only the outline of the visible area shows.
            for (int j = 0; j < visibleTiles.GetLength(1); j++)
            {
                for (int i = 0; i < visibleTiles.GetLength(0); i++)
                {
                    if (!visibleTiles[i, j])
                    {
                        continue;
                    }
                    Cardinal dir;
                    SpriteData sprite;
                    if (GetVisTexture(i, j, out sprite, out dir))
                    {
                        // The colour is lerped between the base visibility colour and a faded
                        // copy, with t moving around 0.5 by Helpers.Pulse so the overlay throbs.
                        Color visdrawcolor = Helpers.Lerp(Constants.INFANTRYVISIBILITYCOLOR, Helpers.fadeColor(Constants.INFANTRYVISIBILITYCOLOR,0.6f), 0.5f + Helpers.Pulse(0.49f, 8.0f));
                        Assets.screenManager.drawmanager.DrawTileOverlay(new Point(i, j), sprite, dir, visdrawcolor);
                    }
                }
            }
        }

        bool GetVisibility(int x, int y)
        {
            // Out-of-range coordinates count as not visible, so tiles on the map edge get border
            // sprites on that side.
            if (x < 0 || x > visibleTiles.GetLength(0) - 1 || y < 0 || y > visibleTiles.GetLength(1) - 1)
            {
                return false;
            }
            return visibleTiles[x, y];
        }

        bool GetVisTexture(int x, int y, out SpriteData texture, out Cardinal dir)
        {
            // Despite its name, middle is the neighbour at y + 1, while upper is at y - 1.
            bool middle = GetVisibility(x, y + 1);
            bool upper = GetVisibility(x, y - 1);
            bool left = GetVisibility(x - 1, y);
            bool right = GetVisibility(x + 1, y);

            // Defaults are set first so the out parameters are assigned even when the method
            // returns false.
            dir = Cardinal.east;
            texture = Sprites.infantry.visStraight;
            // Covers all 16 neighbour patterns: all four visible, or none visible, returns false;
            // one neighbour gives a cap, two opposite give a straight, three give a side and two
            // adjacent give a corner.
            if (middle && upper && left && right) //no need to draw. is buried beneath other tiles
            {
                return false;
            }
            // Cap cases: the single visible neighbour picks the rotation, for example only the y -
            // 1 neighbour gives north.
            if (!middle && upper && !left && !right) //dent
            {
                dir = Cardinal.north;
                texture = Sprites.infantry.visCap;
                return true;
            }
            if (middle && !upper && !left && !right)
            {
                dir = Cardinal.south;
                texture = Sprites.infantry.visCap;
                return true;
            }
            if (!middle && !upper && !left && right)
            {
                dir = Cardinal.west;
                texture = Sprites.infantry.visCap;
                return true;
            }
            if (!middle && !upper && left && !right)
            {
                dir = Cardinal.east;
                texture = Sprites.infantry.visCap;
                return true;
            }
            // Straights: the vertical pair uses north, the horizontal pair east.
            if (middle && upper && !left && !right) //straight
            {
                dir = Cardinal.north;
                texture = Sprites.infantry.visStraight;
                return true;
            }
            if (!middle && !upper && left && right)
            {
                dir = Cardinal.east;
                texture = Sprites.infantry.visStraight;
                return true;
            }
            // Sides: the one missing neighbour picks the rotation, for example a missing y + 1
            // neighbour gives north.
            if (!middle && upper && left && right) //T intersection
            {
                dir = Cardinal.north;
                texture = Sprites.infantry.visSide;
                return true;
            }
            if (middle && !upper && left && right)
            {
                dir = Cardinal.south;
                texture = Sprites.infantry.visSide;
                return true;
            }
            if (middle && upper && !left && right)
            {
                dir = Cardinal.west;
                texture = Sprites.infantry.visSide;
                return true;
            }
            if (middle && upper && left && !right)
            {
                dir = Cardinal.east;
                texture = Sprites.infantry.visSide;
                return true;
            }
            // Corners: each of the four adjacent pairs maps to its own rotation.
            if (!middle && upper && !left && right) //corner
            {
                dir = Cardinal.north;
                texture = Sprites.infantry.visCorner;
                return true;
            }
            if (middle && !upper && left && !right)
            {
                dir = Cardinal.south;
                texture = Sprites.infantry.visCorner;
                return true;
            }
            if (!middle && upper && left && !right)
            {
                dir = Cardinal.east;
                texture = Sprites.infantry.visCorner;
                return true;
            }
            if (middle && !upper && !left && right)
            {
                dir = Cardinal.west;
                texture = Sprites.infantry.visCorner;
                return true;
            }
            // Reached only when no neighbour is visible, so an isolated visible tile draws
            // nothing.
            return false;
        }

        //////////////////////////////////////// 
        void DrawPath()
        {
            if (pathPoints == null)
            {
                return;
            }

            if (pathPoints.Count <= 0)
            {
                return;
            }
            
            // The first segment runs from the unit's pixel position to the next path point; later
            // segments run between tile points scaled by TILESIZE.
            float startx = Position.X;
            float starty = Position.Y;
            bool secondLine = false;
            // Starts at pathIndex, so points already passed are not drawn.
            for (int i = pathIndex; i < pathPoints.Count; i++)
            {
                float targetx = pathPoints[i].X * Constants.TILESIZE;
                float targety = pathPoints[i].Y * Constants.TILESIZE;
                // The first segment is drawn as a solid line; every later segment gets the moving
                // dash effect instead.
                if (secondLine)
                {
                    DrawPrimaryLine(startx, starty, targetx, targety);
                    DrawSecondaryLine(startx, starty, targetx, targety);
                }
                else
                {
                    Assets.screenManager.drawmanager.DrawLine(startx, starty, targetx, targety, Constants.INFANTRYPATHCOLOR, Constants.INFANTRYPATHCOLOR);
                }
                secondLine = true;
                startx = pathPoints[i].X * Constants.TILESIZE;
                starty = pathPoints[i].Y * Constants.TILESIZE;
            }
        }

        ////////////////////////////////////////
        void DrawSecondaryLine(float startX, float startY, float targetX, float targetY)
        {
            // Draws only in the second half of the cycle, covering the segment from its start to
            // fraction (pathTransition - 0.5); at 0.8 that is the first 30%.
            if (pathTransition <= 0.5f)
            {
                return;
            }
            float loc = pathTransition - 0.5f; //shift down to 0fto0.5f from 0.5fto1.0f
            Vector2 secondaryPathPoint = Helpers.Lerp(new Vector2(startX, startY), new Vector2(targetX, targetY), loc);
            Assets.screenManager.drawmanager.DrawLine(startX, startY, secondaryPathPoint.X, secondaryPathPoint.Y, Constants.INFANTRYPATHCOLOR, Constants.INFANTRYPATHCOLOR);
        }


        ////////////////////////////////////////
        void DrawPrimaryLine(float startX, float startY, float targetX, float targetY)
        {
            // Places a dash at fraction pathTransition along the segment.
            Vector2 primaryPathPoint = Helpers.Lerp(new Vector2(startX, startY), new Vector2(targetX, targetY), pathTransition);
            float angle = Helpers.GetVectorAngle(new Vector2(startX, startY), new Vector2(targetX, targetY));
            // Half a tile is the dash length in the first half of the cycle; at 0.3 the dash runs
            // from 30% along for half a tile in the segment's direction.
            float dist = Constants.TILESIZE / 2;
            float endX;
            float endY;
            // After 0.5 the dash runs to the segment end, so at 0.8 it covers 80% to 100% while
            // DrawSecondaryLine covers 0 to 30%, leaving a gap between.
            if (pathTransition <= 0.5f)
            {
                endX = primaryPathPoint.X + (float)(Math.Cos(angle) * dist);
                endY = primaryPathPoint.Y + (float)(Math.Sin(angle) * dist);
            }
            else
            {
                endX = targetX;
                endY = targetY;
            }
            Assets.screenManager.drawmanager.DrawLine(primaryPathPoint.X, primaryPathPoint.Y, endX, endY, Constants.INFANTRYPATHCOLOR, Constants.INFANTRYPATHCOLOR);
        }

    }
}
