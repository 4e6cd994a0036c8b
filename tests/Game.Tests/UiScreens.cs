using System;
using Host;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the system UI prefab holds beyond the start's generic wiring, for the in-game screens' tests: the preset
/// sounds, the confirm dialog's five buttons with their click events, and event commands run as an event runs them.
/// </summary>
public static class UiScreens
{
    public static int Errors;

    static void Count(Exception e) => Errors++;

    /// <summary>Boots with the given scene objects, completes the prefab's parts and counts the exceptions scripts throw.</summary>
    public static void Boot(Action build = null)
    {
        TestGame.Boot(build);
        Errors = 0;
        FrameDriver.ExceptionLogged -= Count;
        FrameDriver.ExceptionLogged += Count;

        var se = new DataTable.AudioPlayData[8];
        for (int i = 0; i < se.Length; i++) se[i] = new DataTable.AudioPlayData { clip = AudioClip.Create("se" + i, 0.2f), volume = 1f, pitch = 1f };
        Prefab.Set(AudioManager.Instance, "m_presetSeDatas", se);

        // 確認ダイアログ: 0/1 = いいえ/はい, 2/3 = 長押しのいいえ/はい, 4 = OK
        var confirm = UIConfirm.Instance;
        var group = Prefab.Get<CanvasGroup>(confirm, "m_canvasGroup").transform;
        group.SetParent(Prefab.Get<GameObject>(confirm, "m_canvas").transform, false);
        foreach (string text in new[] { "m_headerText", "m_descriptionText" }) Prefab.Get<TextMeshProUGUI>(confirm, text).transform.SetParent(group, false);
        string[] labels = { "NO", "YES", "NO", "YES", "OK" };
        var buttons = new NsButton[5];
        var texts = new TextMeshProUGUI[5];
        for (int i = 0; i < 5; i++)
        {
            buttons[i] = Prefab.Object("Button" + i, group).AddComponent<NsButton>();
            texts[i] = GameScenes.Text(buttons[i].transform, "text", labels[i]);
            int id = i == 4 ? 2 : i % 2;
            buttons[i].onClick.AddListener(() => confirm.Decide(id));
        }
        for (int i = 0; i < 4; i++)
        {
            var n = new Navigation { mode = Navigation.Mode.Explicit };
            if (i % 2 == 0) n.selectOnLeft = buttons[i + 1]; else n.selectOnRight = buttons[i - 1];
            buttons[i].navigation = n;
        }
        Prefab.Set(confirm, "m_buttons", buttons);
        Prefab.Set(confirm, "m_buttonTexts", texts);
        Prefab.Set(confirm, "m_fadeTime", 0.2f);
        confirm.Init();
    }

    /// <summary>An event command on its own object, as an event page holds it.</summary>
    public static T Command<T>(Action<T> set) where T : EventCommand
    {
        var cmd = new GameObject(typeof(T).Name).AddComponent<T>();
        set(cmd);
        return cmd;
    }

    /// <summary>A command that turns a player switch on (to see which branch ran).</summary>
    public static EventCommand Switch(int id) => Command<EventCommand_ControlSwitches>(c => { c.switchId = id; c.switchState = true; });

    /// <summary>Starts the command's coroutine as the event runs it, then lets half a second pass.</summary>
    public static void Run(EventCommand cmd)
    {
        cmd.StartCoroutine(cmd.ExecuteEventCommand());
        TestGame.Wait(0.5f);
    }
}
