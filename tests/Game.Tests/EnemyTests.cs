/*
 * Drives the roaming enemy and the boss through scripted scenes built with ActorScene, and asserts
 * on each actor's current state-machine state, PlayerData switches and health. Time moves forward
 * through TestGame.Wait and FrameDriver.RunUntil. SendMessage calls stand in for animation events,
 * event commands and trigger contacts, so their order matters: several states advance only once
 * the matching message arrives. Static helpers at the end build the talisman, the boss with its
 * rope and a stake. Every test ends by checking that nothing was logged to TestGame.Errors.
 */
using DataTable;
using Host;
using UnityEngine;
using Xunit;
using static ActorScene;
using S = AIEnemy.EState;

// J15: enemy — enters, patrols, notices by sound then sight, chases, attacks, is driven off by a talisman and leaves.
// J16: boss fight with rope and stakes.
public class EnemyTests
{
    /// <summary>
    /// Follows one enemy through its whole cycle. Each section starts from the state the previous
    /// one left, so no step can be moved or dropped on its own.
    /// </summary>
    [Fact]
    public void EnemyEntersPatrolsHearsSeesChasesAttacksAndFleesTheTalisman()
    {
        // These locals are declared before Boot because the Boot callback assigns them.
        PlayerControl player = null;
        AIEnemy enemy = null;
        OfudaController ofuda = null;
        ActorScene.Boot(() =>
        {
            player = Player(Vector3.zero);
            // The enemy starts 20 units ahead of the player, too far for the first footsteps below
            // to reach it.
            enemy = Enemy(new Vector3(0f, 0f, 20f));
            ofuda = Ofuda();
        });
        Assert.True(Is(enemy, S.INACTIVE));

        // 潜伏中に出現許可が出ると、入場間隔の後に入場(跳んで着地)
        enemy.SendMessage("ForceSetEnabled", false);
        // Sending false parks the enemy in HIDE. The other tests send true and go straight to
        // moving states.
        Assert.True(Is(enemy, S.HIDE));
        // Switch 9 permits entry. The two waits bracket the entry interval: the enemy is still
        // hidden at 0.9 s and entering by 1.1 s.
        PlayerData.Instance.m_switches[9] = true;
        TestGame.Wait(0.9f);
        Assert.True(Is(enemy, S.HIDE));
        TestGame.Wait(0.2f);
        Assert.True(Is(enemy, S.ENTER));
        // The jump starts only on this animation event; without it the run-until-IDLE check would
        // time out after 300 frames.
        enemy.SendMessage("AniJumpStart");                      // アニメーションイベント
        Assert.True(FrameDriver.RunUntil(() => Is(enemy, S.IDLE), 300));
        // Entering sets switch 15, and leaving clears it again; the exit section checks this.
        Assert.True(PlayerData.Instance.m_switches[15]);
        // The enemy lands back at its starting depth, to two decimal places.
        Assert.Equal(20f, enemy.transform.position.z, 2);

        // 徘徊
        Assert.True(FrameDriver.RunUntil(() => Is(enemy, S.PATROL), 600));
        // More than 0.3 units of travel in half a second shows that patrol moves the enemy.
        Vector3 from = enemy.transform.position;
        TestGame.Wait(0.5f);
        Assert.True((enemy.transform.position - from).magnitude > 0.3f);

        // 遠い足音は聞こえない、背後の近い足音は聞こえる
        var footsteps = player.GetComponent<FootstepPlayer>();
        // At 20 units these footsteps are not heard.
        footsteps.PlayFootsteps();
        Assert.False(Is(enemy, S.SOUND_DETECT));
        // Three units straight behind the enemy puts the player out of sight, so only sound can
        // detect them.
        Warp(player, enemy.transform.position - enemy.transform.forward * 3f);
        footsteps.PlayFootsteps();
        Assert.True(Is(enemy, S.SOUND_DETECT));
        // Sound detection sets switch 274.
        Assert.True(PlayerData.Instance.m_switches[274]);

        // 正面で見つかって叫び、追いかけて攻撃
        Warp(player, enemy.transform.position + enemy.transform.forward * 3f);
        TestGame.Wait(0.1f);
        Assert.True(Is(enemy, S.CONTACT));
        // Contact sets switch 1, which is cleared once the enemy runs off.
        Assert.True(PlayerData.Instance.m_switches[1]);
        Assert.False(PlayerData.Instance.m_switches[274]);                 // 音発見の EXIT の後に
        Assert.True(enemy.GetComponent<Animator>().applyRootMotion);       // 接触の ENTER が来た
        // Either attack state is accepted, because the enemy may pick either one.
        Assert.True(FrameDriver.RunUntil(() => Is(enemy, S.ATTACK) || Is(enemy, S.THROW_ATTACK), 600));
        // The cast to object matters: a bare literal 0 converts implicitly to SendMessageOptions
        // and would select that overload, not pass 0 as the argument.
        enemy.SendMessage("AniEnableAttackTrigger", (object)0);
        // The hit is delivered by calling OnTriggerEnter directly with the player's DamageTrigger
        // collider, so it needs no physics contact.
        var attack = enemy.transform.Find("AttackTrigger0").gameObject;
        attack.SendMessage("OnTriggerEnter", player.transform.Find("DamageTrigger").GetComponent<Collider>());
        // Any damage at all leaves health below the maximum.
        Assert.True(PlayerData.Instance.m_health < GameData.Instance.m_maxHealth);

        // お札を嫌がって退き、退場する(イベントがお札と敵にメッセージを送る)
        var light = Prefab.Get<Light>(ofuda, "m_light");
        ofuda.transform.position = player.transform.position;
        // The reservation only moves the enemy to AVOID_LIGHT_WAIT. It stays there until the
        // talisman and the enemy both get their begin messages, in that order.
        enemy.SendMessage("MesReserveAvoidLight", ofuda.gameObject);
        Assert.True(FrameDriver.RunUntil(() => Is(enemy, S.AVOID_LIGHT_WAIT), 600));
        ofuda.BeginAvoidLight();
        enemy.SendMessage("MesBeginAvoidLight");
        Assert.True(Is(enemy, S.AVOID_LIGHT));
        // The distance measured before and after half a second shows the enemy backing away from
        // the talisman.
        float near = Vector3.Distance(enemy.transform.position, ofuda.transform.position);
        TestGame.Wait(0.5f);
        Assert.True(Vector3.Distance(enemy.transform.position, ofuda.transform.position) > near);
        // BeginAvoidLight switched the light on with a positive intensity.
        Assert.True(light.gameObject.activeSelf && light.intensity > 0f);
        // The end messages release the enemy into EXIT_RUN, which clears switches 1 and 15.
        ofuda.EndAvoidLight();
        enemy.SendMessage("MesEndAvoidLight");
        Assert.True(FrameDriver.RunUntil(() => Is(enemy, S.EXIT_RUN), 300));
        Assert.False(PlayerData.Instance.m_switches[1]);
        Assert.False(PlayerData.Instance.m_switches[15]);
        Assert.True(FrameDriver.RunUntil(() => Is(enemy, S.EXIT_JUMP), 900));
        // As on entry, the exit jump needs this animation event before the enemy can return to
        // HIDE.
        enemy.SendMessage("AniJumpStart");
        Assert.True(FrameDriver.RunUntil(() => Is(enemy, S.HIDE), 120));
        Assert.False(light.gameObject.activeSelf);                          // お札の光も消えた
        Assert.Empty(TestGame.Errors);
    }

