/*
 * Runs the helicopter as a cycle of states driven from Update: waiting, entering, lowering,
 * landed, rising, leaving, then back to waiting. Update takes the current pad tile each frame and
 * advances one state. While landed it calls UpdateLoading to gather and board people, and the end
 * of rising calls Liftoff, which reports the passengers through the events and empties the cabin.
 * SetStats sets the timings and capacity, each Set...Event method installs one handler, and
 * ManualTakeoff, ForceTakeoff and SetNewBeacon cut a stay short. Draw and DrawUI read the
 * position, height and passengers that Update leaves.
 */
using System;
using System.Collections.Generic;
using SFML.Graphics;
using Tao.OpenGl;

namespace TalnoNo
{
    /// <summary>
    /// The evacuation helicopter: it flies in to the landing zone, lowers, calls the civilians
    /// within GAME_HELI_GATHERRADIUS, loads one per load time up to its capacity, waits, rises and
    /// carries them off, then comes back for more.
    /// </summary>
    public class Helicopter
    {
        public enum HeliState
        {
            waiting,
            entering,
            lowering,
            landed,
            rising,
            leaving
        }

        /// <summary>
        /// Height in pixels the helicopter flies at; it lowers from here to the pad.
        /// </summary>
        const float FLYHEIGHT = 200f;

        HeliState heliState = HeliState.waiting;
        float loadTime = 1f;
        float arrivalTime = 10f;
        int capacity = 20;
        /// <summary>
        /// The card's multiplier on the flight times: above 1 is slower.
        /// </summary>
        float speedModifier = 1f;

        /// <summary>
        /// stateTimer counts seconds while waiting but a clamped 0-to-1 fraction in the flight
        /// states, each compared with 1; loadTimer and landedTimer are seconds on the ground.
        /// </summary>
        float stateTimer;
        float loadTimer;
        float landedTimer;
        /// <summary>
        /// -1 means no pad yet; DrawUI stays hidden until Update sets one.
        /// </summary>
        int beaconX = -1, beaconY = -1;
        Vector2 position;
        Vector2 origin;
        float height = FLYHEIGHT;
        float rotorAngle;
        List<Person> passengers = new List<Person>();
        bool takeoffOrdered;

        /// <summary>
        /// Each is set by its Set method, which replaces any earlier handler rather than adding to
        /// it.
        /// </summary>
        event EventHandler<GenericArgs> onStartLowering;
        event EventHandler<GenericArgs> onStartLeaving;
        event EventHandler<GenericArgs> onLiftoff;
        event EventHandler<GenericArgs> onScientistRescue;

        public HeliState State { get { return heliState; } }
        public int Capacity { get { return capacity; } }
        public int PassengersLoaded { get { return passengers.Count; } }
        public bool IsAirborne { get { return heliState != HeliState.landed && heliState != HeliState.lowering; } }
        public bool IsEntering { get { return heliState == HeliState.entering || heliState == HeliState.waiting; } }

        public void SetStartLoweringEvent(EventHandler<GenericArgs> e) { onStartLowering = e; }
        public void SetStartLeavingEvent(EventHandler<GenericArgs> e) { onStartLeaving = e; }
        public void SetLiftoffEvent(EventHandler<GenericArgs> e) { onLiftoff = e; }
        public void SetScientistRescueEvent(EventHandler<GenericArgs> e) { onScientistRescue = e; }

        /// <summary>
        /// Load and arrival times in seconds; the capacity from the player's carry upgrade and the
        /// speed from the active card.
        /// </summary>
        public void SetStats(float loadTime, float arrivalTime, Player player)
        {
            // Times are held to at least 0.05 s so no state duration reaches zero.
            this.loadTime = Math.Max(0.05f, loadTime);
            this.arrivalTime = Math.Max(0.05f, arrivalTime);
            // The upgrade level is clamped into the table: a level of 7 with four capacities reads
            // the last entry, and a negative level reads the first.
            int level = Helpers.Clamp(player.UpgradeArray(UpgradeType.heliCarryLevel), 0, Constants.HELICARRYCAPACITIES.Length - 1);
            capacity = Constants.HELICARRYCAPACITIES[level];
            // A card HeliSpeed of 2 doubles the wait and both flights; zero or less, or no card,
            // leaves the factor at 1.
            speedModifier = player.ActiveCard != null && player.ActiveCard.HeliSpeed > 0f ? player.ActiveCard.HeliSpeed : 1f;
        }

        public void Reset()
        {
            // Back to waiting with an empty cabin and no pad; the values from SetStats are kept.
            heliState = HeliState.waiting;
            stateTimer = 0f;
            loadTimer = 0f;
            landedTimer = 0f;
            passengers.Clear();
            beaconX = -1;
            beaconY = -1;
            height = FLYHEIGHT;
            takeoffOrdered = false;
        }

        public void VictoryCleanup()
        {
            // Drops only a pending takeoff order; the state and passengers stay.
            takeoffOrdered = false;
        }

        public void OnLostFocus()
        {
        }

