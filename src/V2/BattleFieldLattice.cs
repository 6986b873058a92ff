/*
 * Spatial hash of troop units over the battlefield rectangle from BattleConfig, used to find units
 * near a given one without scanning every unit. Each cell holds a lazily created list plus a count
 * in numbers. Register, UnRegister and UpdateTroopUnit keep the two in step, and UpdateTroopUnit
 * needs the unit's previous position on every move. GetTroopUnitsNearBy returns a reused chain of
 * NearByElementNode, one node per occupied cell in a square around the unit.
 */
using System;
using System.Collections.Generic;

namespace V2
{
	public class BattleFieldLattice
	{
		private float granularity_inverse;
		private int ROWS;
		private int COLUMNS;
		private List<TroopUnit>[,] lattice;
		private int[,] numbers;
		private NearByElementNode head = new NearByElementNode();
		
		public BattleFieldLattice(float granularity)
		{
			// Row comes from x and column from y: index = (coord - min) / granularity, truncated.
			// The +1 gives a cell for coordinates exactly on XMAX or YMAX. With granularity 40, x
			// = 1400 maps to row 110, so ROWS is 111.
			granularity_inverse = 1 / granularity;
			ROWS = (int)((BattleConfig.XMAX - BattleConfig.XMIN) * granularity_inverse) + 1;
			COLUMNS = (int)((BattleConfig.YMAX - BattleConfig.YMIN) * granularity_inverse) + 1;
			lattice = new List<TroopUnit>[ROWS, COLUMNS];
			numbers = new int[ROWS, COLUMNS];
		}
		
		public NearByElementNode GetTroopUnitsNearBy(TroopUnit whom, float radius)
		{
			NearByElementNode tail = null;
			NearByElementNode ret = null;
			
			int rIdx = (int)((whom.position.x - BattleConfig.XMIN) * granularity_inverse);
			int cIdx = (int)((whom.position.y - BattleConfig.YMIN) * granularity_inverse);
			
			// Scope adds one cell beyond radius/granularity, so the square covers the radius
			// wherever the unit sits within its cell. For example, radius 100 at granularity 40
			// scans 3 cells each way, a 7x7 block.
			int scope = (int)(radius * granularity_inverse) + 1;
			
			// Clamped to the grid, so a unit near an edge scans a smaller block.
			int rBeg = Math.Max(0, rIdx - scope);
			int rEnd = Math.Min(rIdx + scope, ROWS - 1);
			int cBeg = Math.Max(0, cIdx - scope);
			int cEnd = Math.Min(cIdx + scope, COLUMNS - 1);
			
			for (int i = rBeg; i <= rEnd; ++i)
			{
				for (int j = cBeg; j <= cEnd; ++j)
				{
					int sz = numbers[i, j];
					// Only cells with a positive count produce nodes. The node holds a reference
					// to the cell's list, not a copy.
					if (sz > 0)
					{
						if (ret == null)
						{
							// The first occupied cell reuses the member head, so each call
							// overwrites the chain returned by the previous call.
							ret = head;
							tail = head;
							ret.list = lattice[i, j];
							ret.listLen = sz;
							ret.isValid = true;
						}
						else
						{
							// Nodes left from longer earlier chains are reused. A new node is
							// allocated only when the chain grows beyond them.
							if (tail.next == null)
							{
								tail.next = new NearByElementNode();
							}
							tail = tail.next;
							tail.list = lattice[i, j];
							tail.listLen = sz;
							tail.isValid = true;
						}
					}
				}
			}
			
			// Only the first leftover node is flagged invalid. Nodes after it keep their old lists
			// and flags, so a walk should stop at the first invalid node.
			if (tail != null && tail.next != null)
			{
				tail.next.isValid = false;
			}
			
			// Null when no occupied cell lies in range.
			return ret;
		}
		
		public void UpdateTroopUnit(float xBefore, float yBefore, TroopUnit tu)
		{
			int rIdx = (int)((xBefore - BattleConfig.XMIN) * granularity_inverse);
			int cIdx = (int)((yBefore - BattleConfig.YMIN) * granularity_inverse);
			
			int newRIdx = (int)((tu.position.x - BattleConfig.XMIN) * granularity_inverse);
			int newCIdx = (int)((tu.position.y - BattleConfig.YMIN) * granularity_inverse);
			
			// A move within the same cell needs no bookkeeping.
			if (rIdx == newRIdx && cIdx == newCIdx)
			{
				return;
			}
			
			List<TroopUnit> slot = GetSlot(rIdx, cIdx);
			// Remove matches by reference. The unit must be present in the cell computed from its
			// previous position.
			Utils.Assert(slot.Remove(tu), string.Empty);
			numbers[rIdx, cIdx] -= 1;
			
			slot = GetSlot(newRIdx, newCIdx);
			slot.Add(tu);
			numbers[newRIdx, newCIdx] += 1;
		}

		public void RegisterTroopUnit(TroopUnit tu)
		{
			// The position must lie inside the battlefield, or the asserts in TryAddToSlot fire.
			TryAddToSlot((int)((tu.position.x - BattleConfig.XMIN) * granularity_inverse), 
			             (int)((tu.position.y - BattleConfig.YMIN) * granularity_inverse), tu);
		}
		
		public void UnRegisterTroopUnit(TroopUnit tu)
		{
			TryRemoveFromSlot((int)((tu.position.x - BattleConfig.XMIN) * granularity_inverse),
			                  (int)((tu.position.y - BattleConfig.YMIN) * granularity_inverse), tu);
		}

		private int GetRowNumber(float x)
		{
			return (int)((x - BattleConfig.XMIN) * granularity_inverse);
		}

		private int GetColumnNumber(float y)
		{
			return (int)((y - BattleConfig.YMIN) * granularity_inverse);
		}
		
		private NearByElementNode TryAddLatticeSlot(NearByElementNode tail, int row, int column)
		{
			if (row < 0 || row >= ROWS)
			{
				return tail;
			}
			
			if (column < 0 || column >= COLUMNS)
			{
				return tail;
			}
			
			List<TroopUnit> hit = lattice[row, column];
			if (hit != null && hit.Count > 0)
			{
				return new NearByElementNode
				{
					list = hit,
					next = tail
				};
			}
			return tail;
		}
		
		private void TryAddToSlot(int row, int column, TroopUnit tu)
		{
			Utils.Assert(row >= 0 && row < ROWS, string.Empty);
			Utils.Assert(column >= 0 && column < COLUMNS, string.Empty);
			
			List<TroopUnit> slot = GetSlot(row, column);
			slot.Add(tu);
			numbers[row, column] += 1;
		}

		private void TryRemoveFromSlot(int row, int column, TroopUnit tu)
		{
			Utils.Assert(row >= 0 && row < ROWS, string.Empty);
			Utils.Assert(column >= 0 && column < COLUMNS, string.Empty);
			
			List<TroopUnit> slot = GetSlot(row, column);
			// Matches by Id rather than by reference, and the count drops by however many entries
			// matched.
			int took = slot.RemoveAll(delegate(TroopUnit obj)
			                          {
				return tu.Id == obj.Id;
			});
			
			Utils.Assert(took > 0, string.Empty);
			numbers[row, column] -= took;
		}
		
		/// <summary>
		/// A cell gets its list on first use. numbers is kept separately, so empty cells are
		/// skipped during queries without touching their lists.
		/// </summary>
		private List<TroopUnit> GetSlot(int row, int column)
		{
			List<TroopUnit> slot = lattice[row, column];
			if (slot == null)
			{
				slot = new List<TroopUnit>();
				lattice[row, column] = slot;
			}
			return slot;
		}
	}
}
