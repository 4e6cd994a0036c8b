/*
 * Opens the shop and bonus-contents screens from a title where the game counts as cleared and
 * drives them with UI actions. The tests check SystemData values, the enemy model's parts and what
 * is written to system.sav. OpenFromTitle sets the shared switches and lets each test seed its own
 * values before the title loads, then moves to a menu row and submits. The local Press adds a
 * half-second wait after every input so menu transitions finish before the next assert.
 */
using Host;
using UnityEngine;
using Xunit;

// J29: shop (tickets into points, buy an unlock). J30: bonus contents (enemy costume viewer, parts applied to enemies).
public class ShopAndBonusTests
{
    /// <summary>
    /// Hides TestGame.Press inside this class so every input is followed by a 0.5 s wait.
    /// </summary>
    static void Press(string action, float value = 1f, int times = 1)
    {
        TestGame.Press(action, value, times);
        TestGame.Wait(0.5f);
    }

    // ボーナスコンテンツの敵の部品(子 0～2 が髪、3 が頭巾)
    static GameObject Part(int index) => Prefab.Get<EnemyBonusContentsManager>(UIBonusContents.Instance, "m_enemyManager").transform.GetChild(index).gameObject;

    // クリア済み、チュートリアル既読のタイトルから開く
    static void OpenFromTitle(int row, System.Action before)
    {
        TestGame.Title(() =>
        {
            SystemData.Instance.m_switches[30] = true;
            SystemData.Instance.m_switches[27] = true;
            SystemData.Instance.m_switches[28] = true;
            // Runs inside the Title callback, after Boot but before the title scene loads, so the
            // values are in place when the title and shop read them.
            before();
        });
        Press("UIVertical", -1, row - 1);
        Press("UISubmit");
    }

