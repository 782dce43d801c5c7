using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>A battle scene of one stage, with its state at hand for arranging and checking.</summary>
class Battle : Play
{
	public readonly gmBattle B;

	public Battle(int stage) : base("GameMain")
	{
		Sys.Wk.BattleStage = stage;
		// Static fields keep their values between tests in one process, so the Restart flag is
		// cleared before any frame of the new battle runs.
		typeof(gmBattle).GetField("Restart", Flags).SetValue(null, false);
		Run(25);
		B = Find<gmBattle>();
	}

	/// <summary>
	/// Static and instance, public and private, so the one set of flags reaches gmBattle's private
	/// statics as well as its instance fields and methods.
	/// </summary>
	const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
	public slgUnit[] Units { get { return Get<slgUnit[]>(B, "SLGUnit"); } }
	public slgTurn Turn { get { return Get<slgTurn>(B, "SLGTurn"); } }
	public slgMap Map { get { return Get<slgMap>(B, "SLGMap"); } }
	public T Static<T>(string name) { return Get<T>(typeof(gmBattle), name); }
	public void Set(string name, object value) { typeof(gmBattle).GetField(name, Flags).SetValue(null, value); }
	public object Call(string method, params object[] args) { return typeof(gmBattle).GetMethod(method, Flags).Invoke(B, args); }
	/// <summary>
	/// Null while MessageExec reads NONE; otherwise the name of MessageType, such as WIN, LOSE or
	/// END, which the rule tests compare against.
	/// </summary>
	public string Message { get { return Static<object>("MessageExec").ToString() == "NONE" ? null : Static<object>("MessageType").ToString(); } }

	// The slot of the unit of that side with that Data number.
	public int Index(slgUnit.Type type, int no, int skip = 0)
	{
		// Scans the first 70 slots. skip is only decremented on a matching unit, because of the
		// short-circuit: with skip 1, the first match sees 1, leaves 0 and is passed over, and the
		// second match sees 0 and is returned. No match throws.
		for (int i = 0; i < 70; i++) if (Units[i].m_Use && Units[i].m_Type == type && Units[i].m_No == no && skip-- == 0) return i;
		throw new InvalidOperationException("no unit " + type + " " + no);
	}

	public void Place(int i, int x, int y)
	{
		slgUnit u = Units[i];
		Map.DelUnit(u.m_MapX, u.m_MapY);
		u.m_MapX = x;
		u.m_MapY = y;
		// Pixel centre of the cell on a 16-pixel grid: cell (3, 2) gives (56, 40). The old map
		// cell is cleared first, so the map and the unit agree on where it stands.
		u.m_Position = new Vector2(8f + 16f * x, 8f + 16f * y);
		Map.SetUnit(x, y, u.m_Type);
		Find<Battle3D>().SetUnitPosition(u.m_ModelId, u.m_Position.x, u.m_Position.y, 0);
	}

	// The player's unit attacks, as the attack command starts it, and the battle runs on until
	// the player selects again.
	public void Attack(int attacker, int target)
	{
		// The attacker becomes the selected unit with SelectUnitSpecialCount at -1 before
		// SetUnitAttack is called with the target; the turn is then put at PLAYER_ATTACK by hand
		// and frames run until selection comes back.
		Set("SelectUnitNo", attacker);
		Set("SelectUnitSpecialCount", -1);
		Call("SetUnitAttack", target);
		Turn.m_Type = slgTurn.Type.PLAYER_ATTACK;
		RunUntil(() => Turn.m_Type == slgTurn.Type.PLAYER_SELECT);
	}

	public void RunUntil(Func<bool> done, int frames = 3000)
	{
		// Checks before every frame and stops as soon as done holds; after at most frames steps
		// the assert fails the test if it still does not.
		for (int f = 0; f < frames && !done(); f++) Run(1);
		Assert.True(done());
	}

	// Starts auto play from the pause menu, as a player does.
	public void Auto()
	{
		Press("START", 2);
		Press("Fire2");
	}
}

