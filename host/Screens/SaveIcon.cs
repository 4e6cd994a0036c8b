using UnityEngine;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>The saving icon's timings (UISaveIcon, UIAutoSaveWarningIcon): it fades in, stays a second and fades out
        /// while its light blinks twice.</summary>
        static void SavingIcon(Component icon)
        {
            Prefab.Set(icon, "m_iconFadeTimeIn", 0.2f);
            Prefab.Set(icon, "m_iconStayTime", 1f);
            Prefab.Set(icon, "m_iconFadeTimeOut", 0.5f);
            Prefab.Set(icon, "m_lightFadeTimeIn", 0.2f);
            Prefab.Set(icon, "m_lightFadeTimeOut", 0.5f);
            Prefab.Set(icon, "m_lightAlpha", 0.5f);
            Prefab.Set(icon, "m_lightAlphaAmplitude", 0.3f);
            Prefab.Set(icon, "m_lightAlphaPeriod", 0.5f);
            Prefab.Set(icon, "m_lightBlinkNum", 2f);
        }
    }
}