    [Fact]
    public void ShopConvertsTicketsIntoCappedPointsAndBuysAnUnlock()
    {
        OpenFromTitle(4, () =>
        {
            // Tickets give 3×1 + 2×5 + 1×20 = 33, asserted in variable 15. 9970 + 33 = 10003,
            // which is held at the 9999 cap.
            SystemData.Instance.m_variables[10] = 9970;
            SystemData.Instance.m_variables[7] = 3;              // ×1
            SystemData.Instance.m_variables[8] = 2;              // ×5
            SystemData.Instance.m_variables[9] = 1;              // ×20
        });
        Assert.True(UIConfirm.Instance.IsShowing);              // 変換のお知らせ
        Assert.Equal(33, SystemData.Instance.m_variables[15]);
        Press("UISubmit");
        var sd = SystemData.Instance;
        Assert.Equal(9999, sd.m_variables[10]);                  // 上限
        Assert.Equal(new[] { 0, 0, 0 }, new[] { sd.m_variables[7], sd.m_variables[8], sd.m_variables[9] });
        Assert.Contains("9999", Program.Screen());

        Press("UISubmit");                                       // 一つ目の商品
        Assert.True(UIConfirm.Instance.IsShowing);
        // Moving left selects yes in the confirm dialog.
        Press("UIHorizontal", -1);                               // はい
        Press("UISubmit");
        Assert.True(sd.m_switches[70]);
        // 9999 − 9969 shows the first item cost 30 points.
        Assert.Equal(9969, sd.m_variables[10]);
        Assert.Contains("Purchased", Program.Screen());

        Press("UICancel");
        Assert.False(Object.FindObjectOfType<UIShop>().IsShowing);
        // Closing the shop writes the points and the bought switch to system.sav, read back here
        // from the file.
        Assert.Equal(9969, ES3.Load<int[]>("variables", "system.sav")[10]);
        Assert.True(ES3.Load<bool[]>("switches", "system.sav")[70]);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void ShopRefusesWithoutEnoughPointsAndSellsOnlyOnce()
    {
        OpenFromTitle(4, () =>
        {
            // 100 points is below the 500-point second item, and the first is already owned, so
            // neither submit opens a dialog.
            SystemData.Instance.m_variables[10] = 100;
            SystemData.Instance.m_switches[70] = true;           // 一つ目は購入済み
        });
        Press("UISubmit");
        Assert.False(UIConfirm.Instance.IsShowing);
        Press("UIVertical", -1);
        Assert.True(Part(2).activeSelf);                         // 商品の見本を敵に着せる
        Press("UISubmit");                                       // 500 ポイントの商品
        Assert.False(UIConfirm.Instance.IsShowing);
        Assert.False(SystemData.Instance.m_switches[GameScenes.HairSwitch]);
        Assert.Equal(100, SystemData.Instance.m_variables[10]);
    }

    [Fact]
    public void BonusContentsDressesTheEnemyWithUnlockedPartsOnly()
    {
        // Row 5 opens bonus contents with the hair unlock switch on.
        OpenFromTitle(5, () => SystemData.Instance.m_switches[GameScenes.HairSwitch] = true);
        var sd = SystemData.Instance;
        var model = Prefab.Object("LevelEnemy");                 // シーンにいる敵
        GameScenes.BonusEnemy(model);
        Assert.Contains("> UIManager(Clone)/UIBonusContents/m_canvas/m_canvasGroup/Head/m_buttonText: None", Program.Screen());

        Press("UIVertical", -1);
        Assert.Contains("> UIManager(Clone)/UIBonusContents/m_canvas/m_canvasGroup/Hair/m_buttonText: Black", Program.Screen());
        Press("UIHorizontal");                                   // 赤は未解放なので白へ
        Assert.Contains("Hair/m_buttonText: White", Program.Screen());
        // Hair value 2 shows child 2 alone, with children 0 and 1 hidden.
        Assert.Equal(2, sd.m_variables[GameScenes.HairVariable]);
        Assert.True(Part(2).activeSelf);
        Assert.False(Part(0).activeSelf);
        Assert.False(Part(1).activeSelf);
        var viewer = Prefab.Get<Transform>(UIBonusContents.Instance, "m_enemyParentTransform");
        // Holding UINextTab and UIZoom for half a second turns the viewer away from identity and
        // moves it past z −0.5.
        InputFeed.HoldAction("UINextTab", 1f, 0.5f);            // 回して寄る
        InputFeed.HoldAction("UIZoom", 1f, 0.5f);
        TestGame.Wait(0.5f);
        Assert.NotEqual(Quaternion.identity, viewer.localRotation);
        Assert.True(viewer.localPosition.z < -0.5f);

        Press("UIVertical");                                     // 頭巾は髪を隠し、髪の項目は選べなくなる
        Press("UIHorizontal");
        Assert.Contains("> UIManager(Clone)/UIBonusContents/m_canvas/m_canvasGroup/Head/m_buttonText: Hood", Program.Screen());
        // Item 1 is the hair row; once the hood is on it can no longer be selected.
        Assert.False(Prefab.Get<UIPartsBonusContentsItem[]>(UIBonusContents.Instance, "m_items")[1].IsEnableSelected());
        Assert.False(Part(2).activeSelf);
        Assert.True(Part(3).activeSelf);

        // Cancel closes the screen, applies the choice to the scene enemy and system.sav, and puts
        // the title cursor back on BONUS CONTENTS.
        Press("UICancel");
        Assert.False(UIBonusContents.Instance.IsShowing);
        Assert.True(model.transform.Find("hood").gameObject.activeSelf);   // 閉じるとシーンの敵にも反映
        Assert.False(model.transform.Find("hair2").gameObject.activeSelf);
        Assert.Equal(2, ES3.Load<int[]>("variables", "system.sav")[GameScenes.HairVariable]);
        Assert.Contains("> UI_Title/m_canvasGroup/Button5/text: BONUS CONTENTS", Program.Screen());
        Assert.Empty(TestGame.Errors);
    }
}
