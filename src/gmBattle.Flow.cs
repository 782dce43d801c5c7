/*
 * Runs a battle scene frame by frame. Update steps m_Flow through INIT, LOAD, FADE_SET, FADE_IN,
 * LOOP and FADE_OUT, calling InitBattle once on LOAD and ExecBattle every frame in LOOP until it
 * returns false. InitBattle builds fresh unit and effect slots, 3D model data and cursor state. It
 * then either places units through SetUnit or, when Restart is set, rebuilds units and fire
 * effects from the RestartUnit and RestartEffect snapshots. End stops the audio and hands control
 * to the main flow picked from the stored game flow.
 */
using UnityEngine;

public partial class gmBattle : MonoBehaviour {

    void Start()
    {
        Sys = FindObjectOfType(typeof(Main)) as Main;
        // A single white pixel; Apply is needed because Unity does not upload SetPixel changes to
        // the GPU until it is called.
        m_MapTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        m_MapTexture.SetPixel(0, 0, Color.white);
        m_MapTexture.Apply();
    }

    void End()
    {
        Sys.Snd.StopBgm();
        Sys.Snd.StopVoice();
        // A battle entered from ADV goes back to ADV, one entered from BATTLE goes to the GAME
        // flow, and any other flow returns to TITLE.
        switch (Sys.Wk.GetGameFlow()) {
            case Work.GAME_FLOW.ADV:
                Sys.SetGameFlow((int)Main.FLOW.ADV);
                break;
            case Work.GAME_FLOW.BATTLE:
                Sys.SetGameFlow((int)Main.FLOW.GAME);
                break;
            default:
                Sys.SetGameFlow((int)Main.FLOW.TITLE);
                break;
        }
    }

    void Update()
    {
        // INIT only advances, so loading starts on the second frame; END has no case, so Update
        // does nothing after End has run.
        switch (m_Flow) {
            case Flow.INIT:
                m_Flow = Flow.LOAD;
                break;
            case Flow.LOAD:
                InitBattle();
                m_Flow = Flow.FADE_SET;
                break;
            case Flow.FADE_SET:
                // The BGM is indexed by BattleStage, so every stage number must be within the Bgm
                // array.
                Sys.Snd.PlayBgm(Bgm[Sys.Wk.BattleStage], true);
                m_Fade.SetFadeIn();
                m_Flow = Flow.FADE_IN;
                break;
            case Flow.FADE_IN:
                if (m_Fade.CheckEnd()) {
                    m_Flow = Flow.LOOP;
                }
                break;
            case Flow.LOOP:
                // A false result from ExecBattle ends the battle, but End waits until the fade-out
                // reports it has finished.
                if (ExecBattle() == false) {
                    m_Fade.SetFadeOut();
                    m_Flow = Flow.FADE_OUT;
                }
                break;
            case Flow.FADE_OUT:
                if (m_Fade.CheckEnd()) {
                    End();
                    m_Flow = Flow.END;
                }
                break;
        }
    }