public class BattleTests
{
	[Fact]
	public void StageM001PlaysToTheWinMessageAndLeaves()
	{
		var p = new Battle(0);
		Assert.Contains("敵軍の全滅", p.Labels);
		// f grows by 120 per round, so at most 67 rounds; the loop ends early once the scene has
		// left GameMain.
		for (int f = 0; f < 8000 && Host.LoadedScene == "GameMain"; f += 120) {
			p.Auto();
			p.Run(117);
		}
		Assert.Contains("sound: play STRM_BGM17_CLEAR0 on BGM volume 1.00", p.Log);
		Assert.Equal("Title", Host.LoadedScene);
	}

	[Fact]
	public void PlayerMovesAndAttacksThroughInput()
	{
		// Seeded before the battle is built, so the battle plays out the same on every run.
		UnityEngine.Random.InitState(3);
		var p = new Battle(0);
		int ryuubi = p.Index(slgUnit.Type.PLAYER, 0), bandit = p.Index(slgUnit.Type.ENEMY, 79, 3);
		p.Press("Fire1");
		Assert.Contains("移動", p.Labels);
		p.Press("Fire1");
		Assert.True(Play.Find<Battle3D>().DispAreaM);
		// Three steps on each axis; the Fire1 that follows confirms the move onto (3, 3).
		for (int i = 0; i < 3; i++) p.Press("Vertical2=1");
		for (int i = 0; i < 3; i++) p.Press("Horizontal2=1");
		p.Press("Fire1", 80);
		Assert.Equal((3, 3), (p.Units[ryuubi].m_MapX, p.Units[ryuubi].m_MapY));
		Assert.Contains("攻撃", p.Labels);
		p.Press("Fire1").Press("Horizontal2=1").Press("Fire1");
		bool number = false;
		p.RunUntil(() => {
			// Checked on every frame while the attack plays out, not just at the end, and
			// remembered once any active object named U103DAMAGE... appears.
			number |= Host.Objects.Any(o => o.name.StartsWith("U103DAMAGE"));
			return p.Turn.m_Type == slgTurn.Type.PLAYER_SELECT;
		});
		Assert.True(number);
		Assert.True(p.Units[bandit].m_Soldier < 3500);
		Assert.True(p.Units[bandit].m_ModelId.HPRate < 1f);
		Assert.True(p.Units[ryuubi].m_Soldier < 3500);	// the counterattack
		Assert.True(p.Units[ryuubi].m_ModelId.Finish);
	}

	[Fact]
	public void ButtonsJumpToggleOpenCloseAndCancel()
	{
		var p = new Battle(0);
		var b3d = Play.Find<Battle3D>();
		p.Press("R");
		Assert.Equal((1, 0), (p.Static<int>("MapCursorX"), p.Static<int>("MapCursorY")));
		p.Press("L");
		Assert.Equal((0, 0), (p.Static<int>("MapCursorX"), p.Static<int>("MapCursorY")));
		p.Press("SELECT");
		Assert.True(b3d.HideGrid);
		p.Press("Fire3");
		Assert.Contains("BGuide", p.Textures);
		p.Press("Fire1").Press("Fire3");
		Assert.DoesNotContain("BGuide", p.Textures);
		p.Press("Jump");
		Assert.Contains("MapTitle", p.Textures);
		Assert.True(b3d.Hide3D);
		p.Press("Jump");
		Assert.False(b3d.Hide3D);
		// B takes back a move
		int ryuubi = p.Index(slgUnit.Type.PLAYER, 0);
		// Moves the first player unit two cells and confirms, which leaves the turn at
		// PLAYER_COMMAND; the Fire2 below then has to return it to (0, 0) and the turn to
		// PLAYER_SELECT.
		p.Press("Fire1").Press("Fire1").Press("Vertical2=1").Press("Vertical2=1").Press("Fire1", 40);
		Assert.Equal(slgTurn.Type.PLAYER_COMMAND, p.Turn.m_Type);
		Assert.Equal(2, p.Units[ryuubi].m_MapX);
		p.Press("Fire2");
		Assert.Equal((0, 0), (p.Units[ryuubi].m_MapX, p.Units[ryuubi].m_MapY));
		Assert.Equal(slgTurn.Type.PLAYER_SELECT, p.Turn.m_Type);
	}

