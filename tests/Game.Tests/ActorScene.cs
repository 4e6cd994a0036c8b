/*
 * Builds the smallest actor scenes for tests by creating objects through Prefab and filling their
 * serialized fields by name. Boot seeds Unity's random and hands the build callback to
 * TestGame.Boot, so Player, Enemy and the other builders are meant to run inside that callback.
 * Player needs an object tagged MainCamera to exist already. Enemy builds its body with Body, then
 * adds the AI and calls Common for the settings shared with bosses. Its sensors accept only the
 * PlayerInsightBody tag that Player gives one of the player's colliders, which is how the two
 * actors find each other.
 */
using System;
using System.Collections.Generic;
using Cinemachine;
using DataTable;
using Host;
using SensorToolkit;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering;

/// <summary>
/// The smallest scene objects the actors need, as the map scenes and their prefabs hold them:
/// the player with its camera rig and action trigger, the enemy's body and the stalker.
/// </summary>
public static class ActorScene
{
    /// <summary>Boots a scene built by <paramref name="build"/>, with a fixed random seed.</summary>
    public static void Boot(Action build)
    {
        // Seeding with 1 before the build makes every UnityEngine.Random draw, during the build
        // and afterwards, repeat the same way on each run.
        UnityEngine.Random.InitState(1);
        TestGame.Boot(build);
    }

    /// <summary>Holds actions (value 1) for that long.</summary>
    public static void Hold(float seconds, params string[] actions)
    {
        // All actions are queued before the single wait, so they are held together over the same
        // span rather than one after another.
        foreach (string action in actions) InputFeed.HoldAction(action, 1f, seconds);
        TestGame.Wait(seconds);
    }

    /// <summary>Sets serialized fields by name: Set(owner, "m_a", 1f, "m_b", 2f ...).</summary>
    public static void Set(object owner, params object[] nameValues)
    {
        // Arguments must alternate name, value: Set(x, "m_a", 1f, "m_b", 2f) runs with i = 0 and i
        // = 2. A non-string in a name slot throws on the cast, and an odd count reads past the end
        // of the array.
        for (int i = 0; i < nameValues.Length; i += 2) Prefab.Set(owner, (string)nameValues[i], nameValues[i + 1]);
    }

    /// <summary>
    /// Makes n random-play entries, each holding one clip named "voice" with a length of 1. Callers
    /// use Voices(1)[0] for a single entry and Voices()[0].playDatas for a single list.
    /// </summary>
    public static AudioRandomPlayData[] Voices(int n = 4)
    {
        var list = new AudioRandomPlayData[n];
        for (int i = 0; i < n; i++) list[i] = new AudioRandomPlayData { playDatas = new[] { new AudioPlayData { clip = AudioClip.Create("voice", 1f) } } };
        return list;
    }

