/*
 * A short-lived unit that, on each frame until its countdown ends, gives the flare aura to units
 * of its own side within a circular radius. Init collects the grid cells covering the square
 * around that radius, and Update checks only the units in those cells.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game {
	public class FlareUnit : BaseUnit {
		private int _radiusPow2;
		private int _lifeFrame;
		private List<d2.Cell> _cells = new List<d2.Cell>();

		public FlareUnit () : base () {
		}
		
		public override void Init (int id, d2.Vector pos, SIDE side, Props props, IUnitView view) {
			_view = view;

			_props = props;
			_side = side;
			// The second argument is a one-bit mask built from the side's integer value; for
			// example, side 2 gives 4.
			this.Initialize (id, (1 << (int)_side), pos, BaseUnit.GetRotationBySide (side), _props._width, _props._height, false);
			d2.Grid.GetCellRectList (new d2.Vector (pos._x - _props._radius, pos._y - _props._radius),
			                         new d2.Vector (pos._x + _props._radius, pos._y + _props._radius),
			                         _cells);
			// The radius is stored squared for the range check; for example, a radius of 5 gives
			// 25.
			_radiusPow2 = d2.Math.Pow2 (_props._radius);
			_lifeFrame = _props._lifeFrame;
		}
		
		public override void Update () {
			if (Mission.GameOver) return;

			// With a life of 3 frames, three calls apply the aura and the fourth call kills the
			// unit.
			if (_lifeFrame <= 0) {
				Die (ATTACK_TYPE.N);
				return;
			}
			_lifeFrame--;
			foreach (d2.Cell node in _cells) {
				for (int i = 0; i < node._units.Count; ++i) {
					BaseUnit unit = node._units [i] as BaseUnit;
					// The square cell area is cut down to a circle here.
					if (unit.Side == _side && _pos.CheckInRangePow2 (unit._pos, _radiusPow2)) {
						unit.SetAura (Aura.TYPE.FLARE);
					}
				}
			}
		}
	}
}