    // 掴んだ時の体力が難易度の割合(ノーマル 0.3)以下なら、とどめの投げになる
    [Fact]
    public void GrabAtLowHealthEndsInTheFinishingThrow()
    {
        // Same boot as above, but the enemy is then moved and forced straight into the throw
        // attack.
        PlayerControl player = null;
        AIEnemy enemy = null;
        ActorScene.Boot(() =>
        {
            player = Player(Vector3.zero);
            enemy = Enemy(new Vector3(0f, 0f, 20f));
        });
        // The enemy stands at z = 1 turned 180°, facing the player at the origin from one unit
        // away.
        enemy.transform.SetPositionAndRotation(new Vector3(0f, 0f, 1f), Quaternion.Euler(0f, 180f, 0f));
        // Sending true activates the enemy without the hide and entry sequence.
        enemy.SendMessage("ForceSetEnabled", true);
        PlayerData.Instance.m_health = 35f;
        // The state is forced by index, so the EState order must match the order of m_states.
        enemy.m_fsmBehavior.ChangeState(enemy.m_states[(int)S.THROW_ATTACK]);
        enemy.SendMessage("AniEnableAttackTrigger", (object)0);
        enemy.transform.Find("AttackTrigger0").SendMessage("OnTriggerEnter", player.transform.Find("DamageTrigger").GetComponent<Collider>());
        // The grab deals 10 damage: 35 becomes 25. This setup expects that to be low enough for
        // the finishing throw.
        Assert.Equal(25f, PlayerData.Instance.m_health);
        Assert.True(Is(enemy, S.THROW_HOLD));
        // The hold ends within 4.1 s and turns into the finish.
        TestGame.Wait(4.1f);
        Assert.True(Is(enemy, S.THROW_FINISH));
        Assert.Empty(TestGame.Errors);
    }

