using UnityEngine;
using DG.Tweening;

public class EventCommand_ReturnToTitle : EventCommand
{
    public float fadeTime;
    public Color fadeColor;
    public Ease easeType;
    public bool showIndicator;

    //***************************************************************************
    //*
    //***************************************************************************
    public override System.Collections.IEnumerator ExecuteEventCommand()
    {
        SingletonMonoBehaviour<SceneChanger>.Instance.ReturnToTitle(easeType, fadeTime, fadeColor, showIndicator);

        yield break;
    }
}