    /// <summary>The player (tag Player) with its camera rig (tag PlayerCamera), main camera and action trigger.</summary>
    public static PlayerControl Player(Vector3 position)
    {
        // FindWithTag returns null when no MainCamera exists, and AddComponent then throws, so the
        // scene must already provide that camera. The brain drives it from the virtual cameras
        // added below.
        GameObject.FindWithTag("MainCamera").AddComponent<CinemachineBrain>();

        var player = Prefab.Object("Player", null, "Player");
        player.transform.position = position;
        player.AddComponent<CharacterController>();
        player.AddComponent<NavMeshAgent>();
        player.AddComponent<Animator>();
        var footsteps = Prefab.Add<FootstepPlayer>(player);
        // One step entry with a single 0.3-long clip serves as both the walk and run footsteps.
        var step = new FootstepPlayer.FootstepData { m_audioPlayData = new List<AudioPlayDataRange> { new AudioPlayDataRange { clip = AudioClip.Create("step", 0.3f) } } };
        Set(footsteps, "m_footstepsWalk", new[] { step }, "m_footstepsRun", new[] { step }, "m_soundDetectionFlag", true);
        // Its tag PlayerInsightBody is the only tag the enemy's sensors accept (see Sensor).
        Prefab.Object("InsightBody", player.transform, "PlayerInsightBody").AddComponent<CapsuleCollider>();
        Prefab.Object("BlockBody", player.transform).AddComponent<CapsuleCollider>();
        Prefab.Object("DamageTrigger", player.transform).AddComponent<CapsuleCollider>();
        var graphic = Prefab.Object("graphic", player.transform);
        // The head sits 1.6 up under the graphic, is tagged PlayerCameraTarget and later parents
        // the action trigger.
        var head = Prefab.Object("Head", graphic.transform, "PlayerCameraTarget");
        head.transform.localPosition = new Vector3(0f, 1.6f, 0f);
        var headController = head.AddComponent<HeadController>();

        var pills = Prefab.Object("Pills").MakeAsset();
        pills.AddComponent<Animator>();
        pills.AddComponent<PillsController>();
        var doll = Prefab.Object("DeadDoll");
        Prefab.Object("Head", doll.transform);
        Prefab.Object("Body", doll.transform).AddComponent<Rigidbody>();
        doll.MakeAsset();

        var control = player.AddComponent<PlayerControl>();
        // The same doll object serves as both the dead-doll prefab and the lying-doll prefab.
        Set(control, "m_graphicTransform", graphic.transform, "m_headTransform", head.transform, "m_headController", headController,
            "m_pillsPrefab", pills, "m_deadDollPrefab", doll, "m_deadDollLayPrefab", doll, "m_flashlightPrefab", FlashLight());
        Prefab.Wire(control, player.transform, 0);
        // Each move parameter gets its own speed, for example walk 2 and run 5, with tired walk
        // 1.5 and tired run 3 below them. Param fixes rotate speed and acceleration at 10 for all
        // of them.
        Param(control, "m_walkParam", 2f);
        Param(control, "m_runParam", 5f);
        Param(control, "m_tiredWalkParam", 1.5f);
        Param(control, "m_tiredRunParam", 3f);
        Param(control, "m_crouchParam", 1f);
        Set(control, "m_baseGravity", 10f, "m_crouchHeight", 0.8f, "m_crouchTime", 0.2f, "m_flashlightStayPos", new Vector3(0.2f, -0.2f, 0.3f),
            "m_pillsSounds", new[] { AudioClip.Create("pills0", 1f), AudioClip.Create("pills1", 1f) },
            "m_flashlightSounds", new[] { AudioClip.Create("light0", 1f), AudioClip.Create("light1", 1f) },
            "m_voiceRecoveryPlayData", Voices(1)[0], "m_voiceLowDamagePlayData", Voices(1)[0], "m_voiceDeadPlayData", Voices(1)[0]);
        // The damage overlay is a nested object read from the control, and its fields are set on
        // it directly: one sprite with a size of one.
        Set(Prefab.Get<object>(control, "m_damageOverlayParam"), "m_damageSpriteSize", new[] { Vector2.one },
            "m_damageSprites", new[] { Prefab.Sprite() });

        // カメラリグ(子0がバーチャルカメラ)
        var rig = Prefab.Object("PlayerCamera", null, "PlayerCamera");
        Prefab.Object("VirtualCamera", rig.transform).AddComponent<CinemachineVirtualCamera>();
        var cameraControl = Prefab.Add<MainCameraControl>(rig);
        // A single default SpeedAndDistance entry and a height of 0.
        cameraControl.m_distances = new[] { new MainCameraControl.SpeedAndDistance() };
        cameraControl.m_height = 0f;
        // The look-back camera objects are read from the camera control's own fields, and each
        // gets a virtual camera for the brain to use.
        Prefab.Get<GameObject>(cameraControl, "m_lookBackCameraL").AddComponent<CinemachineVirtualCamera>();
        Prefab.Get<GameObject>(cameraControl, "m_lookBackCameraR").AddComponent<CinemachineVirtualCamera>();
        Prefab.Add<MainCameraStatus>(rig);

        // Parented to the head, so the trigger moves with the camera target. It gets a sphere
        // collider alongside the ActionTrigger.
        var trigger = Prefab.Object("ActionTrigger", head.transform, "ActionTrigger");
        trigger.AddComponent<SphereCollider>();
        trigger.AddComponent<ActionTrigger>();
        return control;
    }

    // 懐中電灯のプレハブ(子 "root" を PlayerControl が動かす)
    static GameObject FlashLight()
    {
        var asset = Prefab.Object("FlashLight");
        var root = Prefab.Object("root", asset.transform);
        var light = Prefab.Object("SpotLight", root.transform);
        light.AddComponent<Light>();
        // The spot light gets the HDRP per-light data next to its Light component.
        light.AddComponent<UnityEngine.Rendering.HighDefinition.HDAdditionalLightData>();
        asset.MakeAsset();
        light.AddComponent<LightInitialValueData>();
        var controller = asset.AddComponent<FlashLightController>();
        // The main spot light is also the only entry in m_lights. There is one light pattern, with
        // intensity range 100 to 600 and distance 20.
        Set(controller, "m_rootTransform", root.transform, "m_mainSpotLight", light.GetComponent<Light>(), "m_lights", new[] { light.GetComponent<Light>() },
            "m_lightPatterns", new[] { new FlashLightController.FlashLightData { m_lightIntensityRange = new Vector2(100f, 600f), m_lightDistance = 20f } });
        Prefab.Wire(controller, asset.transform, 0);
        return asset;
    }

