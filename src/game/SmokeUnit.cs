/*
 * Smoke cloud that, on each Update until its frame count runs out, puts the smoke aura on units of
 * other sides within its radius, then dies. Init collects the grid cells around the spawn point
 * once, and Update scans only those cells.
 */
using UnityEngine;
using d2;
using System.Collections.Generic;

namespace game
{
	public class SmokeUnit : BaseUnit
	{
		private List<Cell> _cells = new List<Cell>();

		private int _radiusPow2 = 0;
		private int _lifeFrame = 0;

		public SmokeUnit()
		{
		}

		public override void Init(int id, Vector pos, SIDE side, Props props, IUnitView view)
		{
			_view = view;
			_props = props;
			_side = side;

			Initialize(id, 1 << (int)_side, pos, GetRotationBySide(_side), _props._width, _props._height, false);

			// Cells are gathered only here, so the covered area never moves; the square box is
			// trimmed to a circle in Update.
			Grid.GetCellRectList(new Vector(pos._x - _props._radius, pos._y - _props._radius), new Vector(pos._x + _props._radius, pos._y + _props._radius), _cells);

			_radiusPow2 = Math.Pow2(_props._radius);

			_lifeFrame = _props._lifeFrame;
		}

 
		public override void Update()
		{
			if (Mission.GameOver)
				return;

			// Starting at 3, the aura is applied on three Updates and the fourth dies; starting at
			// 0, it dies at once.
			if (_lifeFrame <= 0)
			{
				Die(ATTACK_TYPE.N);
				return;
			}

			_lifeFrame--;

			// 검색
			foreach (Cell c in _cells)
			{
				for (int i = 0; i < c._units.Count; i++)
				{
					BaseUnit u = c._units[i] as BaseUnit;
					if (u.Side != _side && _pos.CheckInRangePow2(u._pos, _radiusPow2))
						u.SetAura(Aura.TYPE.SMOKE);
				}
			}
		}
	}
}