	[Fact]
	public void PauseEndsTheTurnAndGoesBackToTitleOnYes()
	{
		var p = new Battle(0);
		// From the pause menu, one step up and Fire2 end the player's turn, so the enemies act
		// before turn 2 begins.
		p.Press("START", 2).Press("Vertical2=-1").Press("Fire2");
		p.RunUntil(() => p.Turn.m_Turn == 2);
		Assert.True(p.Units[p.Index(slgUnit.Type.ENEMY, 79)].m_MapY < 9);	// the enemies acted
		p.Sys.Wk.SetGameFlow(Work.GAME_FLOW.BATTLE);
		p.RunUntil(() => p.Turn.m_Type == slgTurn.Type.PLAYER_SELECT);
		p.Press("START", 2);
		for (int i = 0; i < 3; i++) p.Press("Vertical2=-1");
		p.Press("Fire2");
		Assert.Contains("タイトルに戻りますか？", p.Labels);
		p.Press("Fire2");	// on "no"
		Assert.Contains("ポーズメニュー", p.Labels);
		p.Press("Fire2").Press("Horizontal2=-1").Press("Fire2", 20);
		Assert.Equal("Title", Host.LoadedScene);
	}

	[Fact]
	public void PauseRestartsTheBattleAndSkipsItWhereAllowed()
	{
		var p = new Battle(0);
		p.Sys.Wk.SetGameFlow(Work.GAME_FLOW.BATTLE);
		p.Sys.Wk.Sw.Unlock[p.Sys.Wk.SelectNo] = 3;
		p.Press("START", 2).Press("Vertical2=-1").Press("Vertical2=-1").Press("Fire2", 20);
		// Host prints a scene line on each load, so two lines mean the first load plus the
		// restart.
		Assert.Equal(2, p.Log.Count(l => l == "scene: GameMain"));
		// skip battle: only for a choice unlocked to level 3
		p.Run(30).Press("START", 2);
		// Four steps up reach the skip entry, which only shows because of the unlock level set
		// above.
		for (int i = 0; i < 4; i++) p.Press("Vertical2=-1");
		Assert.Contains("戦闘をスキップ", p.Labels);
		p.Press("Fire2", 20);
		Assert.Equal(-1, p.Sys.Wk.BattleStage);
		Assert.Equal("Adv", Host.LoadedScene);
	}

	[Fact]
	public void StoryEventStoresTheBattleAndRestoresItAtTheNextTurn()
	{
		var p = new Battle(2);	// M003: an event at the end of turn 2
		for (int f = 0; f < 8000 && Host.LoadedScene == "GameMain"; f += 120) {
			p.Auto();
			p.Run(117);
		}
		Assert.Equal("Adv", Host.LoadedScene);
		Assert.Equal((int)gmAdv.Script.M003_01, p.Sys.Wk.ScriptFileNo);
		// Snapshot of every unit in use, taken in the Adv scene, to compare with the battle once
		// it is back.
		var stored = p.Units.Where(u => u.m_Use).Select(u => (u.m_Type, u.m_No, u.m_MapX, u.m_MapY, u.m_Soldier)).ToList();
		p.Sys.SetGameFlow((int)Main.FLOW.GAME);
		p.Run(30);
		var b = Play.Find<gmBattle>();
		var turn = Play.Get<slgTurn>(b, "SLGTurn");
		// The battle resumes at the turn after the event, with every unit where and as strong as
		// it was.
		Assert.Equal(3, turn.m_Turn);
		Assert.Equal(stored, Play.Get<slgUnit[]>(b, "SLGUnit").Where(u => u.m_Use).Select(u => (u.m_Type, u.m_No, u.m_MapX, u.m_MapY, u.m_Soldier)));
	}