    /// <summary>
    /// Takes the Volume already held in the named field and gives it a new profile with RadialBlur
    /// and MotionBlur added, so code looking for those effects in the profile finds them.
    /// </summary>
    public static Volume Volume(Component owner, string field)
    {
        var volume = Prefab.Get<Volume>(owner, field);
        volume.sharedProfile = ScriptableObject.CreateInstance<VolumeProfile>();
        volume.sharedProfile.Add<IE.RichFX.RadialBlur>();
        volume.sharedProfile.Add<UnityEngine.Rendering.HighDefinition.MotionBlur>();
        return volume;
    }

    public static void Param(object owner, string field, float speed)
    {
        // The field holds a nested object. Only its speed varies between calls, while rotate speed
        // and acceleration are always 10.
        Set(Prefab.Get<object>(owner, field), "m_speed", speed, "m_rotateSpeed", 10f, "m_acceleration", 10f);
    }

    // 敵・ボス共通の体(CharacterController, Animator, NavMeshAgent, NpcUtility, 攻撃判定4つ)
    public static GameObject Body(string name, Vector3 position, out AttackTrigger[] triggers)
    {
        // The body is tagged Enemy and placed at the given position. Bosses share it through
        // Common.
        var enemy = Prefab.Object(name, null, "Enemy");
        enemy.transform.position = position;
        enemy.AddComponent<CharacterController>();
        var animator = enemy.AddComponent<Animator>();
        // アニメーターコントローラーの遷移(ステートが1秒で終わると次へ)
        foreach (var (from, to, user) in new[] { ("Land", "IdleBattle", "LandToIdleBattle"), ("Shout", "IdleBattle", "ShoutToIdleBattle"),
            ("Attack", "IdleBattle", "AttackToIdleBattle"), ("ThrowAttack", "IdleBattle", "ThrowAttackToIdleBattle"),
            ("JumpAttack", "IdleBattle", "JumpAttackToIdleBattle"), ("Roar", "IdleBattle", "RoarToIdleBattle"),
            ("BackStep", "Standup", "BackStepToStandup"), ("DashJump", "Standup", "DashJumpToStandup"), ("Standup", "IdleBattle", "StandupToIdleBattle"),
            ("TurnL", "IdleBattle", "TurnToIdleBattle"), ("TurnR", "IdleBattle", "TurnToIdleBattle"), ("Vomit", "Idle", "VomitToIdle"),
            ("AttackBreakBegin", "IdleBattle", "AttackBreakStandupToIdleBattle"), ("LookBack", "Idle", ""), ("LookAround", "Idle", ""),
            ("SoundDetect", "WalkFront", "NoticeToWalkFront"), ("SightDetect", "WalkFront", "NoticeToWalkFront") })
            animator.AddExitTransition(from, to, user);
        enemy.AddComponent<NavMeshAgent>();
        Prefab.Add<NpcUtility>(enemy);
        enemy.AddComponent<AudioPlayer>();
        // Four attack triggers, children of the body, each dealing 10 damage, are returned through
        // triggers.
        triggers = new AttackTrigger[4];
        for (int i = 0; i < 4; i++)
        {
            triggers[i] = Prefab.Object("AttackTrigger" + i, enemy.transform).AddComponent<AttackTrigger>();
            Prefab.Set(triggers[i], "m_damage", 10f);
        }
        return enemy;
    }

    // 敵とボスに共通の設定(攻撃判定、音、演出ボリューム、ボイス、移動と時間)
    public static void Common(MonoBehaviour ai, AttackTrigger[] triggers)
    {
        // The vomit interval is 999 in both components. Voices() fills every voice list with four
        // entries, except the contact list, which takes the one play-data list of the first entry.
        Set(ai, "m_attackTriggers", triggers, "m_audioPlayer", ai.GetComponent<AudioPlayer>(), "m_bonusContentsManager", ai.gameObject.AddComponent<EnemyBonusContentsManager>(),
            "m_contactVoiceDataList", Voices()[0].playDatas, "m_roarVoiceDataList", Voices(), "m_lowAttackVoicePlayDataList", Voices(),
            "m_highAttackVoicePlayDataList", Voices(), "m_stepVoicePlayDataList", Voices(), "m_voiceVomitReadyPlayDataList", Voices(), "m_voiceVomitPlayDataList", Voices(),
            "m_attackDist", 1.5f, "m_vomitInterval", new Vector2(999f, 999f), "m_blinkInterval", new Vector2(3f, 3f), "m_voiceBreathIdleInterval", new Vector2(5f, 5f),
            "m_runTime", new Vector2(5f, 5f), "m_walkTime", new Vector2(2f, 2f));
        // Both effect volumes get fresh profiles with blur effects (see Volume).
        Volume(ai, "m_shoutVolume");
        Volume(ai, "m_throwHoldVolume");
        Param(ai, "m_walkParam", 1.5f);
        Param(ai, "m_runParam", 5f);
    }

