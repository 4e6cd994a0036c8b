/*
 * Applies a set of UI changes in a fixed order: action icons, the simple tutorial popup, the
 * control guide, the detailed tutorial, the map and the center dot. Each section runs only when
 * its flag is set. The detailed tutorial and the map always hold the event until they close, while
 * the simple popup does so only when asked to wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// イベントコマンド：UI制御の変更
/// </summary>
public class EventCommand_ControlUI : EventCommand
{
    public bool hideActionIcons;                    // アクションアイコンを非表示にするか？
    public bool hideActionIconImmediate;            // アクションアイコンを即座に非表示にするか？

    public bool tutorialSimple;                                                     // ポップアップテロップを変更するかどうか
    public bool tutorialSimpleShowFlag;                                             // ポップアップテロップを表示するか、または消去するか
    public UITutorialSimple.TutorialSimpleType tutorialSimpleType;                  // 表示する操作ポップアップテロップのタイプ
    public float tutorialSimpleShowTime;                                            // 自動で消えるまでの時間（0の場合、消さない）
    public bool tutorialSimpleIsRealTime;                                           // Trueだと現実の時間で自動で消える、Falseだとゲーム内時間（停止している場合は消えない）
    public bool tutorialSimpleWaitComplete;                                         // Trueだとフェードが終わるまでまって次のイベント処理に移る

    public bool controlGuide;                                                       // 操作ガイドを変更するかどうか
    public bool controlGuideShowFlag;                                               // 操作ガイドを表示するか、または消去するか
    public UIControlGuide.ControlGuideType controlGuideType;                        // 表示する操作ガイドのタイプ

    public bool tutorialDetail;                                                     // 詳細な操作テロップを表示するか
    public UITutorialDetail.TutorialDetailType tutorialDetailType;                  // 詳細な操作テロップのタイプ

    public bool showMap;                                                            // 地図画面を表示するか
    public int showMapId;                                                           // 地図画面に表示する階層ID

    public bool denyCenterDot;                                                      // 中心点を消す操作を行うかどうか
    public bool denyCenterDotFlag;                                                  // 中心点を消すかどうかのスイッチ

    // イベントコマンドの実行内容
    public override IEnumerator ExecuteEventCommand()
    {
        if(hideActionIcons)
        {
            SingletonMonoBehaviour<UIActionIcon>.Instance.HideIconAll(hideActionIconImmediate);
        }

        // ポップアップテロップに関する操作
        if (tutorialSimple)
        {
            if(tutorialSimpleShowFlag)
            {
                SingletonMonoBehaviour<UITutorialSimple>.Instance.Show(tutorialSimpleType, tutorialSimpleShowTime, tutorialSimpleIsRealTime);
            }
            else
            {
                // The real-time flag is passed when hiding as well as when showing.
                SingletonMonoBehaviour<UITutorialSimple>.Instance.Hide(tutorialSimpleIsRealTime);
            }

            // 待つ
            if(tutorialSimpleWaitComplete)
            {
                // The do-while yields at least one frame before checking, so the event resumes no
                // earlier than the next frame even if the popup is already gone.
                do
                {
                    yield return null;
                } while (SingletonMonoBehaviour<UITutorialSimple>.Instance.IsShowing);
            }
        }

        // 操作ガイドに関する操作
        if (controlGuide)
        {
            if (controlGuideShowFlag)
            {
                SingletonMonoBehaviour<UIControlGuide>.Instance.Show(controlGuideType);
            }
            else
            {
                SingletonMonoBehaviour<UIControlGuide>.Instance.Hide();
            }
        }

        // 詳細な操作テロップに関する操作
        if (tutorialDetail)
        {
            // Shown with its second argument set to true; the loop below waits until the detailed
            // tutorial closes.
            SingletonMonoBehaviour<UITutorialDetail>.Instance.Show(tutorialDetailType, true);

            do
            {
                yield return null;
            } while (SingletonMonoBehaviour<UITutorialDetail>.Instance.IsShowing);
        }

        // 地図に関する操作
        if (showMap)
        {
            // The map opens on the given floor ID, and the event waits until the map is closed.
            SingletonMonoBehaviour<UIMap>.Instance.ShowMap(showMapId);

            do
            {
                yield return null;
            } while (SingletonMonoBehaviour<UIMap>.Instance.IsShowing);
        }

        // 中心点に関する操作
        if (denyCenterDot)
        {
            // Runs last, after every wait above has ended.
            SingletonMonoBehaviour<UICaptionAndChoices>.Instance.SetDenyCenterDot(denyCenterDotFlag);
        }
    }
}