	[Fact]
	public void DamageFollowsPowerDefenceAndCriticals()
	{
		int[] ai = new int[6];
		var ryuubi = new slgUnit();
		ryuubi.Init(slgUnit.Type.PLAYER, 0, 0, 0, 0, ref ai, 1, 0, null, 0);
		var bandit = new slgUnit();
		bandit.Init(slgUnit.Type.ENEMY, 79, 1, 0, 0, ref ai, 1, 0, null, 0);
		bandit.SetDamage(slgUnit.DamageType.NORMAL, ref ryuubi, false);
		Assert.Equal(504, bandit.m_Damage);	// 0.2 * 72 * 3500 / 100
		bandit.m_DefenseRate = 0.5f;
		bandit.SetDamage(slgUnit.DamageType.NORMAL, ref ryuubi, false);
		Assert.Equal(252, bandit.m_Damage);
		bandit.m_DefenseRate = 0f;
		// a sure critical: twice the damage, or three times for a super critical
		ryuubi.m_CriticalUpRate = 1f;
		var seen = new System.Collections.Generic.HashSet<slgUnit.Critical>();
		// Thirty seeds give both kinds of critical: 1008 is twice 504, 1512 three times, and the
		// set must hold exactly two kinds.
		for (int seed = 0; seed < 30; seed++) {
			UnityEngine.Random.InitState(seed);
			bandit.SetDamage(slgUnit.DamageType.NORMAL, ref ryuubi, true);
			Assert.Equal(bandit.m_Critical == slgUnit.Critical.SUPER ? 1512 : 1008, bandit.m_Damage);
			seen.Add(bandit.m_Critical);
		}
		Assert.Equal(2, seen.Count);
		// the brain counts for magic; the defender loses its soldiers down to 0
		var koumei = new slgUnit();
		koumei.Init(slgUnit.Type.PLAYER, 6, 0, 0, 0, ref ai, 1, 0, null, 0);
		bandit.SetDamage(slgUnit.DamageType.NORMAL, ref koumei, false);
		// Number 6 is reckoned from 100 at rate 0.3: 0.3 * 100 * 3500 / 100 = 1050.
		Assert.Equal((int)(0.3f * 100 * 3500 / 100f), bandit.m_Damage);
		bandit.SetDamage(slgUnit.DamageType.DEATH, ref koumei, false);
		bandit.SubSoldier(ref koumei);
		Assert.Equal(0, bandit.m_Soldier);
	}

	[Fact]
	public void AbilitiesHitTheirTargets()
	{
		UnityEngine.Random.InitState(1);
		var p = new Battle(0);
		var e = Enumerable.Range(0, 4).Select(k => p.Index(slgUnit.Type.ENEMY, 79, k)).ToArray();
		Strong(p, e);
		// RANGE3: the cells beside the target across the attack's direction
		int kanu = p.Index(slgUnit.Type.PLAYER, 1);
		p.Place(kanu, 3, 2);
		p.Place(e[0], 3, 3);
		p.Place(e[1], 2, 3);
		p.Place(e[2], 4, 3);
		p.Place(e[3], 2, 4);
		p.Attack(kanu, e[0]);
		// Attacking downward from (3, 2) onto (3, 3): (2, 3) and (4, 3) sit beside the target
		// across the line of attack and are hit, while (2, 4), behind and to the side, keeps
		// 20000.
		Assert.All(e.Take(3), i => Assert.True(p.Units[i].m_Soldier < 20000));
		Assert.Equal(20000, p.Units[e[3]].m_Soldier);

		p = new Battle(2);	// M003: BACK pushes the target one cell on
		int bachou = p.Index(slgUnit.Type.PLAYER, 5), target = p.Index(slgUnit.Type.ENEMY, 51);
		Strong(p, target);
		p.Place(bachou, 1, 3);
		p.Place(target, 1, 4);
		p.Attack(bachou, target);
		// From (1, 3) onto (1, 4) the push goes on to (1, 5), and the map cell there now holds an
		// enemy.
		Assert.Equal((1, 5), (p.Units[target].m_MapX, p.Units[target].m_MapY));
		Assert.Equal(slgUnit.Type.ENEMY, p.Map.GetUnit(1, 5));

		p = new Battle(1);	// M002: PASS, LINE and FAR
		int chouun = p.Index(slgUnit.Type.PLAYER, 3);
		e = Enumerable.Range(0, 4).Select(k => p.Index(slgUnit.Type.ENEMY, 67 + k)).ToArray();
		Strong(p, e);
		p.Place(chouun, 0, 3);
		p.Place(e[0], 0, 4);
		p.Place(e[1], 0, 5);
		p.Attack(chouun, e[0]);
		// PASS: the attacker at (0, 3) goes through both enemies in line, ending at (0, 6) with
		// both of them hurt.
		Assert.Equal((0, 6), (p.Units[chouun].m_MapX, p.Units[chouun].m_MapY));
		Assert.True(p.Units[e[0]].m_Soldier < 20000 && p.Units[e[1]].m_Soldier < 20000);

		int koumei = p.Index(slgUnit.Type.PLAYER, 6);
		p.Place(koumei, 3, 0);
		p.Place(e[2], 4, 0);
		p.Place(e[3], 5, 0);
		int far = p.Units[e[1]].m_Soldier;
		p.Attack(koumei, e[2]);
		Assert.True(p.Units[e[2]].m_Soldier < 20000 && p.Units[e[3]].m_Soldier < 20000);

		int archer = p.Index(slgUnit.Type.PLAYER, 49);
		p.Place(archer, 2, 5);
		// FAR: the archer at (2, 5) hits e[1] at (0, 5), two cells away.
		p.Attack(archer, e[1]);
		Assert.True(p.Units[e[1]].m_Soldier < far);
	}