        /// <summary>
        /// Moves the landing zone; a helicopter on the ground there lifts off first.
        /// </summary>
        public void SetNewBeacon(int x, int y)
        {
            // Update overwrites the beacon every frame, so this compares with the last pad it
            // used; a move while down makes the helicopter rise at once.
            if ((x != beaconX || y != beaconY) && (heliState == HeliState.landed || heliState == HeliState.lowering))
                ForceTakeoff();
            beaconX = x;
            beaconY = y;
        }

        /// <summary>
        /// The player's order to leave (T or the button): only once the helicopter is down.
        /// </summary>
        public void ManualTakeoff()
        {
            // Only sets a flag that the next Update acts on in lowering or landed; in any other
            // state the order is dropped.
            if (heliState == HeliState.landed || heliState == HeliState.lowering)
                takeoffOrdered = true;
        }

        public void ForceTakeoff()
        {
            if (heliState == HeliState.landed || heliState == HeliState.lowering)
                StartRising();
        }

        void StartRising()
        {
            heliState = HeliState.rising;
            stateTimer = 0f;
            takeoffOrdered = false;
            if (onStartLeaving != null)
                onStartLeaving(this, new GenericArgs());
        }

        public void Update(float elapsedTime, float gameTime, World world, int destX, int destY, CityScape.CityScapeState cityState, GameMessageManager gameMessageManager, float timeScale)
        {
            // The rotor turns by elapsedTime, while every state timer uses gameTime.
            rotorAngle += elapsedTime * 20f;
            beaconX = destX;
            beaconY = destY;
            Vector2 pad = new Vector2(destX * Constants.TILESIZE, destY * Constants.TILESIZE);
            switch (heliState)
            {
                case HeliState.waiting:
                    // With arrivalTime 10 and speedModifier 1 the wait is 5 seconds; the flight
                    // then starts four tiles above the map's top edge in the pad's column.
                    stateTimer += gameTime;
                    if (stateTimer >= arrivalTime * 0.5f * speedModifier)
                    {
                        heliState = HeliState.entering;
                        stateTimer = 0f;
                        origin = new Vector2(pad.X, -4 * Constants.TILESIZE);
                        position = origin;
                        height = FLYHEIGHT;
                    }
                    break;
                case HeliState.entering:
                    stateTimer = Helpers.Clamp(stateTimer + Helpers.GetDelta(gameTime, arrivalTime * 0.5f * speedModifier));
                    // The pad is read every frame, so a moved pad bends the approach toward it.
                    position = Helpers.Lerp(origin, pad, stateTimer);
                    if (stateTimer >= 1f)
                    {
                        heliState = HeliState.lowering;
                        stateTimer = 0f;
                        if (onStartLowering != null)
                            onStartLowering(this, new GenericArgs());
                    }
                    break;
                case HeliState.lowering:
                    position = pad;
                    stateTimer = Helpers.Clamp(stateTimer + Helpers.GetDelta(gameTime, Constants.HELI_LOWERTIME));
                    height = Helpers.Lerp(FLYHEIGHT, 0f, stateTimer);
                    // A takeoff order is tested before landing, so it cuts the descent short.
                    if (takeoffOrdered)
                        StartRising();
                    else if (stateTimer >= 1f)
                    {
                        heliState = HeliState.landed;
                        stateTimer = 0f;
                        landedTimer = 0f;
                        loadTimer = 0f;
                    }
                    break;
                case HeliState.landed:
                    position = pad;
                    height = 0f;
                    UpdateLoading(gameTime, world, destX, destY, gameMessageManager);
                    // Any of three ends the stay: a takeoff order, a full cabin, or
                    // HELI_LANDEDTIME passing since landing or the last boarding, because
                    // UpdateLoading resets that timer for each passenger.
                    if (takeoffOrdered || passengers.Count >= capacity || landedTimer >= Constants.HELI_LANDEDTIME)
                        StartRising();
                    break;
                case HeliState.rising:
                    stateTimer = Helpers.Clamp(stateTimer + Helpers.GetDelta(gameTime, Constants.HELI_RAISETIME));
                    height = Helpers.Lerp(0f, FLYHEIGHT, stateTimer);
                    if (stateTimer >= 1f)
                        Liftoff(world, gameMessageManager);
                    break;
                case HeliState.leaving:
                    stateTimer = Helpers.Clamp(stateTimer + Helpers.GetDelta(gameTime, arrivalTime * 0.5f * speedModifier));
                    // Flies straight up the column it rose from, back to four tiles above the top
                    // edge.
                    position = Helpers.Lerp(origin, new Vector2(origin.X, -4 * Constants.TILESIZE), stateTimer);
                    if (stateTimer >= 1f)
                    {
                        heliState = HeliState.waiting;
                        stateTimer = 0f;
                    }
                    break;
            }
        }