    // お札(光は使う時まで消えている)
    static OfudaController Ofuda()
    {
        // The talisman object needs a MeshRenderer, and so does its burn-out object.
        var obj = Prefab.Object("Ofuda");
        obj.AddComponent<MeshRenderer>();
        var ofuda = Prefab.Add<OfudaController>(obj);
        Prefab.Get<GameObject>(ofuda, "m_burnOutObj").AddComponent<MeshRenderer>();
        var light = Prefab.Get<Light>(ofuda, "m_light");
        // The light gets the HD render pipeline's additional light data before being deactivated.
        light.gameObject.AddComponent<UnityEngine.Rendering.HighDefinition.HDAdditionalLightData>();
        light.gameObject.SetActive(false);
        Volume(ofuda, "m_volume");
        // Set takes alternating member names and values.
        Set(ofuda, "m_baseLightIntensity", 10f, "m_lightMultiplierPeriod", 1f, "m_meshEffectFadeTime", 0.5f);
        return ofuda;
    }

    // 追われて隠れるところを見られると隠れ場所を開けに来る(隠れ失敗)
    [Fact]
    public void EnemyThatSawThePlayerHideGoesToTheHidingPlace()
    {
        PlayerControl player = null;
        AIEnemy enemy = null;
        GameObject closet = null;
        ActorScene.Boot(() =>
        {
            player = Player(Vector3.zero);
            enemy = Enemy(new Vector3(0f, 0f, 20f));
            // A closet two units to the side, with marker children. hide_found_pos sits one unit
            // in front of it in local space.
            closet = Prefab.Object("Closet");
            closet.transform.position = new Vector3(2f, 0f, 0f);
            Prefab.Object("hide_found_pos", closet.transform).transform.localPosition = new Vector3(0f, 0f, 1f);
            Prefab.Object("hide_research_pos", closet.transform);
            Prefab.Object("Event", closet.transform);
        });
        // Placed six units ahead and facing the player, the enemy sees them at once and starts
        // pursuing.
        enemy.transform.SetPositionAndRotation(new Vector3(0f, 0f, 6f), Quaternion.Euler(0f, 180f, 0f));
        enemy.SendMessage("ForceSetEnabled", true);
        Assert.True(FrameDriver.RunUntil(() => Is(enemy, S.CHASE_RUN) || Is(enemy, S.WALK_FRONT), 300));

        // Switch 17 is turned on before the hide message; the hide message then sets switch 18.
        PlayerData.Instance.m_switches[17] = true;
        enemy.SendMessage("MesBeginPlayerHide", closet);
        Assert.True(PlayerData.Instance.m_switches[18]);
        TestGame.Wait(0.1f);
        // The enemy saw the hide, so it switches to HIDE_FOUND and counts one failed hide.
        Assert.True(Is(enemy, S.HIDE_FOUND));
        Assert.Equal(1, TemporaryData.Instance.m_hideFailCount);
        Vector3 found = closet.transform.Find("hide_found_pos").position;
        // The enemy walks to within 0.3 units of the found position.
        Assert.True(FrameDriver.RunUntil(() => Vector3.Distance(enemy.transform.position, found) < 0.3f, 300));
        Assert.Empty(TestGame.Errors);
    }

    // 徘徊トリガーに入ると、遅れて敵の行き先が変わり、クールタイムの後にまた入れる
    [Fact]
    public void PatrolTriggerRedirectsTheEnemyAfterItsDelay()
    {
        PlayerControl player = null;
        AIEnemy enemy = null;
        PatrolTrigger trigger = null;
        ActorScene.Boot(() =>
        {
            player = Player(Vector3.zero);
            enemy = Enemy(new Vector3(0f, 0f, 20f));
            var obj = Prefab.Object("PatrolTrigger");
            obj.AddComponent<BoxCollider>();
            trigger = obj.AddComponent<PatrolTrigger>();
            // The trigger redirects to patrol point 1. Every probability is 1 and the delay range
            // is a fixed 0.5 s, so both the outcome and its timing are certain.
            Prefab.Set(trigger, "m_patrolPointId", 1);
            Prefab.Set(trigger, "m_probabilities", new[] { 1f, 1f, 1f, 1f });
            Prefab.Set(trigger, "m_delayTimeRange", new Vector2(0.5f, 0.5f));
            Prefab.Set(trigger, "m_coolTime", 1f);
        });
        enemy.SendMessage("ForceSetEnabled", true);
        // The enemy starts on patrol point 0.
        Assert.Equal(0, enemy.GetPatrolPointId());

        trigger.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        // Entering disables the trigger's collider, which blocks a second entry during the cool
        // time.
        Assert.False(trigger.GetComponent<Collider>().enabled);
        // The waits bracket the 0.5 s delay: the point is unchanged at 0.4 s and changed by 0.6 s.
        TestGame.Wait(0.4f);
        Assert.Equal(0, enemy.GetPatrolPointId());
        TestGame.Wait(0.2f);
        Assert.Equal(1, enemy.GetPatrolPointId());
        // By 1.7 s the 1 s cool time has run out and the collider is back on.
        TestGame.Wait(1.1f);
        Assert.True(trigger.GetComponent<Collider>().enabled);
        Assert.Empty(TestGame.Errors);
    }

