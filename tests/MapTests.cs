/*
 * Each test builds a fresh slgMap on stage 0 and reads the static grids slgMap.UnitMove and
 * slgMap.UnitAttackArea, which every call refills. The grids are indexed [y, x] while the methods
 * take (x, y), so UnitMove[0, 4] is where GetUnitMoveDir(4, 0) leads.
 */
using UnityEngine;
using Xunit;

/// <summary>The move search, the attack areas and the special areas, on stage M001's map (a
/// river down column 5 with bridges on rows 1, 5 and 8, a forest at (4, 1)).</summary>
public class MapTests
{
	static slgMap Map()
	{
		var map = new slgMap();
		map.Init(0);
		return map;
	}

	[Fact]
	public void MoveReachFollowsTerrainCostFromTheOwnCell()
	{
		var map = Map();
		map.SetUnit(0, 0, slgUnit.Type.PLAYER);
		// From (0, 0) with 5 points the start reads 99 and each reached cell keeps the points
		// left: four steps right leave 1, five steps down leave 0.
		map.SetUnitMove(0, 0, 5, slgUnit.Type.PLAYER, true, false);
		Assert.Equal(99, slgMap.UnitMove[0, 0]);
		Assert.Equal("", map.GetUnitMoveDir(0, 0));
		Assert.True(map.CheckUnitMove(0, 0));
		Assert.Equal(1, slgMap.UnitMove[0, 4]);
		Assert.Equal("1111", map.GetUnitMoveDir(4, 0));
		Assert.Equal(0, slgMap.UnitMove[5, 0]);
		Assert.Equal("22222", map.GetUnitMoveDir(0, 5));
		Assert.Equal(-1, slgMap.UnitMove[6, 0]);	// one step too far
		Assert.Equal(-1, slgMap.UnitMove[0, 5]);	// river
		// (4, 1) takes five steps, one of them onto a forest costing 2, so six points are needed.
		Assert.Equal(-1, slgMap.UnitMove[1, 4]);	// forest costs 2
		Assert.False(map.CheckUnitMove(5, 0));
	}

	[Fact]
	public void OtherSideBlocksTheWayAndOwnSideOnlyTheStop()
	{
		var map = Map();
		map.SetUnit(1, 0, slgUnit.Type.ENEMY);
		// With the first flag set, the enemy at (1, 0) blocks, so the way to (2, 0) bends round it
		// as "2110".
		map.SetUnitMove(0, 0, 5, slgUnit.Type.PLAYER, true, false);
		Assert.Equal(-1, slgMap.UnitMove[0, 1]);
		Assert.Equal("2110", map.GetUnitMoveDir(2, 0));
		// With the first flag cleared, the path runs straight through the enemy, yet (1, 0) still
		// can't be a stop.
		map.SetUnitMove(0, 0, 5, slgUnit.Type.PLAYER, false, false);
		Assert.Equal("11", map.GetUnitMoveDir(2, 0));
		Assert.False(map.CheckUnitMove(1, 0));

		map.SetUnit(1, 0, slgUnit.Type.NPC);
		map.SetUnitMove(0, 0, 5, slgUnit.Type.PLAYER, true, false);
		Assert.Equal("11", map.GetUnitMoveDir(2, 0));
		Assert.Equal(4, slgMap.UnitMove[0, 1]);
		Assert.False(map.CheckUnitMove(1, 0));
		// The last flag marks the NPC's cell -1, but (2, 0) still keeps 3 points after two steps,
		// so passing through stays open.
		map.SetUnitMove(0, 0, 5, slgUnit.Type.PLAYER, true, true);
		Assert.Equal(-1, slgMap.UnitMove[0, 1]);
		Assert.Equal(3, slgMap.UnitMove[0, 2]);
	}

	[Fact]
	public void AttackAreaTargetsTheOtherSideAndClipsAtTheEdges()
	{
		var map = Map();
		int[] near = { 0, 0 };
		map.SetUnit(1, 1, slgUnit.Type.ENEMY);
		map.SetUnit(0, 1, slgUnit.Type.NPC);
		// Hit cells include diagonals. The call returns true because the enemy at (1, 1) is hit,
		// while the NPC on the player's side is no target. Each hit cell stores the attacker's
		// cell as one coordinate times 30 plus the other.
		Assert.True(map.SetUnitAttack(0, 0, slgUnit.Type.PLAYER, ref near, true, true));
		Assert.True(map.CheckUnitAttack(1, 1));
		Assert.False(map.CheckUnitAttack(0, 1));
		Assert.Equal(0, slgMap.UnitAttackArea[1, 1]);
		Assert.Equal(-1, slgMap.UnitAttackArea[0, 2]);
		Assert.False(map.SetUnitAttack(1, 1, slgUnit.Type.ENEMY, ref near, true, false));	// no result asked
		Assert.True(map.CheckUnitAttack(0, 1));
		Assert.False(map.CheckUnitAttack(1, 1));

		// one RANGE special and the archers' reach: 3 cells, cut at the map's edge and river
		int[] far = { 1, 1 };
		map.SetUnitAttack(9, 9, slgUnit.Type.ENEMY, ref far, true, false);
		// From (9, 9) the reach spans 3 cells on each axis: (6, 6) is in, (5, 5) is out.
		Assert.Equal(9 * 30 + 9, slgMap.UnitAttackArea[6, 6]);
		Assert.Equal(-1, slgMap.UnitAttackArea[5, 5]);
		Assert.Equal(-1, slgMap.UnitAttackArea[9, 5]);	// river
		Assert.Equal(-1, slgMap.UnitAttackArea[9, 0]);
		// the line reach: straight and diagonal only
		int[] line = { 0, 2 };
		map.SetUnitAttack(2, 2, slgUnit.Type.PLAYER, ref line, true, false);
		// (4, 4), diagonal and two away, is hit; (4, 3), off the lines, is not.
		Assert.Equal(2 * 30 + 2, slgMap.UnitAttackArea[4, 4]);
		Assert.Equal(-1, slgMap.UnitAttackArea[3, 4]);
	}