        /// <summary>
        /// Calls the humans within the gather radius to the pad and takes one aboard per load
        /// time from those who reached it. The wait restarts with each boarding.
        /// </summary>
        void UpdateLoading(float gameTime, World world, int destX, int destY, GameMessageManager gameMessageManager)
        {
            // Squared distances avoid a square root: if the radius were 5, tiles up to 25 away
            // squared would count.
            int r2 = Constants.GAME_HELI_GATHERRADIUS * Constants.GAME_HELI_GATHERRADIUS;
            Person ready = null;
            for (int i = 0; i < world.persons.Count; i++)
            {
                Person p = world.persons[i];
                if (p.IsDead || p.IsEvacuated || !p.IsHuman)
                    continue;
                Point t = p.TilePosition;
                if (Helpers.GetDistanceSquared(t.X, t.Y, destX, destY) > r2)
                    continue;
                // A person in the 3 by 3 square around the pad with no path left is ready, and the
                // first one in list order is the one boarded. Everyone else in range is sent to
                // the pad again on every frame.
                if (Math.Abs(t.X - destX) <= 1 && Math.Abs(t.Y - destY) <= 1 && p.pathPoints.Count == 0)
                {
                    if (ready == null)
                        ready = p;
                }
                else
                    p.Evacuate(world, destX, destY);
            }
            landedTimer += gameTime;
            if (ready == null)
                return;
            // loadTimer grows only while someone is ready: with loadTime 1 and 0.25 s steps, four
            // steps board one person, after which both timers restart.
            loadTimer += gameTime;
            if (loadTimer < loadTime || passengers.Count >= capacity)
                return;
            loadTimer = 0f;
            landedTimer = 0f;
            ready.Board();
            passengers.Add(ready);
        }

        /// <summary>
        /// Leaves with everyone aboard: the liftoff event carries the civilians, the scientist
        /// event each scientist.
        /// </summary>
        void Liftoff(World world, GameMessageManager gameMessageManager)
        {
            int civilians = 0;
            int scientists = 0;
            for (int i = 0; i < passengers.Count; i++)
            {
                if (passengers[i].personType == PersonType.scientist)
                    scientists++;
                else
                    civilians++;
            }
            // People still walking to the pad are stopped, since the helicopter no longer waits
            // there.
            for (int i = 0; i < world.persons.Count; i++)
                if (world.persons[i].IsEvacuating)
                    world.persons[i].CancelEvacuation();
            // The liftoff event fires even when there are no civilians; the scientist event fires
            // only when there is at least one scientist.
            if (onLiftoff != null)
                onLiftoff(this, new GenericArgs { int01 = civilians });
            if (scientists > 0 && onScientistRescue != null)
                onScientistRescue(this, new GenericArgs { int01 = scientists });
            if (gameMessageManager != null && passengers.Count > 0)
                gameMessageManager.AddMessage(new string[] { passengers.Count + " RESCUED" }, beaconX, beaconY, Constants.HELICOLOR);
            passengers.Clear();
            heliState = HeliState.leaving;
            stateTimer = 0f;
            // Leaving starts from where the helicopter rose, not from the current pad.
            origin = position;
        }

        /// <summary>
        /// Hull and rotor, drawn in the city's 3D pass.
        /// </summary>
        public void Draw()
        {
            if (heliState == HeliState.waiting)
                return;
            DrawManager dm = Assets.screenManager.drawmanager;
            // Higher means larger and a shadow farther off: at height 200 the scale is 1.5, the
            // hull is 72 by 144, and the shadow lies 60 pixels down and right on the ground.
            float scale = 1f + height / FLYHEIGHT * 0.5f;
            dm.DrawPoly(position.X + height * 0.3f, position.Y + height * 0.3f, 0f, 0f, 0f, 48, 96, 0f, Sprites.blank, Cardinal.north, new Color(0, 0, 0, 100));
            dm.DrawPoly(position.X, position.Y, height, 0f, 0f, (int)(48 * scale), (int)(96 * scale), 0f, Sprites.helicopter.hull, Cardinal.north, Constants.HELICOLOR);
            // The rotor is drawn one unit higher than the hull.
            dm.DrawPoly(position.X, position.Y, height + 1, 0f, 0f, (int)(110 * scale), (int)(8 * scale), rotorAngle, Sprites.helicopter.rotor, Cardinal.north, new Color(40, 40, 40, 200));
        }

        public void DrawLines()
        {
        }

        /// <summary>
        /// Passengers over capacity beside the pad while it is down.
        /// </summary>
        public void DrawUI()
        {
            // Shown only on the ground with a pad set; the label sits 40 pixels above the pad and
            // reads loaded over capacity, such as 3/20.
            if (heliState != HeliState.landed || beaconX < 0)
                return;
            Vector2 pos = Helpers.GetCoordsFromWorld(beaconX * Constants.TILESIZE, beaconY * Constants.TILESIZE) + new Vector2(0, -40);
            Assets.screenManager.drawmanager.DrawStringOutline(Assets.Fonts.din015, passengers.Count + "/" + capacity, pos, Color.White, Color.Black, 0f, TextAlign.CenterCenter, 0.8f);
        }
    }
}
