/// <summary>
/// ページ発動条件・条件分岐の種類
/// </summary>
public enum ConditionType
{
    Switch,                 // スイッチ
    VariableInt,            // int型変数
    VariableFloat,          // float型変数
    HaveItem,               // アイテム所持数
    HaveFile,               // ファイル所持
    PlayerRotation,         // プレイヤーの向き
    TempSwitch,             // 一時スイッチ
    EventCollider,          // イベントコライダー
    Caption,                // キャプション表示
    SystemSwitch,           // システムスイッチ
    SystemVariable,         // システム変数
    SightTrigger,           // サイトトリガー
    TutorialSimple,         // ポップアップ操作テロップ表示
    Health,                 // 体力
    Eventing,               // イベント中
    MainCameraRotation,     // メインカメラの向き
}

/// <summary>
/// 数値比較の種類
/// </summary>
public enum ComparisonType
{
    EqualTo,                // ==
    GreaterThanEqualTo,     // >=
    LessThanEqualTo,        // <=
    GreaterThan,            // >
    LessThan,               // <
    NotEqualTo,             // !=
}

/// <summary>
/// イベントページの起動タイプ
/// </summary>
public enum EventTrigger
{
    Action,                 // 調べるボタン（ActionTrigger経由）
    Touch,                  // 接触（EventColliderにtriggerTagNameのオブジェクトが入った時）
    Auto,                   // 自動実行
    Parallel,               // 並列実行（サブスレッド）
}

/// <summary>
/// アクションアイコンの種類（GameData.m_actionIconDatasのインデックス）
/// </summary>
public enum ActionIconType
{
    Eye,
}
