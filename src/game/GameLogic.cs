/*
 * Holds the static state of one match: frame counter and parity, next unit id, per-side population
 * counts, per-message receiver lists and a queue of deferred unit creations. Init must run first,
 * because it builds the receiver lists, clears grid, physics and fog, and places five neutral
 * buildings. Each Update advances the frame, steps physics, then creates the units queued during
 * that step. This lets units request spawns mid-step and have them appear after it. CreateUnit
 * maps a UID to a unit class and initializes it with a fresh id and a view from the factory.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Zallelor;

namespace game
{
    public static class GameLogic
    {
        /// <summary>
        /// Filled by EnqueueCreateUnit; drained and cleared at the end of each Update.
        /// </summary>
        private static List<CreateUnitRequest> _createUnitReqs = new List<CreateUnitRequest>();
        private static int _frame;
        private static bool _oddFrame;
        /// <summary>
        /// Next id to hand out. Every building and unit takes one, so ids stay unique until Init
        /// resets this to zero. The five buildings take ids 0 to 4, so the first created unit gets
        /// 5.
        /// </summary>
        private static int _unitId;

        private static IUnitViewFactory _factory;
        /// <summary>
        /// One receiver list per MESSAGE_TYPE value. Indexing with (int)messageType needs the enum
        /// values to run from 0 to count minus 1.
        /// </summary>
        private static int MESSAGE_TYPE_SIZE = System.Enum.GetNames(typeof(MESSAGE_TYPE)).Length;
        /// <summary>
        /// Entries stay null until Init fills them, so AddReceiver and OnMessage need Init to have
        /// run first.
        /// </summary>
        private static List<IReceiver>[] _receivers = new List<IReceiver>[MESSAGE_TYPE_SIZE];
        /// <summary>
        /// Indexed by (int)side: entry 0 and entry 1, one per side.
        /// </summary>
        private static int[] _unitPopulation = new int[2];
        private static int[] _buildingPopulation = new int[2];

        public static int Frame { get { return _frame; } }
        public static bool OddFrame { get { return _oddFrame; } }
        public static bool EvenFrame { get { return !_oddFrame; } }

        public static void Init(IUnitViewFactory factory)
        {
            _frame = 0;
            // With _frame at 0 this is false, so frame 0 counts as even. Update then flips it,
            // making frame 1 odd and frame 2 even.
            _oddFrame = (_frame % 2 == 1);
            _unitId = 0;
            _factory = factory;
            _createUnitReqs.Clear();

            for (int i = 0; i < 2; ++i)
            {
                _unitPopulation[i] = 0;
                _buildingPopulation[i] = 0;
            }

            d2.Grid.Clear();
            d2.Physics.Clear();
            Fog.Init();

            for (int i = 0; i < MESSAGE_TYPE_SIZE; ++i)
            {
                // Fresh lists drop receivers from a previous match, so missions must register
                // again after every Init.
                _receivers[i] = new List<IReceiver>();
            }

            Damage.ClearBoost();

            // The centre building is created first, so it gets id 0, and the four others get ids 1
            // to 4 in this order.
            BuildingUnit.Create(_unitId++, new d2.Vector(0, 0), 300, _factory.OnCreate("Building02"));
            BuildingUnit.Create(_unitId++, new d2.Vector(500, 400), 200,  _factory.OnCreate("Building01"));
            BuildingUnit.Create(_unitId++, new d2.Vector(600, -300), 200, _factory.OnCreate("Building01"));
            BuildingUnit.Create(_unitId++, new d2.Vector(-600, 300), 200, _factory.OnCreate("Building01"));
            BuildingUnit.Create(_unitId++, new d2.Vector(-500, -400), 200, _factory.OnCreate("Building01"));
        }

        public static void Update()
        {
            // The frame number advances before physics runs, so units see the new frame number
            // during this step.
            _frame++;
            _oddFrame = !_oddFrame;

            d2.Physics.Update();

            // Queued requests are created after the physics step, and Clear then discards the
            // whole batch.
            foreach (var req in _createUnitReqs)
            {
                CreateUnit(req._uid, req._side, req._props, req._pos);
            }
            _createUnitReqs.Clear();
        }

        /// <summary>
        /// A UID with no case leaves ret null: nothing is initialized, no id is used, and the
        /// caller gets null.
        /// </summary>
        public static BaseUnit CreateUnit(UID uid, SIDE side, Props props, d2.Vector pos)
        {
            BaseUnit ret = null;

            switch (uid)
            {
                case UID.US_M10:
                case UID.US_M4E8:
                case UID.US_M26:
                case UID.German_StugIV:
                case UID.German_Panther:
                case UID.German_Tiger:
                case UID.German_KingTiger:
                    ret = new TankUnit();
                    break;
                case UID.US_M4A3:
                    ret = new TankFlameUnit();
                    break;
                case UID.US_Truck:
                case UID.German_Truck:
                    ret = new TruckUnit();
                    break;
                case UID.US_M3:
                case UID.German_Sdkfz251:
                    ret = new ArmoredGunUnit();
                    break;
                case UID.US_Infantry:
                case UID.German_Infantry:
                case UID.US_Infantry9:
                case UID.German_Infantry9:
                case UID.US_Captain:
                case UID.German_Captain:
                case UID.US_Captain5:
                case UID.German_Captain5:
                case UID.US_Support:
                case UID.German_Support:
                case UID.US_Rocket:
                case UID.German_Rocket:
                    ret = new SoldierUnit();
                    break;
                case UID.US_Sniper:
                case UID.German_Sniper:
                case UID.US_Sniper2:
                case UID.German_Sniper2:
                    ret = new SniperUnit();
                    break;
                case UID.US_Grenade:
                case UID.German_Grenade:
                    ret = new GrenadeUnit();
                    break;
                case UID.US_Flame:
                case UID.German_Flame:
                    ret = new FlameUnit();
                    break;
                case UID.US_Nest:
                case UID.German_Nest:
                    ret = new NestUnit();
                    break;
                case UID.Mine:
                    ret = new MineUnit();
                    break;
                case UID.Mortar:
                case UID.Howitzer:
                    ret = new CannonUnit();
                    break;
                case UID.Bunker:
                    ret = new BunkerUnit();
                    break;
                case UID.Headquarter:
                    ret = new HeadquarterUnit();
                    break;
                case UID.MortarShell:
                case UID.HowitzerShell:
                case UID.German_GrenadeShell:
                case UID.US_GrenadeShell:
                    ret = new BallisticUnit();
                    break;
                case UID.FlameSmall:
                case UID.FlameBig:
                    ret = new FlameZoneUnit();
                    break;
                case UID.Smoke:
                    ret = new SmokeUnit();
                    break;
                case UID.Flare:
                    ret = new FlareUnit();
                    break;
                case UID.WatchTower:
                    ret = new WatchTowerUnit();
                    break;
                case UID.US_Airborne:
                case UID.German_Airborne:
                    ret = new AirborneUnit();
                    break;
                case UID.Barrack:
                case UID.Factory:
                    ret = new BoostUnit();
                    break;
                case UID.CommandPost:
                    ret = new CommandPostUnit();
                    break;
                case UID.US_Fighter:
                case UID.German_Fighter:
                    ret = new FighterUnit();
                    break;
                case UID.US_FighterBomb:
                case UID.German_FighterBomb:
                    ret = new FighterBombUnit();
                    break;
                case UID.Artillery:
                    ret = new ArtilleryUnit();
                    break;
                case UID.MGBunker:
                    ret = new MGBunkerUnit();
                    break;
                case UID.ATBunker:
                    ret = new ATBunkerUnit();
                    break;
                case UID.ArtilleryLight:
                    ret = new ArtilleryLightUnit();
                    break;
            }

            if (ret != null)
                ret.InvokeInit(_unitId++, pos, side, props, _factory.OnCreate(uid));

            return ret;
        }

        /// <summary>
        /// Defers creation to the end of the next Update instead of creating the unit at once, as
        /// GrenadeUnit does for its shells.
        /// </summary>
        public static void EnqueueCreateUnit(UID uid, SIDE side, Props props, d2.Vector pos)
        {
            _createUnitReqs.Add(new CreateUnitRequest(uid, side, props, pos));
        }

        public static void AddReceiver(MESSAGE_TYPE messageType, IReceiver receiver)
        {
            _receivers[(int)messageType].Add(receiver);
        }

        /// <summary>
        /// Each receiver gets a new array holding messageType, side and unitId, in that order.
        /// Count is read again on every pass, so a receiver added during dispatch is also called.
        /// </summary>
        public static void OnMessage(MESSAGE_TYPE messageType, SIDE side, int unitId)
        {
            for (int i = 0; i < _receivers[(int)messageType].Count; ++i)
            {
                _receivers[(int)messageType][i].OnMessage(new object[] { messageType, side, unitId });
            }
        }

        public static int GetUnitPopulation(SIDE side)
        {
            return _unitPopulation[(int)side];
        }

        public static int GetBuildingPopulation(SIDE side)
        {
            return _buildingPopulation[(int)side];
        }

        /// <summary>
        /// The amount is added as given, with no clamping, so a negative value lowers the count.
        /// </summary>
        public static void AddUnitPopulation(SIDE side, int population)
        {
            _unitPopulation[(int)side] += population;
        }
        public static void AddBuildingPopulation(SIDE side, int population)
        {
            _buildingPopulation[(int)side] += population;
        }
    }
}
