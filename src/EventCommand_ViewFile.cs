/*
 * Shows a file in the file UI and waits until the viewer closes. It then sets the tutorial
 * file-viewed switch and can add the file to the player's data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EventCommand_ViewFile : EventCommand
{
    private const int TUTORIAL_FILE_SWITCH_ID = 241; // チュートリアルでファイルを確認するスイッチ
    private const int TUTORIAL_FILE_SYSTEMSWITCH_ID = 17; // チュートリアル中かをチェックする

    //閲覧するファイルのID
    public int fileId;
    public bool showName;
    // 全て読んだ確認する
    public bool forceReadComplete;
    // 閲覧中にファイルを獲得する
    public bool getFile;


    override public IEnumerator ExecuteEventCommand()
    {
        SingletonMonoBehaviour<UIFile>.Instance.ShowFile(fileId, showName, forceReadComplete);

        while (SingletonMonoBehaviour<UIFile>.Instance.IsShowing)
        {
            yield return null;
        }

        // チュートリアルなら何らかのファイルを見たためにスイッチ発行
        if(!SingletonMonoBehaviour<SystemData>.Instance.m_switches[TUTORIAL_FILE_SYSTEMSWITCH_ID])
        {
            SingletonMonoBehaviour<PlayerData>.Instance.m_switches[TUTORIAL_FILE_SWITCH_ID] = true;
        }

        if (getFile)
        {
            SingletonMonoBehaviour<PlayerData>.Instance.GetFile(fileId, true);
        }
    }
}
