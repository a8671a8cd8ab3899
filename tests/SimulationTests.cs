/*
 * Runs the battle simulation headlessly against the real balance and map data and checks its
 * rules: fixed-point geometry and physics queries, damage tables and boosts, unit state changes,
 * waypoints, siege scoring, and that two replays of the same script give the same frame log. A
 * static constructor loads the data once. NewMatch resets the shared game state, the mission and
 * the recorded view events, and so must run before each scenario. Units are spawned through
 * Create, which skips the placing phase. Every scenario advances the game by calling
 * GameLogic.Update one tick at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using d2;
using game;
using Xunit;

// Battle simulation rules: d2 geometry and queries, damage, unit states, waypoints, siege scoring
// and determinism. Runs on the real balance.bytes and map.bytes.
[Collection("game")]
public class SimulationTests
{
    // A view that only records what the simulation tells it.
    class NullView : IUnitView
    {
        /// <summary>
        /// Shared by every view and cleared only by NewMatch, so it holds the events of the current
        /// match. The xUnit "game" collection keeps tests that share this list and the global game
        /// state from running in parallel.
        /// </summary>
        public static List<string> Events = new List<string>();
        BaseUnit _unit;
        public void OnInit(BaseUnit unit, Vector pos, int rotation, int altitude) { _unit = unit; }
        public void OnPlacing(int percent) { }
        public void OnMove(Vector pos, int altitude) { }
        public void OnStop(Vector pos) { }
        public void OnRotate(int rotation, int turretRotation) { }
        /// <summary>
        /// The event text is the unit's Uid, plus " hit" when the shot landed on a position; tests
        /// match these exact strings.
        /// </summary>
        public void OnFire(int rotation, int turretRotation, int fireIdx, Vector hitPos) { Events.Add("fire " + _unit.Uid + (hitPos != null ? " hit" : "")); }
        /// <summary>
        /// The attack type is appended, so a test can check what kind of attack killed a unit.
        /// </summary>
        public void OnDie(ATTACK_TYPE attackType) { Events.Add("die " + _unit.Uid + " " + attackType); }
        public void OnDestroyUnit() { }
        public void OnHit(int hp, int curHp, int damage) { Events.Add("hit " + _unit.Uid); }
        public void OnSetState(BaseUnit.STATE state) { }
        public void OnShow() { }
        public void OnHide() { }
    }

    class NullFactory : IUnitViewFactory
    {
        public IUnitView OnCreate(UID uid) { return new NullView(); }
        public IUnitView OnCreate(string name) { return new NullView(); }
    }

    class Receiver : IReceiver
    {
        public List<object[]> Messages = new List<object[]>();
        /// <summary>
        /// Every message the mission sends must be an object array; its first element is read as
        /// the MESSAGE_TYPE.
        /// </summary>
        public void OnMessage(object obj) { Messages.Add((object[])obj); }
    }

    // A plain collidable box for the d2 queries.
    class Box : Unit
    {
        /// <summary>
        /// A square of side width on layerMask. With a width of 40 its faces sit 20 from its
        /// centre, which is why the Linecast below stops at 280 for a box centred at 300.
        /// </summary>
        public Box(int id, int x, int y, int width, int layerMask)
        {
            Initialize(id, layerMask, new Vector(x, y), 0, width, width, true);
        }
    }

    /// <summary>
    /// Walks up the parent directories from the test binary until it finds either data layout, then
    /// loads the balance and map data once for every test in the class.
    /// </summary>
    static SimulationTests()
    {
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "src/Resources/Data/balance.bytes")) && !File.Exists(Path.Combine(dir, "Resources/Data/balance.bytes")))
            dir = Path.GetDirectoryName(dir);
        string data = File.Exists(Path.Combine(dir, "Resources/Data/balance.bytes")) ? Path.Combine(dir, "Resources/Data") : Path.Combine(dir, "src/Resources/Data");
        Assert.True(Stat.LoadData(File.ReadAllBytes(Path.Combine(data, "balance.bytes"))));
        d2fog.MapDataManager.Init(File.ReadAllBytes(Path.Combine(data, "map.bytes")));
    }

    /// <summary>
    /// Order matters: views are reset before GameLogic.Init, and the mission gets its receiver
    /// before both sides start, so any messages sent at start land in the returned receiver.
    /// </summary>
    static Receiver NewMatch()
    {
        NullView.Events.Clear();
        GameLogic.Init(new NullFactory());
        Receiver receiver = new Receiver();
        Mission.Instance = new SiegeMission();
        Mission.Instance.Init(receiver);
        Mission.Instance.StartByPlayer(SIDE.UP, 1);
        Mission.Instance.StartByPlayer(SIDE.DOWN, 1);
        return receiver;
    }

    static BaseUnit Create(UID uid, SIDE side, int x, int y)
    {
        // Zeroing _placeFrame lets the unit act on the first tick. The states test spawns through
        // GameLogic.CreateUnit directly so that it keeps its placing phase.
        Props props = Stat.Get(uid, 1);
        props._placeFrame = 0;
        return GameLogic.CreateUnit(uid, side, props, new Vector(x, y));
    }

    static bool Alive(BaseUnit unit)
    {
        // A unit counts as alive only while physics still holds its id; it drops out once it is
        // destroyed.
        return Physics.Exist(unit.Id);
    }

    [Fact]
    public void Geometry_And_Physics_Queries()
    {
        // Angles are in hundredths of a degree, counter-clockwise from +x: (0,100) gives 0 and
        // (100,0) gives 9000, so Atan's first argument is y. The point (-500,866) is 330 degrees,
        // within 2 of 33000.
        Assert.Equal(0, d2.Math.Atan(0, 100));
        Assert.Equal(9000, d2.Math.Atan(100, 0));
        Assert.Equal(18000, d2.Math.Atan(0, -100));
        Assert.Equal(27000, d2.Math.Atan(-100, 0));
        Assert.InRange(d2.Math.Atan(100, 100), 4499, 4501);
        Assert.InRange(d2.Math.Atan(-100, -100), 22499, 22501);
        Assert.InRange(d2.Math.Atan(-500, 866), 33000 - 2, 33000 + 2);
        Assert.Equal(13500, Physics.LookRotation(new Vector(0, 0), new Vector(-10, 10)));
        // Rotation 3000 with length 1000 gives (866, 500), the truncated cos and sin of 30
        // degrees.
        Vector v = Vector.CreateByRotation(3000, 1000);
        Assert.Equal(866, v._x);
        Assert.Equal(500, v._y);
        Assert.Equal(50, new Vector(0, 0).Distance(new Vector(30, 40)));
        Assert.Equal(DIRECTION.UP_LEFT, DIRECTION.GetRotationToFlag(1350));
        Assert.Equal(DIRECTION.DOWN, DIRECTION.GetRotationToFlag(2700));

        Grid.Clear();
        Physics.Clear();
        Box near = new Box(1, 0, 300, 40, 1);
        Box far = new Box(2, 0, 600, 40, 1);
        Box other = new Box(3, 0, 450, 40, 2);
        Box corner = new Box(4, 150, 150, 100, 1);
        Vector hit = new Vector();
        // Only layer 1 is tested, so the layer-2 box at 450 is ignored. The hit point is the near
        // box's lower face at 300 - 20 = 280.
        Assert.Same(near, Physics.Linecast(new Vector(0, 0), new Vector(0, 700), 1, hit));
        Assert.Equal(280, hit._y);
        // 9000 points along +y, where only the layer-2 box lies. 27000 points along -y, where
        // there is nothing.
        Assert.Same(other, Physics.Raycast(new Vector(0, 0), 9000, 700, 2, hit));
        Assert.Null(Physics.Raycast(new Vector(0, 0), 27000, 700, 1, hit));

        List<Unit> ret = new List<Unit>();
        // Both radius queries test centre distance: near is exactly 300 away and is included, and
        // the corner box is 212 away. Far is 600 away, and the other box is on layer 2.
        Physics.OverlapCircle(new Vector(0, 0), 300, 1, ret);
        Assert.Equal(new[] { 1, 4 }, ids(ret, true));
        // The donut keeps centres from 250 to 650 on either layer. The unsorted order checked here
        // is by distance (300, 450, 600), and the corner box at 212 falls inside the hole.
        Physics.OverlapDonut(new Vector(0, 0), 250, 650, 1 | 2, ret);
        Assert.Equal(new[] { 1, 3, 2 }, ids(ret));
        // The corner box's centre is 212 away, but its box reaches within 150.
        Physics.OverlapCircle(new Vector(0, 0), 150, 1, ret);
        Assert.Empty(ret);
        // The precise query measures to the box: the corner box of side 100 reaches (100,100),
        // which is about 141 away.
        Physics.OverlapCirclePrecise(new Vector(0, 0), 150, 1, ret);
        Assert.Equal(new[] { 4 }, ids(ret));
    }

    static int[] ids(List<Unit> units, bool sort = false)
    {
        int[] ret = new int[units.Count];
        for (int i = 0; i < units.Count; i++) ret[i] = units[i]._id;
        if (sort) Array.Sort(ret);
        return ret;
    }

    [Fact]
    public void Damage_By_Attack_And_Target_Type()
    {
        Props rifle = Stat.Get(UID.US_Infantry, 1);
        Props cannon = Stat.Get(UID.German_Tiger, 1);
        Props sniper = Stat.Get(UID.US_Sniper, 1);
        // Rifles deal full damage to type H but under a fifth of it to type M. Cannons do better
        // against M, and the sniper hits H more than ten times harder than M. Level 5 raises base
        // damage above level 1.
        Assert.Equal(rifle._damage, Damage.GetDamage(rifle, UNIT_TYPE.H));
        Assert.True(Damage.GetDamage(rifle, UNIT_TYPE.M) < rifle._damage / 5);
        Assert.True(Damage.GetDamage(cannon, UNIT_TYPE.M) > Damage.GetDamage(cannon, UNIT_TYPE.H));
        Assert.True(Damage.GetDamage(sniper, UNIT_TYPE.H) > 10 * Damage.GetDamage(sniper, UNIT_TYPE.M));
        Assert.True(Stat.Get(UID.US_Infantry, 5)._damage > rifle._damage);

        // A barrack boosts its side's infantry while it stands.
        NewMatch();
        BaseUnit target = Create(UID.German_Infantry, SIDE.UP, 0, 500);
        BaseUnit shooter = Create(UID.US_Infantry, SIDE.DOWN, 0, -500);
        Damage damage = new Damage(shooter);
        int plain = damage.GetDamage(UNIT_TYPE.H);
        BaseUnit barrack = Create(UID.Barrack, SIDE.DOWN, 500, -1300);
        // A standing barrack gives its own side a boost of 1 for type H, and the enemy side gets
        // none.
        Assert.Equal(1, Damage.GetBoost(SIDE.DOWN, UNIT_TYPE.H));
        Assert.Equal(0, Damage.GetBoost(SIDE.UP, UNIT_TYPE.H));
        // One boost step is +10% with integer division, so a plain 25 would become 27.
        Assert.Equal(plain * 11 / 10, damage.GetDamage(UNIT_TYPE.H));
        // The barrack is worn down with the enemy infantry's damage until physics drops it; the
        // boost must then fall back to 0.
        while (Alive(barrack))
            barrack.Hit(new Damage(target));
        Assert.Equal(0, Damage.GetBoost(SIDE.DOWN, UNIT_TYPE.H));
        Assert.Equal(plain, damage.GetDamage(UNIT_TYPE.H));

        // A flame zone hits an enemy whose centre is inside it once a tick.
        NewMatch();
        Create(UID.FlameSmall, SIDE.DOWN, 0, 0);
        Create(UID.German_Tiger, SIDE.UP, 0, 50);
        // The loop stops at the first hit, within 50 ticks. Assert.Single then checks that this
        // tick produced only one hit, not one per overlap.
        for (int i = 0; i < 50 && !NullView.Events.Contains("hit German_Tiger"); i++) GameLogic.Update();
        Assert.Single(NullView.Events, e => e == "hit German_Tiger");
    }

    [Fact]
    public void Unit_States_Placing_Move_Fire_Dead()
    {
        NewMatch();
        // The placing frame from balance is kept, so the soldier starts in PLACING and switches to
        // MOVE only after GameLogic.Frame passes that frame count.
        BaseUnit soldier = GameLogic.CreateUnit(UID.US_Infantry, SIDE.DOWN, Stat.Get(UID.US_Infantry, 1), new Vector(0, -900));
        BaseUnit enemy = Create(UID.German_Infantry, SIDE.UP, 0, -400);
        Assert.Equal(BaseUnit.STATE.PLACING, soldier.State);
        int placeFrame = Stat.GetRef(UID.US_Infantry)._placeFrame;
        while (GameLogic.Frame <= placeFrame) GameLogic.Update();
        Assert.Equal(BaseUnit.STATE.MOVE, soldier.State);
        int y = soldier._pos._y;
        GameLogic.Update();
        // A DOWN-side unit advances towards +y.
        Assert.True(soldier._pos._y > y);

        List<BaseUnit.STATE> seen = new List<BaseUnit.STATE>();
        // The loop runs until one side dies, or 2000 ticks pass, and records every state the
        // soldier enters. Both STOP and REBOUND must appear during the fight.
        for (int i = 0; i < 2000 && Alive(soldier) && Alive(enemy); i++)
        {
            GameLogic.Update();
            if (!seen.Contains(soldier.State)) seen.Add(soldier.State);
        }
        Assert.Contains(BaseUnit.STATE.STOP, seen);
        Assert.Contains(BaseUnit.STATE.REBOUND, seen);
        BaseUnit dead = Alive(soldier) ? enemy : soldier;
        Assert.False(Alive(dead));
        Assert.Equal(BaseUnit.STATE.DEAD, dead.State);
        // The die event must end in the attack type G.
        Assert.Contains(NullView.Events, e => e.StartsWith("die") && e.EndsWith(" G"));
        // A dead unit stays DEAD for a while; after 30 more ticks it must be DESTROY and gone from
        // physics.
        for (int i = 0; i < 30; i++) GameLogic.Update();
        Assert.Equal(BaseUnit.STATE.DESTROY, dead.State);
        Assert.DoesNotContain(dead, Physics._units);
        // The winner goes back to moving once no enemy is in range.
        BaseUnit winner = Alive(soldier) ? soldier : enemy;
        for (int i = 0; i < 200 && winner.State != BaseUnit.STATE.MOVE; i++) GameLogic.Update();
        Assert.Equal(BaseUnit.STATE.MOVE, winner.State);

        // A side fires only at what it sees: the howitzer outranges its own sight until a watch
        // tower sees the nest.
        NewMatch();
        Create(UID.Howitzer, SIDE.DOWN, 0, -1000);
        BaseUnit nest = Create(UID.German_Nest, SIDE.UP, 0, -150);
        // The howitzer's range covers the nest but its side's sight does not, so 200 ticks pass
        // without a shot.
        for (int i = 0; i < 200; i++) GameLogic.Update();
        Assert.False(nest.GetVisibleBySide(SIDE.DOWN));
        Assert.DoesNotContain("fire Howitzer", NullView.Events);
        // Visibility is updated when the tower is created, before any tick runs.
        Create(UID.WatchTower, SIDE.DOWN, 400, -700);
        Assert.True(nest.GetVisibleBySide(SIDE.DOWN));
        for (int i = 0; i < 200; i++) GameLogic.Update();
        Assert.Contains("fire Howitzer", NullView.Events);
    }

    [Fact]
    public void WayPoints_And_Arrival()
    {
        NewMatch();
        BaseUnit down = Create(UID.US_Infantry, SIDE.DOWN, -300, 1100);
        BaseUnit up = Create(UID.German_Infantry, SIDE.UP, 300, -1100);
        EndLineWayPoint line = new EndLineWayPoint(down);
        // A DOWN unit's end line lies towards +y (9000) and an UP unit's towards -y (27000).
        Assert.Equal(9000, line.GetForwardRotation(down));
        Assert.False(line.CheckArrived(down));
        Assert.Equal(27000, new EndLineWayPoint(up).GetForwardRotation(up));
        EnemyHQWayPoint hq = new EnemyHQWayPoint(down);
        // For the DOWN side, the enemy headquarters waypoint aims at (0,1500).
        Assert.Equal(Physics.LookRotation(down._pos, new Vector(0, 1500)), hq.GetForwardRotation(down));
        Assert.False(hq.CheckArrived(down));

        // A truck drives to the far end line, then unloads its six soldiers there.
        BaseUnit truck = Create(UID.US_Truck, SIDE.DOWN, 600, 0);
        int units = Physics._units.Count;
        // The truck is taken out of physics when it unloads, which must happen at or past
        // DOWN_END.
        for (int i = 0; i < 1000 && Alive(truck); i++) GameLogic.Update();
        Assert.False(Alive(truck));
        Assert.True(truck._pos._y >= EndLineWayPoint.DOWN_END);
        // One more tick lets the unloaded soldiers appear in physics. The count includes the
        // infantry spawned earlier, so it checks at least six.
        GameLogic.Update();
        int soldiers = 0;
        foreach (Unit unit in Physics._units)
            if (((BaseUnit)unit).Uid == UID.US_Infantry || ((BaseUnit)unit).Uid == UID.US_Captain || ((BaseUnit)unit).Uid == UID.US_Grenade || ((BaseUnit)unit).Uid == UID.US_Support)
                soldiers++;
        Assert.True(soldiers >= 6);
    }

    [Fact]
    public void SiegeMission_Scoring()
    {
        Receiver receiver = NewMatch();
        BaseUnit hqUp = null;
        foreach (Unit unit in Physics._units)
            if (((BaseUnit)unit).Uid == UID.Headquarter && ((BaseUnit)unit).Side == SIDE.UP)
                hqUp = (BaseUnit)unit;
        BaseUnit tank = Create(UID.US_M26, SIDE.DOWN, 0, -1000);
        BaseUnit victim = Create(UID.German_Infantry, SIDE.UP, 0, 1000);
        // Killing the victim sends ON_SCORE with both scores still 0 and then ON_DIE with the
        // victim's id, so no message may have been sent at match start. An infantry kill alone
        // does not end the match.
        victim.Hit(new Damage(tank));
        while (Alive(victim)) victim.Hit(new Damage(tank));
        Assert.False(Mission.GameOver);
        Assert.Equal(new object[] { MESSAGE_TYPE.ON_SCORE, 0, 0 }, receiver.Messages[0]);
        Assert.Equal(new object[] { MESSAGE_TYPE.ON_DIE, victim.Id }, receiver.Messages[1]);

        receiver.Messages.Clear();
        while (Alive(hqUp)) hqUp.Hit(new Damage(tank));
        Assert.True(Mission.GameOver);
        Assert.Equal(new object[] { MESSAGE_TYPE.END_MATCH, 0, 1 }, receiver.Messages[0]);
        Assert.Equal(new object[] { MESSAGE_TYPE.ON_SCORE, 0, 1 }, receiver.Messages[1]);
        // Nothing moves once the match is over.
        int y = tank._pos._y;
        GameLogic.Update();
        Assert.Equal(y, tank._pos._y);
    }

    // A scripted match: (frame, side, uid, x, y); squads spread like Player.CreateUnit.
    static readonly object[][] SCRIPT = {
        new object[] { 1, SIDE.UP, UID.German_Nest, -300, 900 }, new object[] { 1, SIDE.UP, UID.MGBunker, 300, 900 },
        new object[] { 1, SIDE.UP, UID.ATBunker, 0, 1000 }, new object[] { 1, SIDE.UP, UID.WatchTower, -600, 1100 },
        new object[] { 1, SIDE.UP, UID.Mortar, 500, 1200 }, new object[] { 1, SIDE.UP, UID.Howitzer, -250, 1300 },
        new object[] { 1, SIDE.UP, UID.Bunker, -150, 1150 }, new object[] { 1, SIDE.UP, UID.Factory, -550, 1400 },
        new object[] { 1, SIDE.UP, UID.CommandPost, 250, 1300 }, new object[] { 1, SIDE.UP, UID.Mine, -150, 500 },
        new object[] { 1, SIDE.UP, UID.Mine, 150, 500 }, new object[] { 1, SIDE.UP, UID.German_Truck, 400, 1000 },
        new object[] { 1, SIDE.DOWN, UID.Barrack, 500, -1300 }, new object[] { 1, SIDE.DOWN, UID.Factory, -500, -1300 },
        new object[] { 1, SIDE.DOWN, UID.CommandPost, 250, -1300 }, new object[] { 1, SIDE.DOWN, UID.US_Nest, 0, -800 },
        new object[] { 10, SIDE.DOWN, UID.US_M10, -300, -1000 }, new object[] { 10, SIDE.DOWN, UID.US_M4E8, 300, -1000 },
        new object[] { 10, SIDE.DOWN, UID.US_Infantry9, 0, -1100 }, new object[] { 60, SIDE.DOWN, UID.US_Sniper2, -600, -1100 },
        new object[] { 60, SIDE.DOWN, UID.US_Grenade, 600, -1100 }, new object[] { 100, SIDE.DOWN, UID.US_Flame, 0, -900 },
        new object[] { 100, SIDE.DOWN, UID.US_M4A3, -600, -900 }, new object[] { 150, SIDE.DOWN, UID.US_M3, 600, -900 },
        new object[] { 150, SIDE.UP, UID.German_Infantry, 0, 1100 }, new object[] { 150, SIDE.UP, UID.German_Tiger, -400, 1100 },
        new object[] { 200, SIDE.UP, UID.German_Sniper, 400, 1200 }, new object[] { 200, SIDE.UP, UID.German_StugIV, 400, 1100 },
        new object[] { 300, SIDE.DOWN, UID.US_Captain5, 0, -1000 }, new object[] { 300, SIDE.DOWN, UID.US_Rocket, 300, -1000 },
        new object[] { 300, SIDE.DOWN, UID.US_Support, -300, -1000 }, new object[] { 350, SIDE.DOWN, UID.US_M26, 0, -1100 },
        new object[] { 400, SIDE.UP, UID.German_Sdkfz251, 0, 1100 }, new object[] { 400, SIDE.UP, UID.German_Flame, -200, 1000 },
        new object[] { 450, SIDE.DOWN, UID.Smoke, 0, 900 }, new object[] { 450, SIDE.DOWN, UID.Flare, 0, 300 },
        new object[] { 500, SIDE.DOWN, UID.US_FighterBomb, 300, 900 }, new object[] { 500, SIDE.DOWN, UID.US_Fighter, -300, 900 },
        new object[] { 550, SIDE.DOWN, UID.ArtilleryLight, 0, 1000 }, new object[] { 600, SIDE.DOWN, UID.Artillery, -300, 1100 },
        new object[] { 600, SIDE.DOWN, UID.US_Airborne, 0, 700 }, new object[] { 650, SIDE.UP, UID.German_Airborne, 0, -700 },
        new object[] { 700, SIDE.DOWN, UID.US_Truck, 600, -1000 }, new object[] { 800, SIDE.DOWN, UID.US_M26, 0, -1100 },
        new object[] { 800, SIDE.DOWN, UID.US_Infantry9, 0, -1100 }, new object[] { 1000, SIDE.DOWN, UID.US_M4E8, -300, -1100 },
        new object[] { 1000, SIDE.DOWN, UID.US_Captain5, 300, -1100 }, new object[] { 1200, SIDE.DOWN, UID.US_FighterBomb, 0, 1450 },
        new object[] { 1300, SIDE.DOWN, UID.US_FighterBomb, 0, 1450 }, new object[] { 1400, SIDE.DOWN, UID.Artillery, 0, 1450 },
        new object[] { 1500, SIDE.DOWN, UID.US_M26, -300, -1100 }, new object[] { 1500, SIDE.DOWN, UID.US_Infantry9, 300, -1100 },
        new object[] { 1700, SIDE.DOWN, UID.US_M4E8, 300, -1100 }, new object[] { 1700, SIDE.DOWN, UID.US_Captain5, -300, -1100 },
    };

    /// <summary>
    /// Indexed by a props' _unitCount, each entry holds x,y offset pairs, one pair per squad
    /// member. Counts 6 to 8 and 0 have no layout, so every scripted uid must have a unit count of
    /// 1 to 5 or 9.
    /// </summary>
    static readonly int[][] XZ_OFFSETS = {
        null, new[] { 0, 0 }, new[] { 0, 0, 100, 0 }, new[] { 0, 0, -100, 0, 100, 0 }, new[] { 0, 0, 100, 0, 0, -100, 100, -100 },
        new[] { 0, 0, -100, 100, 100, 100, -100, -100, 100, -100 }, null, null, null,
        new[] { 0, 0, -100, 0, 100, 0, 0, 100, -100, 100, 100, 100, 0, -100, -100, -100, 100, -100 },
    };

    /// <summary>
    /// Runs the script for up to maxFrames ticks or until the match ends. Units are queued before
    /// each tick and appear after GameLogic.Update. Each tick adds a block listing every unit's id,
    /// uid, state and position to the log. Messages from the run are copied into receiver when one
    /// is given.
    /// </summary>
    static string RunScriptedMatch(int maxFrames, Receiver receiver = null)
    {
        Receiver r = NewMatch();
        StringBuilder log = new StringBuilder();
        for (int frame = 1; frame <= maxFrames && !Mission.GameOver; frame++)
        {
            foreach (object[] step in SCRIPT)
            {
                if ((int)step[0] != frame) continue;
                UID uid = (UID)step[2];
                Props props = Stat.Get(uid, 1);
                int[] offsets = XZ_OFFSETS[props._unitCount];
                for (int i = 0; i < offsets.Length; i += 2)
                    GameLogic.EnqueueCreateUnit(uid, (SIDE)step[1], props, new Vector((int)step[3] + offsets[i], (int)step[4] + offsets[i + 1]));
                // Population is charged once per scripted row for the whole squad, separately from
                // the queued creations.
                BaseUnit.AddPopulation((SIDE)step[1], props, props._unitCount);
            }
            GameLogic.Update();
            // ReplayManager.LogFrame's format.
            log.Append("Frame ").Append(GameLogic.Frame).Append('\n');
            foreach (Unit u in Physics._units)
            {
                BaseUnit unit = (BaseUnit)u;
                log.Append(unit.Id).Append(' ').Append(unit.Uid).Append(' ').Append(unit.State).Append(' ').Append(unit._pos._x).Append(',').Append(unit._pos._y).Append('\n');
            }
        }
        if (receiver != null) receiver.Messages.AddRange(r.Messages);
        return log.ToString();
    }

    [Fact]
    public void Determinism_Same_Inputs_Same_FrameLog()
    {
        Receiver receiver = new Receiver();
        string first = RunScriptedMatch(6000, receiver);
        // The events are copied because the second run's NewMatch clears the shared list.
        List<string> events = new List<string>(NullView.Events);
        string second = RunScriptedMatch(6000);
        Assert.Equal(first, second);
        Assert.Equal(events, NullView.Events);

        // The match ends with one headquarters down, 1-0.
        Assert.True(Mission.GameOver);
        object[] end = receiver.Messages.Find(m => (MESSAGE_TYPE)m[0] == MESSAGE_TYPE.END_MATCH);
        Assert.NotNull(end);
        // Exactly one point is scored in total, from one headquarters falling.
        Assert.Equal(1, (int)end[1] + (int)end[2]);
        Assert.Contains(events, e => e == "die Headquarter N" || e.StartsWith("die Headquarter"));
    }
}
