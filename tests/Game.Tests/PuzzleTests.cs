/*
 * Builds three puzzle components in code by filling their serialized fields through Prefab.Set,
 * starts each through an event that sends BeginPuzzle, and drives them with UI input presses.
 * Answers and progress live in PlayerData variables and switches, which a test seeds before
 * starting and reads afterwards. The dial lock uses variables 1 and 2 with switches 211 and 213.
 * The box uses variables 71 and 73 with switch 444. The emblem uses variables 59-70 with switches
 * 324 and 325. Highlighted reads the private highlight flag, which is how the tests tell which
 * object the cursor is on.
 */
using System;
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;
using static EventBuilder;

// J31: puzzles — dial lock, karakuri box, emblem.
// Each puzzle is begun by an event (SendMessage "BeginPuzzle"), read from Rewired's UI actions,
// and ends by setting the switch the event waits for.
public class PuzzleTests
{
    static PlayerData PD => PlayerData.Instance;

    // A highlightable object (a mesh with an HDRP material).
    static HighlightObject Highlight(string name, Transform parent)
    {
        var go = Prefab.Object(name, parent);
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("HDRP/Lit"));
        return go.AddComponent<HighlightObject>();
    }

    // A serialized Transform[] of n child points.
    static Transform[] Points(Component owner, string field, int n)
    {
        var points = new Transform[n];
        // Each point is created under the owner and named after the field plus its index. The
        // array is stored in the field and also returned, so callers can place the points.
        for (int i = 0; i < n; i++) points[i] = Prefab.Object(field + i, owner.transform).transform;
        Prefab.Set(owner, field, points);
        return points;
    }

    static bool Highlighted(HighlightObject h) => Prefab.Get<bool>(h, "m_isHighlighted");

    [Fact]
    public void DialLockOpensWithTheRightNumberOnly()
    {
        PuzzleDialLock dial = null;
        var dials = new HighlightObject[4];
        NS_Event begin = null;
        TestGame.Boot(() =>
        {
            dial = Prefab.Add<PuzzleDialLock>(Prefab.Object("DialLock"));
            for (int i = 0; i < 4; i++)
            {
                dials[i] = Highlight("Dial" + i, dial.transform);
                // m_digit is 3 - i, so dial 0 carries digit 3 (thousands) and dial 3 carries digit
                // 0 (ones).
                Prefab.Set(dials[i].gameObject.AddComponent<PuzzleDialLockOne>(), "m_digit", 3 - i);   // カーソル0が千の位
            }
            Prefab.Set(dial, "m_dialObjs", Array.ConvertAll(dials, d => d.gameObject));
            var incorrect = Event("Incorrect", Switch(213));
            Prefab.Set(dial, "m_incorrectEvent", incorrect);
            begin = Event("Begin", Send(dial.gameObject, "BeginPuzzle"));
        });
        // Variable 1 holds the answer and variable 2 the dialled value, which starts at 0000.
        PD.m_variables_int[1] = 1900;       // 正解（イベントが設定する）
        PD.m_variables_int[2] = 0;

        begin.ExecuteEventFromDirect(0);
        FrameDriver.Run(2);
        Assert.True(dial.enabled);
        Assert.True(Highlighted(dials[0]));

        // One right press turns the thousands dial from 0 to 1, so the submit checks 1000.
        TestGame.Press("UIHorizontal");             // 千の位 0 → 1
        TestGame.Press("UISubmit");                 // 1000 は不正解
        Assert.True(PD.m_switches[213]);            // 不正解イベントが走った
        Assert.False(PD.m_switches[211]);
        TestGame.Press("UIVertical", -1);           // 0.5秒の間は受け付けない
        Assert.True(Highlighted(dials[0]));
        TestGame.Wait(0.5f);

        TestGame.Press("UIVertical", -1);           // 百の位へ
        Assert.True(Highlighted(dials[1]) && !Highlighted(dials[0]));
        // Left from 0 wraps to 9, so the hundreds digit becomes 9 and the dialled value 1900.
        // Variable 2 follows the change at once.
        TestGame.Press("UIHorizontal", -1);         // 0 → 9 に回り込む
        Assert.Equal(1900, PD.m_variables_int[2]);
        TestGame.Wait(0.5f);
        // After the 0.5 s turn, the thousands dial rests at 72 degrees about y.
        Assert.Equal(72f, dials[0].transform.localEulerAngles.y, 1);    // ダイヤルの見た目も 1 の位置

        // A correct submit sets switch 211, disables the puzzle and clears the highlight.
        TestGame.Press("UISubmit");
        Assert.True(PD.m_switches[211]);
        Assert.False(dial.enabled);
        Assert.False(Highlighted(dials[1]));
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void KarakuriBoxOpensWhenFacesOneToFiveComeUpInTurn()
    {
        PuzzleKarakuriBox box = null;
        NS_Event begin = null;
        TestGame.Boot(() =>
        {
            box = Prefab.Add<PuzzleKarakuriBox>(Prefab.Object("KarakuriBox"));
            var parent = Prefab.Get<Transform>(box, "m_boxParentTransform");
            var original = Prefab.Get<Transform>(box, "m_boxOriginalTransform");
            // The original box transform is reparented under the box parent, and a Hinge with a
            // Lid child is placed under the clear pivot.
            original.SetParent(parent, false);
            var pivot = Prefab.Get<Transform>(box, "m_clearPivotTransform");
            Prefab.Object("Lid", Prefab.Object("Hinge", pivot).transform);
            var cells = Points(box, "m_boxPosList", 25);
            // The 25 cells form a 5x5 grid: cell i is at column i % 5 and row i / 5, with rows
            // running toward -z. For example, cell 6 is (1, 0, -1) and cell 19 is (4, 0, -3).
            for (int i = 0; i < 25; i++) cells[i].localPosition = new Vector3(i % 5, 0f, -(i / 5));
            // 各面の向き（箱のローカル）: 0:+X 1:-Y 2:-Z 3:-X 4:+Y 5:+Z
            var dirs = Points(box, "m_dirTransforms", 6);
            var local = new[] { Vector3.right, Vector3.down, Vector3.back, Vector3.left, Vector3.up, Vector3.forward };
            // Each direction point sits half a unit from the box centre, along its face's axis.
            for (int i = 0; i < 6; i++) { dirs[i].SetParent(original, false); dirs[i].localPosition = local[i] * 0.5f; }
            Prefab.Set(box, "m_resetAudios", new[] { new DataTable.AudioPlayData { clip = AudioClip.Create("reset", 1f) }, new DataTable.AudioPlayData { clip = AudioClip.Create("drop", 1f) } });
            Prefab.Set(box, "m_objectCaptionLabels", new[] { "FACE0", "FACE1", "FACE2", "FACE3", "FACE4", "FACE5" });
            Prefab.Set(box, "m_rotateTime", 0.2f);
            begin = Event("Begin", Send(box.gameObject, "InitializeBox"), Send(box.gameObject, "BeginPuzzle"));
        });
        // Variable 71 is the current cell, where 6 means column 1, row 1, and variable 73 is the
        // progress count.
        PD.m_variables_int[71] = 6;         // 開始位置と進捗（イベントが設定する）
        PD.m_variables_int[73] = 1;
        PD.m_variables_float[6] = 90f;
        begin.ExecuteEventFromDirect(0);
        FrameDriver.Run(2);
        var caption = UICaptionAndChoices.Instance;
        Assert.Equal("FACE0", Prefab.Get<string>(caption, "m_currentObjectCaptionKey"));   // 上を向いた面の字幕

        void Roll(string action, float value) { TestGame.Press(action, value); TestGame.Wait(0.3f); }
        // A left roll moves from cell 6 to cell 5 and resets progress to 0. Cell 5 is in column 0,
        // so the next left press is refused.
        Roll("UIHorizontal", -1);                   // 左へ: 面4が上 → 進捗は崩れる
        Assert.Equal(5, PD.m_variables_int[71]);
        Assert.Equal(0, PD.m_variables_int[73]);
        Roll("UIHorizontal", -1);                   // 左端からは転がらない
        Assert.Equal(5, PD.m_variables_int[71]);
        // UIDefault drops the box back to cell 6 with progress 1 after its animation, which the
        // 1.2 s wait covers.
        TestGame.Press("UIDefault");                // 初期位置へ落とし直す
        TestGame.Wait(1.2f);
        Assert.Equal(6, PD.m_variables_int[71]);
        Assert.Equal(1, PD.m_variables_int[73]);

        // Right, down, right, down walks through cells 6, 7, 12, 13 and 18, and a down roll adds 5
        // to the index. Each roll raises progress by one, from 1 to 5.
        Roll("UIHorizontal", 1);                    // 面1
        Roll("UIVertical", -1);                     // 面2
        Roll("UIHorizontal", 1);                    // 面3
        Roll("UIVertical", -1);                     // 面4
        Assert.Equal(5, PD.m_variables_int[73]);
        Assert.False(PD.m_switches[444]);
        // The last right roll reaches cell 19, sets switch 444 and disables the box.
        Roll("UIHorizontal", 1);                    // 面5 → 開く
        Assert.Equal(19, PD.m_variables_int[71]);
        Assert.True(PD.m_switches[444]);
        Assert.False(box.enabled);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void EmblemIsShuffledThenSolvedByTurningTables()
    {
        PuzzleEmblem emblem = null;
        NS_Event begin = null;
        GameObject[] crests = null;
        Transform[] slots = null;
        TestGame.Boot(() =>
        {
            emblem = Prefab.Add<PuzzleEmblem>(Prefab.Object("Emblem"));
            slots = Points(emblem, "m_stablePositions", 12);
            // The 12 slots are laid out three to a row: slot i is at column i % 3 and row i / 3.
            for (int i = 0; i < 12; i++) slots[i].localPosition = new Vector3(i % 3, -(i / 3), 0f);
            var bases = new GameObject[4];
            var tables = new GameObject[4];
            var parents = new PuzzleEmblem.RotateTransforms[4];
            // Each row lists the four slot indices that one table turns, in turning order.
            int[,] table = { { 0, 2, 5, 3 }, { 1, 3, 6, 4 }, { 5, 7, 10, 8 }, { 6, 8, 11, 9 } };
            for (int i = 0; i < 4; i++)
            {
                bases[i] = Highlight("Base" + i, emblem.transform).gameObject;
                tables[i] = Prefab.Object("Table" + i, emblem.transform);
                Highlight("Plate", tables[i].transform);
                parents[i] = new PuzzleEmblem.RotateTransforms { positions = new Transform[4] };
                for (int j = 0; j < 4; j++) parents[i].positions[j] = slots[table[i, j]];
            }
            crests = new GameObject[12];
            for (int i = 0; i < 12; i++)
            {
                crests[i] = Prefab.Object("Crest" + i, emblem.transform);
                // Each crest gets an NS_Event with no pages, and the tests read its enabled flag
                // to tell whether the crest can be examined.
                crests[i].AddComponent<NS_Event>().eventPages = new EventPage[0];
                crests[i].AddComponent<SmoothFollower>();
            }
            Prefab.Set(emblem, "m_baseObjs", bases);
            Prefab.Set(emblem, "m_rotateObjs", tables);
            Prefab.Set(emblem, "m_emblemObjs", crests);
            Prefab.Set(emblem, "m_rotateParents", parents);
            Prefab.Set(emblem, "m_baseRotateTime", 0.3f);
            begin = Event("Begin", Send(emblem.gameObject, "BeginPuzzle"));
        });

        // 初回は並びを混ぜる（12か所に1つずつ、正解の位置の紋は2つまで）
        Assert.True(PD.m_switches[324]);
        var placed = new SortedSet<int>();
        for (int i = 0; i < 12; i++) placed.Add(PD.m_variables_int[59 + i]);
        Assert.Equal(12, placed.Count);
        Assert.Equal(0, placed.Min);
        Assert.Equal(11, placed.Max);
        // The shuffle must not leave the first four variables at 6, 8, 3 and 5 all together.
        Assert.False(PD.m_variables_int[59] == 6 && PD.m_variables_int[60] == 8 && PD.m_variables_int[61] == 3 && PD.m_variables_int[62] == 5);

        // 右上の台を左に1回まわせば揃う並び
        int[] start = { 3, 8, 1, 5, 0, 2, 4, 6, 7, 9, 10, 11 };
        // The shuffle is overwritten with a known order, in which variable 59 + i is the slot of
        // crest i.
        for (int i = 0; i < 12; i++) PD.m_variables_int[59 + i] = start[i];
        begin.ExecuteEventFromDirect(0);
        FrameDriver.Run(2);
        Assert.False(crests[0].GetComponent<NS_Event>().enabled);      // 謎解き中は紋を調べられない

        // The cursor moves to table 1, whose slots are 1, 3, 6 and 4. UIPrevTab moves each crest
        // on it to the next slot in that list, wrapping from 4 back to 1: variable 59 goes from 3
        // to 6, variable 61 from 1 to 3, variable 65 from 4 to 1, and variable 66 from 6 to 4.
        TestGame.Press("UIHorizontal");             // カーソル 0 → 1
        TestGame.Press("UIPrevTab");                // 左回転
        TestGame.Wait(0.5f);
        Assert.Equal(6, PD.m_variables_int[59]);
        Assert.Equal(3, PD.m_variables_int[61]);
        Assert.Equal(1, PD.m_variables_int[65]);   // 4 にあった紋は 1 へ
        // Crest 0 has followed to slot 6, the value variable 59 now holds.
        Assert.Equal(slots[6].position, crests[0].transform.position);
        // Two more frames let the solved check run: switch 325 is set, the crests can be examined
        // again, and the puzzle is disabled.
        FrameDriver.Run(2);
        Assert.True(PD.m_switches[325]);
        Assert.True(crests[0].GetComponent<NS_Event>().enabled);
        Assert.False(emblem.enabled);
        Assert.Empty(TestGame.Errors);
    }
}