	static void Strong(Battle p, params int[] units)
	{
		// Soldiers and maximum both at 20000, so no unit dies and any hit shows as a count under
		// 20000.
		foreach (int i in units) p.Units[i].m_Soldier = p.Units[i].m_SoldierMax = 20000;
	}

	[Fact]
	public void SpecialsAndFireActAtTheirStep()
	{
		var p = new Battle(13);	// M014: 呂雉 deals 2000 to every player unit and heals itself
		int ryochi = p.Index(slgUnit.Type.ENEMY, 80);
		p.Units[ryochi].m_Soldier = 1000;
		var before = p.Units.Where(u => u.m_Use && u.m_Type == slgUnit.Type.PLAYER).Select(u => u.m_Soldier).ToArray();
		p.Set("SelectUnitNo", ryochi);
		p.Set("SelectUnitSpecialCount", -1);
		// The special only runs when this check passes; the turn is then set to ENEMY_SPECIAL by
		// hand, and frames run until the special and the action end are both over.
		Assert.True((bool)p.Call("CheckUnitSpecialExec"));
		p.Turn.m_Type = slgTurn.Type.ENEMY_SPECIAL;
		p.RunUntil(() => p.Turn.m_Type != slgTurn.Type.ENEMY_SPECIAL && p.Turn.m_Type != slgTurn.Type.ENEMY_ACTION_END);
		Assert.Equal(before.Select(s => s - 2000), p.Units.Where(u => u.m_Use && u.m_Type == slgUnit.Type.PLAYER).Select(u => u.m_Soldier));
		Assert.Equal(p.Units[ryochi].m_SoldierMax, p.Units[ryochi].m_Soldier);

		p = new Battle(14);	// M015: 于吉 confuses every player unit on a fifth turn
		int ukitu = p.Index(slgUnit.Type.ENEMY, 81);
		p.Turn.m_Turn = 5;
		p.Set("SelectUnitNo", ukitu);
		p.Set("SelectUnitSpecialCount", -1);
		Assert.True((bool)p.Call("CheckUnitSpecialExec"));
		p.Turn.m_Type = slgTurn.Type.ENEMY_SPECIAL;
		p.RunUntil(() => p.Turn.m_Type != slgTurn.Type.ENEMY_SPECIAL && p.Turn.m_Type != slgTurn.Type.ENEMY_ACTION_END);
		Assert.All(p.Units.Where(u => u.m_Use && u.m_Type == slgUnit.Type.PLAYER), u => Assert.True(u.m_Panic));

		p = new Battle(10);	// M011: an enemy starts on a burning cell
		int burning = p.Units.ToList().FindIndex(u => u.m_Use && u.m_MapX == 17 && u.m_MapY == 18);
		p.Press("START", 2).Press("Vertical2=-1").Press("Fire2");
		p.RunUntil(() => p.Turn.m_Type == slgTurn.Type.ENEMY_ACTION_SELECT);
		// After the player's turn ends, the fire has brought the unit to 2500 by the enemies'
		// action selection.
		Assert.Equal(2500, p.Units[burning].m_Soldier);
	}

