/*
 * Defines the serializable data for an event page: display and placement settings, an array of
 * conditions, the trigger, the action icon, objects to toggle and the root of its event commands.
 * Both classes have a default constructor that gives the editor defaults and a copy constructor. A
 * copied page gets its own Conditions objects and its own lists. The referenced scene objects,
 * transforms and the eventCommands root stay shared with the source.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One page condition, stored as plain fields, with type naming which kind of check it is.
/// </summary>
[System.Serializable]
public class Conditions
{
    public ConditionType type;
    public int dataId;
    public bool boolValue;
    public int intValue;
    public float floatValue;
    public float minFloatValue;
    public float maxFloatValue;
    public ComparisonType comparisonType;
    public bool idFlag;
    public int idValue;
    public GameObject gameObjectValue;
    public EventCollider eventCollider;
    public string tagName;


    /// <summary>
    /// The defaults describe a Switch condition on ID 0 expected to be true, using an equality
    /// comparison, with no object, collider or tag set.
    /// </summary>
    public Conditions()
    {
        this.type = ConditionType.Switch;
        this.dataId = 0;
        this.boolValue = true;
        this.intValue = 0;
        this.floatValue = 0;
        this.minFloatValue = 0;
        this.maxFloatValue = 0;
        this.comparisonType = ComparisonType.EqualTo;
        this.idFlag = false;
        this.idValue = 0;
        this.gameObjectValue = null;
        this.eventCollider = null;
        this.tagName = "";
    }

    /// <summary>
    /// A field-by-field copy, in which gameObjectValue and eventCollider still point at the same
    /// scene objects as the source.
    /// </summary>
    public Conditions(Conditions conditions)
    {
        this.type = conditions.type;
        this.dataId = conditions.dataId;
        this.boolValue = conditions.boolValue;
        this.intValue = conditions.intValue;
        this.floatValue = conditions.floatValue;
        this.minFloatValue = conditions.minFloatValue;
        this.maxFloatValue = conditions.maxFloatValue;
        this.comparisonType = conditions.comparisonType;
        this.idFlag = conditions.idFlag;
        this.idValue = conditions.idValue;
        this.gameObjectValue = conditions.gameObjectValue;
        this.eventCollider = conditions.eventCollider;
        this.tagName = conditions.tagName;
    }
}

[System.Serializable]
public class EventPage
{
    // オブジェクトの状態
    public bool showObject;
    // 位置決め参照オブジェクト
    public Transform objectTransform;
    // 更新し続けるか
    public bool constantTransform;
    // ローカル位置
    public Vector3 localPos;
    // ローカル回転
    public Vector3 localRot;
    // ローカルスケール
    public Vector3 localScale;
    // 発動条件
    public Conditions[] conditions;
    // 起動タイプ
    public EventTrigger trigger;
    // トリガーアイコンのタイプ
    public ActionIconType actionIcon;
    // アイコンの表示反転フラグ
    public bool actionIconReverseFlag;
    // アイコンの表示オフフラグ
    public bool actionIconOffFlag;
    // カメラから見えないときでも表示する
    public bool actionActiveOffScreen;
    // アイコンが表示される半径
    public float actionIconSqrRange;
    // アイコン表示する位置を複数可能にする
    public List<Transform> actionIconTransforms;
    // 自動実行するトリガーで反応するタグ名
    public string triggerTagName;
    // トリガーで反応する接触を継続する
    public bool enterTriggerStayFlag;
    // メインスレッドがブレークしたらサブスレッドも
    public bool subthreadBreakFlag;
    // 使用アイテムID
    public int useItemId;
    // 有効にするオブジェクト
    public List<GameObject> activeObjs;
    // 無効にするオブジェクト
    public List<GameObject> inactiveObjs;
    // イベントコマンド
    public EventCommand eventCommands;


    /// <summary>
    /// The defaults are: shown, zero position and rotation offsets with a scale of one, no
    /// conditions, an Action trigger with the Eye icon, and Player as the trigger tag.
    /// </summary>
    public EventPage()
    {
        this.showObject = true;
        this.objectTransform = null;
        this.constantTransform = false;
        this.localPos = Vector3.zero;
        this.localRot = Vector3.zero;
        this.localScale = Vector3.one;
        // Starts with an empty conditions array, not null, because the copy constructor reads its
        // Length.
        this.conditions = new Conditions[0];
        this.trigger = EventTrigger.Action;
        this.actionIcon = ActionIconType.Eye;
        this.actionIconReverseFlag = false;
        this.actionIconOffFlag = false;
        this.actionActiveOffScreen = false;
        this.actionIconSqrRange = -1;
        this.actionIconTransforms = new List<Transform>();
        this.triggerTagName = "Player";
        this.enterTriggerStayFlag = false;
        this.subthreadBreakFlag = false;
        this.useItemId = 0;
        this.activeObjs = new List<GameObject>();
        this.inactiveObjs = new List<GameObject>();
    }

    public EventPage(EventPage page)
    {
        this.showObject = page.showObject;
        this.objectTransform = page.objectTransform;
        this.constantTransform = page.constantTransform;
        this.localPos = page.localPos;
        this.localRot = page.localRot;
        this.localScale = page.localScale;

        // Each condition is copied into a new Conditions instance, so editing the copy's
        // conditions leaves the source page unchanged. The source array and each of its elements
        // must be non-null.
        this.conditions = new Conditions[page.conditions.Length];
        for (int i = 0; i < page.conditions.Length; ++i)
        {
            this.conditions[i] = new Conditions(page.conditions[i]);
        }

        this.trigger = page.trigger;
        this.actionIcon = page.actionIcon;
        this.actionIconReverseFlag = page.actionIconReverseFlag;
        this.actionIconOffFlag = page.actionIconOffFlag;
        this.actionActiveOffScreen = page.actionActiveOffScreen;
        this.actionIconSqrRange = page.actionIconSqrRange;
        // The new lists hold the same Transform and GameObject references. Adding or removing
        // entries is independent, but the objects themselves are shared.
        this.actionIconTransforms = new List<Transform>(page.actionIconTransforms);
        this.triggerTagName = page.triggerTagName;
        this.enterTriggerStayFlag = page.enterTriggerStayFlag;
        this.subthreadBreakFlag = page.subthreadBreakFlag;
        this.useItemId = page.useItemId;
        this.activeObjs = new List<GameObject>(page.activeObjs);
        this.inactiveObjs = new List<GameObject>(page.inactiveObjs);
        // The command root is shared by reference, not duplicated, so both pages run the same
        // EventCommand object.
        this.eventCommands = page.eventCommands;
    }
}