	[Fact]
	public void SpecialAreasStackBySideAndAddTheTerrainDefence()
	{
		var map = Map();
		map.InitUnitCriticalUp(slgUnit.Type.PLAYER);
		map.SetUnitCriticalUp(slgUnit.Type.PLAYER, 0, 0, 1);
		Assert.Equal(0.1f, map.GetUnitCriticalUpRate(slgUnit.Type.PLAYER, 1, 1), 3);
		Assert.Equal(0f, map.GetUnitCriticalUpRate(slgUnit.Type.PLAYER, 2, 2));
		map.SetUnitCriticalUp(slgUnit.Type.PLAYER, 0, 0, 3);
		// Areas on one centre stack: (1, 1) gets 0.1 from each, and only the level 3 area reaches
		// (3, 3).
		Assert.Equal(0.2f, map.GetUnitCriticalUpRate(slgUnit.Type.PLAYER, 1, 1), 3);
		Assert.Equal(0.1f, map.GetUnitCriticalUpRate(slgUnit.Type.PLAYER, 3, 3), 3);
		Assert.Equal(0f, map.GetUnitCriticalUpRate(slgUnit.Type.ENEMY, 1, 1));

		map.InitUnitAttackUp(slgUnit.Type.ENEMY);
		map.SetUnitAttackUp(slgUnit.Type.ENEMY, 9, 9, 2);
		Assert.Equal(0.2f, map.GetUnitAttackUpRate(slgUnit.Type.ENEMY, 7, 7), 3);
		Assert.Equal(0f, map.GetUnitAttackUpRate(slgUnit.Type.ENEMY, 6, 6));

		map.InitUnitDefenseUp(slgUnit.Type.PLAYER);
		map.InitUnitDefenseDown(slgUnit.Type.PLAYER);
		Assert.Equal(0.1f, map.GetUnitDefenseRate(slgUnit.Type.PLAYER, 4, 1), 3);	// forest
		// An up area adds 0.1 to the forest's 0.1; a down area from the same centre takes it back.
		map.SetUnitDefenseUp(slgUnit.Type.PLAYER, 2, 2);
		Assert.Equal(0.2f, map.GetUnitDefenseRate(slgUnit.Type.PLAYER, 4, 1), 3);
		Assert.Equal(0f, map.GetUnitDefenseRate(slgUnit.Type.PLAYER, 4, 4));
		map.SetUnitDefenseDown(slgUnit.Type.PLAYER, 2, 2);
		Assert.Equal(0.1f, map.GetUnitDefenseRate(slgUnit.Type.PLAYER, 4, 1), 3);
	}

	[Fact]
	public void EveryStageLoadsWithItsUnitsOnCellsTheyCanStandOn()
	{
		for (int stage = 0; stage < (int)Work.STAGE.MAX; stage++) {
			var map = new slgMap();
			map.Init(stage);
			var turn = new slgTurn();
			turn.Init(1, slgTurn.Type.FIRST, stage);
			int units = 0;
			// Turns run from 1 until the unit CSV ends or turn 9, and each side's unit must find
			// its cell free to stand on before it is placed.
			for (turn.m_Turn = 1; !turn.m_CsvEnd && turn.m_Turn < 10; turn.m_Turn++) {
				while (turn.SetUnit()) {
					switch (turn.m_Unit.Type) {
					case slgUnit.Type.PLAYER:
					case slgUnit.Type.NPC:
					case slgUnit.Type.ENEMY:
						Assert.True(map.CheckUnitSet(turn.m_Unit.X, turn.m_Unit.Y), "stage " + stage + " unit at " + turn.m_Unit.X + "," + turn.m_Unit.Y);
						map.SetUnit(turn.m_Unit.X, turn.m_Unit.Y, turn.m_Unit.Type);
						units++;
						break;
					}
				}
			}
			Assert.Equal(slgUnit.CsvModelNoCount, units);
		}
	}
}
