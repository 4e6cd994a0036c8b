using UnityEngine;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>GameData's effect table and EffectManager's pool, as the GameManager prefab holds them: a blank effect for
        /// each id up to the stake's spark (34). The player's blood (10-17, whose ground height it sets) and the spark burst once;
        /// the others, played and stopped by events, loop.</summary>
        static void FillEffects(GameData data, EffectManager manager)
        {
            var burst = Effect("Burst", false);
            burst.AddComponent<BFX_BloodSettings>();
            var loop = Effect("Loop", true);
            data.m_effectDB.effects = new Database_effect.EffectData[35];
            for (int i = 0; i < data.m_effectDB.effects.Length; i++)
                data.m_effectDB.effects[i] = new Database_effect.EffectData { effectPrefab = (i >= 10 && i <= 17) || i == 34 ? burst : loop };
            Prefab.Set(manager, "m_effectPoolSize", 64);
            Prefab.Set(manager, "m_preloadEffectAmount", 1);
        }

        // A blank effect: a controller over one particle system emitting for a second, its particles living half a second.
        static GameObject Effect(string name, bool loop)
        {
            var root = Prefab.Object(name).MakeAsset();
            var main = Prefab.Array<ParticleSystem>(Prefab.Add<EffectController>(root), "m_particles", 1)[0].main;
            main.duration = 1f;
            main.loop = loop;
            main.startLifetime = 0.5f;
            return root;
        }
    }
}