    void InitBattle()
    {
        Level = Sys.Wk.Sw.BattleLevel;

        // A restart resumes at RestartTurn with type RESTART; a fresh battle starts at turn 1 with
        // type FIRST.
        SLGTurn.Init(Restart ? RestartTurn : 1, Restart ? slgTurn.Type.RESTART : slgTurn.Type.FIRST, Sys.Wk.BattleStage);
        SLGMap.Init(Sys.Wk.BattleStage);

        for (int i = 0; i < (int)Max.UNIT; i++) {
            SLGUnit[i] = new slgUnit();
        }
        for (int i = 0; i < (int)Max.EFFECT; i++) {
            SLGEffect[i] = new slgEffect();
        }

        // The win and lose deletion flags carry over a restart and are cleared only for a fresh
        // battle.
        if (Restart == false) {
            for (int i = 0; i < (int)Max.STAGE_WIN_DATA; i++) {
                StageWinDel[i] = false;
            }
            for (int i = 0; i < (int)Max.STAGE_LOSE_DATA; i++) {
                StageLoseDel[i] = false;
            }
        }

        B3D = FindObjectOfType(typeof(Battle3D)) as Battle3D;
        // Picks the UnitModelNo row: 1 when CsvModelNoShip is set, otherwise 0.
        int mapModel = slgUnit.CsvModelNoShip ? 1 : 0;
        int no;
        for (no = 0; no < slgUnit.CsvModelNoCount; no++) {
            int modelNo;
            // Each range of CSV model numbers is shifted by its own offset to a column, for
            // example 15 gives 5, 25 gives 13, 35 gives 21, 50 gives 34 and 201 gives 32.
            if (slgUnit.CsvModelNo[no] < 20) {
                modelNo = UnitModelNo[mapModel, slgUnit.CsvModelNo[no] - 10];
            } else if (slgUnit.CsvModelNo[no] < 30) {
                modelNo = UnitModelNo[mapModel, slgUnit.CsvModelNo[no] - 12];
            } else if (slgUnit.CsvModelNo[no] < 40) {
                modelNo = UnitModelNo[mapModel, slgUnit.CsvModelNo[no] - 14];
            } else if (slgUnit.CsvModelNo[no] < 201) {
                modelNo = UnitModelNo[mapModel, slgUnit.CsvModelNo[no] - 16];
            } else {
                modelNo = UnitModelNo[mapModel, slgUnit.CsvModelNo[no] - 169];
            }
            UnitSet3DData[no] = new UnitSet3D(modelNo, 0f, 0f, 2, true, (int)slgUnit.CsvType[no]);
        }
        // An entry with model -1 follows the last model, so UnitSet3DData needs room for
        // CsvModelNoCount plus one entries.
        UnitSet3DData[no] = new UnitSet3D(-1, 0f, 0f, 0, false, 0);

        // Animation runs at full rate when BattleSpeed is nonzero and at half rate when it is 0.
        B3D.SetUnitAnimationRate(Sys.Wk.Sw.BattleSpeed != 0 ? 1f : 0.5f);

        if (Restart == false) {
            MapCursorPositionMinX = 8f;
            MapCursorPositionMinY = 8f;
            // The cursor stays half a 16-unit cell inside the map, so a map 20 cells wide gives X
            // from 8 to 312.
            MapCursorPositionMaxX = 16f * SLGMap.m_SizeX - 8f;
            MapCursorPositionMaxY = 16f * SLGMap.m_SizeY - 8f;
            MapCursorPositionX = MapCursorPositionMinX;
            MapCursorPositionY = MapCursorPositionMinY;
        }

        if (Restart == false) {
            UnitPlayer = 0;
            UnitEnemy = 0;
            UnitEnemySoldier = 0;
            UnitEnemySoldierMax = 0;
            UnitCastleP = 0;
            UnitCastleE = 0;
        }

        SetUnitInfo(-1);
        UnitInfoEnemyNo = -1;

        InfoTurn = -1;
        InfoMapX = -1;
        InfoStage = Sys.Wk.BattleStage;
        SetInfo();

        ActionUnitNo = -1;
        Auto = false;
        TurnEnd = false;

        MessageExec = MessageExecNo.NONE;

        CutInExec = CutInExecNo.NONE;

        PauseExec = PauseExecNo.NONE;
        // The pause menu gets a fourth entry only in BATTLE flow when the Unlock value for the
        // selected entry is at least 3.
        PauseCursorMax = ((Sys.Wk.GetGameFlow() == Work.GAME_FLOW.BATTLE) && (Sys.Wk.Sw.Unlock[Sys.Wk.SelectNo] >= 3)) ? 4 : 3;

        MapExec = MapExecNo.NONE;

        ButtonGuideExec = ButtonGuideExecNo.NONE;

        // This needs the filled UnitSet3DData and the map width from SLGMap.Init, so it must come
        // after both.
        B3D.InitMapInfo(Sys.Wk.BattleStage, SLGMap.m_SizeX, UnitSet3DData);

        // Casting -1 stores a value outside the named turn types.
        LayoutSetTurnType = (slgTurn.Type)(-1);

        for (int i = 0; i < (int)Max.FACE; i++) 
            CutIn[i] = null;

        for (int i = 0; i < 5; i++) 
            CutInBg[i] = null;

        bool[] cutIn = new bool[(int)Max.FACE];
        for (int i = 0; i < (int)Max.FACE; i++) 
            cutIn[i] = false;

        // CsvCutIn is one-based and 0 means no cut-in, so a value of 3 marks index 2 and loads
        // "Texture/face/face2".
        for (no = 0; no < slgUnit.CsvModelNoCount; no++) 
            if (slgUnit.CsvCutIn[no] != 0) 
                cutIn[slgUnit.CsvCutIn[no] - 1] = true;

        for (int i = 0; i < (int)Max.FACE; i++) 
            if (cutIn[i] == true) 
                UnitInfoFace[i] = Resources.Load("Texture/face/face" + i) as Texture;

        SetMapCursor();

        if (Restart == false) {
            SetUnit();
        } else {
            int i;
            for (i = 0; i < (int)Max.UNIT; i++) {
                if (RestartUnit[i].Type != slgUnit.Type.NONE) {
                    // Each saved unit is rebuilt using the model id found through its saved
                    // ModelCsvNo. Its soldiers, direction, panic and castle numbers are then
                    // overwritten from the snapshot.
                    SLGUnit[i].Init(RestartUnit[i].Type, RestartUnit[i].No, RestartUnit[i].MapX, RestartUnit[i].MapY, RestartUnit[i].SoldierMax, ref RestartUnit[i].Ai, Level, Sys.Wk.Sw.BattleSpeed, UnitSet3DData[RestartUnit[i].ModelCsvNo].Id, RestartUnit[i].ModelCsvNo);
                    SLGUnit[i].m_Soldier = RestartUnit[i].Soldier;
                    SLGUnit[i].m_Dir = RestartUnit[i].Dir;
                    SLGUnit[i].m_Panic = RestartUnit[i].Panic;
                    for (int j = 0; j < (int)slgUnit.Max.CASTLE_NO; j++) 
                        SLGUnit[i].m_CastleNo[j] = RestartUnit[i].CastleNo[j];
                    if (SLGUnit[i].m_ModelId != null) {
                        B3D.SetUnitPosition(SLGUnit[i].m_ModelId, SLGUnit[i].m_Position.x, SLGUnit[i].m_Position.y, (int)SLGUnit[i].m_Dir);
                        B3D.SetUnitHide(SLGUnit[i].m_ModelId, false);
                        // The HP bar is soldiers over the maximum, so 30 of 120 gives 0.25.
                        B3D.SetUnitHPRate(SLGUnit[i].m_ModelId, (float)SLGUnit[i].m_Soldier / (float)SLGUnit[i].m_SoldierMax);
                        B3D.SetUnitConfuse(SLGUnit[i].m_ModelId, SLGUnit[i].m_Panic);
                    }
                    SLGMap.SetUnit(SLGUnit[i].m_MapX, SLGUnit[i].m_MapY, SLGUnit[i].m_Type);
                }
            }
            for (i = 0; i < (int)Max.EFFECT; i++) {
                if (RestartEffect[i].Type != slgEffect.Type.NONE) {
                    // Restored effects always face D. Each also marks fire on the map and gets a
                    // FIRE model.
                    SLGEffect[i].Init(RestartEffect[i].Type, RestartEffect[i].MapX, RestartEffect[i].MapY, slgEffect.TypeDir.D, Sys.Wk.Sw.BattleSpeed, Sys.Wk.Sw.BattleEffect, -1, -1);
                    SLGMap.SetFire(SLGEffect[i].m_MapX, SLGEffect[i].m_MapY);
                    B3D.CreateUnit((int)Battle3D.UNIT_MDL.FIRE, SLGEffect[i].m_Position.x, SLGEffect[i].m_Position.y, 0, false, (int)Battle3D.UNIT_TYPE.EFFECT);
                }
            }
            SetUnitParamAttr(slgUnit.Type.PLAYER, false);
            SetUnitParamAttr(slgUnit.Type.ENEMY, true  );
        }

        // Clearing Restart here makes the next InitBattle a fresh battle unless Restart is set
        // again.
        Restart = false;
        RestartScriptCount = 0;
        for (int i = 0; i < 3; i++) 
            RestartScriptNo[i] = gmAdv.Script.NONE;

        {
            int x, y;
            for (y = 0; y < SLGMap.m_SizeY; y++) {
                for (x = 0; x < SLGMap.m_SizeX; x++) {
                    // Cells with attribute 9 get a MAP_FIRE model placed on them.
                    if (SLGMap.GetAttr(x, y) == 9) 
                        B3D.CreateUnit((int)Battle3D.UNIT_MDL.MAP_FIRE, PieceToField(x), PieceToField(y), 0, false, (int)Battle3D.UNIT_TYPE.EFFECT);
                }
            }
        }

        {
            slgTurn.Type type;
            type = SLGTurn.m_Type;
            // SetUnitInfo runs for the first used unit under the map cursor while the turn type
            // reads PLAYER_SELECT. The saved type is put back after the loop.
            SLGTurn.m_Type = slgTurn.Type.PLAYER_SELECT;
            for (int i = 0; i < (int)Max.UNIT; i++) {
                if ((SLGUnit[i].m_Use == true) && (SLGUnit[i].m_MapX == MapCursorX) && (SLGUnit[i].m_MapY == MapCursorY)) {
                    SetUnitInfo(i);
                    break;
                }
            }
            SLGTurn.m_Type = type;
        }
    }
}