    /// <summary>
    /// Walks the boss fight in order: start, charge at the stake, stake break, rope pull and
    /// release, and the all-stakes-down back-off.
    /// </summary>
    [Fact]
    public void BossChargesTheStakeByThePlayerAndBacksOffWhenAllStakesAreDown()
    {
        PlayerControl player = null;
        AIEnemyBoss boss = null;
        PileController pile = null;
        PileControllerComplete complete = null;
        ActorScene.Boot(() =>
        {
            player = Player(Vector3.zero);
            // The boss starts 15 units ahead. The stake stands three units to the side and sets
            // switch 480 when broken.
            boss = Boss(new Vector3(0f, 0f, 15f), out var rope);
            pile = Pile(new Vector3(3f, 0f, 0f), boss, rope, 480);
            complete = Prefab.Add<PileControllerComplete>(Prefab.Object("PileComplete"));
            Prefab.Set(complete, "m_hangRopeController", rope);
        });
        // This local Is shadows the static ActorScene.Is used in the other tests, and compares
        // against the boss's own state table.
        bool Is(AIEnemyBoss.EState state) => boss.m_fsmBehavior.GetCurrentState() == boss.m_states[(int)state];
        Assert.True(Is(AIEnemyBoss.EState.HIDE));

        // 戦闘開始、叫んでから杭のそばのプレイヤーへ突進
        PlayerData.Instance.m_switches[473] = true;
        // Turning on switch 473 moves the boss from HIDE to EVENT_IDLE_NO_SAVE.
        TestGame.Wait(0.1f);
        Assert.True(Is(AIEnemyBoss.EState.EVENT_IDLE_NO_SAVE));
        // The stake's trigger records where the player stands before EventMode 1 starts the fight.
        pile.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        boss.SendMessage("EventMode", (object)1);
        Assert.True(Is(AIEnemyBoss.EState.CONTACT));
        Assert.True(PlayerData.Instance.m_switches[1]);
        Assert.True(FrameDriver.RunUntil(() => Is(AIEnemyBoss.EState.IMPACT_ATTACK), 300));
        TestGame.Wait(1f);
        // With height flattened, the boss's heading is within 5° of the stake, not the player, and
        // it has moved in from z = 15.
        Vector3 toPile = pile.transform.position - boss.transform.position;
        toPile.y = 0f;
        Assert.True(Vector3.Angle(boss.transform.forward, toPile) < 5f);     // プレイヤーではなく杭を狙う
        Assert.True(boss.transform.position.z < 15f);

        // 杭は難易度ごとの耐久値で壊れる
        pile.ApplyDamage();
        // Every m_lifeNum entry is 2, so the first hit leaves the stake standing and the second
        // breaks it.
        Assert.False(PlayerData.Instance.m_switches[480]);
        pile.ApplyDamage();
        Assert.True(PlayerData.Instance.m_switches[480]);
        // A broken stake drops its collider at once, and its object is inactive a second later.
        Assert.False(pile.GetComponent<Collider>().enabled);
        TestGame.Wait(1f);
        Assert.False(pile.gameObject.activeSelf);

        // 縄を引かれると後退し(音を消す)、放されると向かってくる
        PlayerData.Instance.m_switches[543] = true;
        // While switch 543 is on, the boss steps back with its AudioSource muted.
        Assert.True(FrameDriver.RunUntil(() => Is(AIEnemyBoss.EState.HANG_ROPE_BACK_STEP), 300));
        Assert.Equal(0f, boss.GetComponent<AudioSource>().volume);
        TestGame.Wait(3f);
        // Releasing the rope sends the boss forward again with full volume.
        PlayerData.Instance.m_switches[543] = false;
        TestGame.Wait(0.1f);
        Assert.True(Is(AIEnemyBoss.EState.WALK_FRONT));
        Assert.Equal(1f, boss.GetComponent<AudioSource>().volume);

        // 全ての杭が壊れると後退して咆哮、終わると再び向かってくる
        PlayerData.Instance.m_switches[474] = true;
        // Switch 474 starts the back step, which leads into the roar.
        Assert.True(FrameDriver.RunUntil(() => Is(AIEnemyBoss.EState.PILE_COMPLETE_BACK_STEP), 300));
        Assert.True(FrameDriver.RunUntil(() => Is(AIEnemyBoss.EState.PILE_COMPLETE_ROAR), 300));
        // The roar is left only after the camera-shake signal and switch 526 have both arrived.
        complete.CompleteCameraShake();                                    // タイムラインのシグナル
        PlayerData.Instance.m_switches[526] = true;
        TestGame.Wait(0.1f);
        Assert.False(Is(AIEnemyBoss.EState.PILE_COMPLETE_ROAR));
        Assert.Empty(TestGame.Errors);
    }

