using UnityEngine;

/// <summary>
/// スイッチ・変数の名前一覧(数がそのまま配列の大きさになる)
/// </summary>
public class Database_name : ScriptableObject
{
    public string[] names;
}
