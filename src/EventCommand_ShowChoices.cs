using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 選択肢を表示するイベントコマンド
/// </summary>
public class EventCommand_ShowChoices : EventCommand
{
    public string captionKey;               // キャプションに表示するテキストキー
    public List<string> choiceKeys;         // 選択肢のテキストキー
    public bool enableCancel;               // キャンセル選択の有効化
    
    /// <summary>
    /// イベントコマンドを実行
    /// </summary>
    public override IEnumerator ExecuteEventCommand()
    {
        if (!captionKey.Equals(""))
        {
            // キャプション表示情報格納
            SingletonMonoBehaviour<UICaptionAndChoices>.Instance.ShowCaption(captionKey, false, 0.0f);
        }
        
        foreach (string key in choiceKeys)
        {
            // 選択肢表示情報格納
            SingletonMonoBehaviour<UICaptionAndChoices>.Instance.AddChoice(key);
        }
        
        // 選択肢メニューの表示とメニュー操作のロック
        SingletonMonoBehaviour<UICaptionAndChoices>.Instance.ShowChoices(enableCancel);
        
        // 選択肢の選択待ち
        while (SingletonMonoBehaviour<TemporaryData>.Instance.m_selectChoiceIndex < 0)
        {
            yield return null;
        }
        
        if (!captionKey.Equals(""))
        {
            // キャプション表示情報をクリア
            SingletonMonoBehaviour<UICaptionAndChoices>.Instance.HideCaption();
        }
        
        // 選択肢メニューの非表示
        SingletonMonoBehaviour<UICaptionAndChoices>.Instance.HideChoices();
        
        // 選択した番号
        int select = SingletonMonoBehaviour<TemporaryData>.Instance.m_selectChoiceIndex;
        
        // 指定した選択番号に紐づけられたイベントコマンドを実行
        IEnumerator eventCoroutine = childCommands[select].ExecuteEventCommand();
        while (eventCoroutine.MoveNext())
        {
            yield return eventCoroutine.Current;
        }

        if (isForceEnd)
        {
            if (parentCommand)
            {
                parentCommand.ForceEnd();
            }

            isForceEnd = false;
        }
    }
}