    /// <summary>The giant boss, hidden until the battle switch, with the hanging rope it is tied to.</summary>
    static AIEnemyBoss Boss(Vector3 position, out HangRopeController rope)
    {
        // Body and Common are helpers from the static ActorScene import.
        var boss = Body("Boss", position, out var triggers);
        boss.AddComponent<AudioSource>();                                   // ボス自身の音
        rope = Prefab.Add<HangRopeController>(Prefab.Object("HangRope"));
        var ai = Prefab.Add<AIEnemyBoss>(boss);
        Common(ai, triggers);
        // The impact attack interval holds four 30 s ranges.
        Set(ai, "m_hangRopeController", rope, "m_impactAttackVoicePlayDataList", Voices(), "m_voiceBreathIdlePlayDatList", new[] { new AudioRandomPlayDataRange() },
            "m_impactAttackInterval", new[] { new Vector2(30f, 30f), new Vector2(30f, 30f), new Vector2(30f, 30f), new Vector2(30f, 30f) },
            "m_impactAttackSpeed", 4f, "m_impactAttackRotateSpeed", 10f, "m_impactAttackBrakeDistance", 1f, "m_backStepRotateSpeed", 5f);
        // アニメーションカーブが動かすパラメータ
        boss.GetComponent<Animator>().SetFloat("SpeedRatio", 1f);
        boss.GetComponent<Animator>().SetFloat("RotateRatio", 1f);
        boss.GetComponent<Animator>().SetStateTag("IdleBattle", "Idle");     // 待機ステートのタグ
        return ai;
    }

    /// <summary>A stake the boss is tied to by the rope: its trigger tells the boss where the player stands.</summary>
    static PileController Pile(Vector3 position, AIEnemyBoss boss, HangRopeController rope, int brokenSwitchId)
    {
        // The sphere collider is the stake's trigger. The pivot's Rigidbody is what
        // m_transformInitList resets to PivotInit.
        var obj = Prefab.Object("Pile");
        obj.transform.position = position;
        obj.AddComponent<SphereCollider>();
        var pivot = Prefab.Object("Pivot", obj.transform);
        pivot.AddComponent<Rigidbody>();
        var pile = Prefab.Add<PileController>(obj);
        var nsEvent = Prefab.Object("PileEvent", obj.transform).AddComponent<NS_Event>();
        // The stake's event has no pages.
        nsEvent.eventPages = new EventPage[0];
        Set(pile, "m_aiEnemyBoss", boss, "m_hangRopeController", rope, "m_event", nsEvent, "m_brokenSwitchId", brokenSwitchId, "m_lifeNum", new[] { 2, 2, 2, 2 },
            "m_transformInitList", new[] { new PileController.PivotPair { m_pivotTransform = pivot.transform, m_pivotInitTransform = Prefab.Object("PivotInit", obj.transform).transform } },
            "m_initTransitTime", 0.2f, "m_initFixedUpdaterLifeTime", 0.5f, "m_disableKinematicWaitTime", 0.2f,
            "m_disableFixedUpdaterWaitTimeBroken", 0.5f, "m_disableFixedUpdaterWaitTimeDamage", 0.5f, "m_shakeDuration", 0.3f);
        return pile;
    }

    /// <summary>
    /// Height is zeroed so the warped player stays on the ground, whatever height the enemy's
    /// position carries.
    /// </summary>
    static void Warp(PlayerControl player, Vector3 position)
    {
        position.y = 0f;
        player.transform.position = position;
    }
}