	[Fact]
	public void EachWinAndLoseRuleEndsTheBattle()
	{
		Assert.Equal("WIN", KillAll(0, slgUnit.Type.ENEMY));
		Assert.Equal("LOSE", KillAll(0, slgUnit.Type.PLAYER));
		Assert.Equal("WIN", Kill(1, (slgUnit.Type.CASTLE_E, 99)));						// CASTLE1
		Assert.Equal("WIN", Kill(4, (slgUnit.Type.CASTLE_E, 99), (slgUnit.Type.CASTLE_E, 99)));	// CASTLE2
		Assert.Equal("LOSE", Kill(4, (slgUnit.Type.CASTLE_P, 99)));					// lose CASTLE
		Assert.Equal("WIN", Kill(5, (slgUnit.Type.ENEMY, 19), (slgUnit.Type.CASTLE_E, 99)));	// CASTLE3
		Assert.Equal("WIN", Kill(3, (slgUnit.Type.ENEMY, 11)));						// UNIT1
		Assert.Equal("LOSE", Kill(3, (slgUnit.Type.PLAYER, 0)));					// lose UNIT1
		Assert.Null(Kill(7, (slgUnit.Type.ENEMY, 17)));
		Assert.Equal("WIN", Kill(7, (slgUnit.Type.ENEMY, 17), (slgUnit.Type.ENEMY, 21)));	// UNIT2: two of three
		Assert.Equal("LOSE", Kill(7, (slgUnit.Type.PLAYER, 0), (slgUnit.Type.PLAYER, 5)));	// lose UNIT2
		Assert.Null(Kill(8, (slgUnit.Type.ENEMY, 22)));
		Assert.Equal("WIN", Kill(8, (slgUnit.Type.ENEMY, 22), (slgUnit.Type.ENEMY, 23)));	// UNIT3: all

		Assert.Null(Kill(6, (slgUnit.Type.ENEMY, 55), (slgUnit.Type.ENEMY, 56)));		// PERCENT: 60%
		Assert.Equal("WIN", Kill(6, (slgUnit.Type.ENEMY, 55), (slgUnit.Type.ENEMY, 56), (slgUnit.Type.ENEMY, 57)));

		var p = new Battle(9);	// M010: survive to the end of turn 5
		p.Turn.m_Turn = 5;
		p.Turn.m_Type = slgTurn.Type.END;
		p.Run(1);
		// Turn 5 at the END step finishes M010 with END; M009 at turn 10 finishes with LOSE.
		Assert.Equal("END", p.Message);
		p = new Battle(8);	// M009: lost at the end of turn 10
		p.Turn.m_Turn = 10;
		p.Turn.m_Type = slgTurn.Type.END;
		p.Run(1);
		Assert.Equal("LOSE", p.Message);
	}

	static string KillAll(int stage, slgUnit.Type type)
	{
		var p = new Battle(stage);
		string message = null;
		for (int i = 0; i < 70; i++) if (p.Units[i].m_Use && p.Units[i].m_Type == type) message = Hit(p, i);
		return message;
	}

	static string Kill(int stage, params (slgUnit.Type type, int no)[] units)
	{
		var p = new Battle(stage);
		string message = null;
		// Every named unit is hit in order; a null result means the rule had not ended the battle
		// after the last hit.
		foreach (var u in units) message = Hit(p, p.Index(u.type, u.no));
		return message;
	}

	static string Hit(Battle p, int target)
	{
		// The target slot is set as gmBattle's attack target and SubUnitSoldier is invoked with
		// DEATH and 0f; the message is read right away, with no frame run.
		p.Set("SelectAttackUnitNo", target);
		p.Call("SubUnitSoldier", slgUnit.DamageType.DEATH, 0f);
		return p.Message;
	}
}