    /// <summary>The stalker: enters at an entrance there (facing away from the map), patrols two points beside it.</summary>
    public static AIEnemy Enemy(Vector3 entrancePosition)
    {
        var entrance = Prefab.Object("Entrance").transform;
        entrance.position = entrancePosition;
        // The body starts 100 units below the entrance: an entrance at (0,0,10) puts it at
        // (0,-100,10).
        var enemy = Body("Enemy", entrance.position + Vector3.down * 100f, out var triggers);
        var sight = Prefab.Object("SightSensor", enemy.transform);
        // The sight sensor sits one unit above the body's origin, with an FOVCollider and a
        // TriggerSensor.
        sight.transform.localPosition = Vector3.up;
        sight.AddComponent<FOVCollider>();
        var ai = Prefab.Add<AIEnemy>(enemy);
        // The range sensor reaches 2 and the chase sensor 15. All three sensors are limited to the
        // PlayerInsightBody tag.
        Set(ai, "m_sightSensor", Sensor(sight.AddComponent<TriggerSensor>()), "m_rangeSensor", Sensor(Prefab.Get<RangeSensor>(ai, "m_rangeSensor"), 2f),
            "m_chaseRangeSensor", Sensor(Prefab.Get<RangeSensor>(ai, "m_chaseRangeSensor"), 15f));
        Common(ai, triggers);
        var points = new AIEnemy.PatrolPoint[2];
        for (int i = 0; i < 2; i++)
        {
            var point = Prefab.Object("Patrol" + i);
            // The points lie 1 to each side and 6 back in z: an entrance at (0,0,10) gives
            // (-1,0,4) and (1,0,4). Each has a stop probability of 1.
            point.transform.position = entrance.position + new Vector3(i == 0 ? -1f : 1f, 0f, -6f);
            points[i] = new AIEnemy.PatrolPoint { m_point = point.transform, m_stopProbability = 1f };
        }
        // One patrol group and one entrance. The lost and hide exit probabilities are four zeros
        // each.
        Set(ai, "m_patrolGroups", new[] { new AIEnemy.PatrolGroup { m_points = points } }, "m_entrancePoints", new[] { new AIEnemy.EntranceParam { m_point = entrance } },
            "m_voiceLookAroundPlayDataList", Voices(), "m_voiceDetectPlayDataList", Voices(), "m_voiceCallPlayDataList", Voices(), "m_voiceDamagePlayDataList", Voices(),
            "m_voiceBreathIdlePlayDataList", new[] { new AudioRandomPlayDataRange() }, "m_lostExitProbability", new float[4], "m_hideExitProbability", new float[4]);
        Param(ai, "m_walkFrontParam", 2f);
        // Each value goes in as Vector2(v, v): m_idleTime becomes (1,1), and m_voiceCallInterval
        // becomes (999,999).
        foreach (var (field, value) in new[] { ("m_idleTime", 1f), ("m_idleInterval", 5f), ("m_lookBackInterval", 99f), ("m_voiceCallInterval", 999f),
            ("m_enterInterval", 1f), ("m_detectWalkTime", 2f), ("m_exitWalkTime", 0.5f), ("m_updateChasePositionInterval", 0.5f), ("m_volumeFixRate", 1f) })
            Prefab.Set(ai, field, new Vector2(value, value));
        // m_farSqrDist is a squared distance, so 400 means 20 units.
        Set(ai, "m_jumpDist", 5f, "m_jumpHeight", 1f, "m_jumpDuration", 0.5f, "m_farSqrDist", 400f, "m_avoidLightDuration", 1f, "m_avoidLightSpeed", 2f,
            "m_avoidLightRotateSpeed", 5f);
        return ai;
    }

    /// <summary>
    /// The range applies only when the sensor is a RangeSensor. For the trigger sensor the default
    /// 0 is ignored.
    /// </summary>
    static Sensor Sensor(Sensor sensor, float range = 0f)
    {
        sensor.EnableTagFilter = true;
        sensor.AllowedTags = new[] { "PlayerInsightBody" };
        if (sensor is RangeSensor rangeSensor) rangeSensor.SensorRange = range;
        return sensor;
    }

    /// <summary>A state of the enemy's machine, by its EState.</summary>
    public static bool Is(AIEnemy ai, AIEnemy.EState state) => ai.m_fsmBehavior.GetCurrentState() == ai.m_states[(int)state];
}
