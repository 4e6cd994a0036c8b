/*
 * Exercises PlayerControl in an ActorScene by holding and pressing input actions over simulated
 * time, then checking move state, position, stamina, health, items and switches. The long first
 * test runs in a single scene, so each step starts from the state the previous step left behind,
 * including position, stamina, health and the items given at the start. The other tests cover the
 * stamina threshold, damage scaled by difficulty, and the rules for health recovery and death.
 */
using Host;
using UnityEngine;
using Xunit;
using static ActorScene;
using Move = PlayerControl.GroundMoveState;

// J14: player — walk, run, crouch, stamina, health, damage, death, recovery, flashlight, open menu, act on an event.
public class PlayerTests
{
    [Fact]
    public void PlayerWalksRunsCrouchesLightsRecoversActsAndOpensTheMenu()
    {
        PlayerControl player = null;
        NS_Event nsEvent = null;
        ActorScene.Boot(() =>
        {
            player = ActorScene.Player(Vector3.zero);
            // 調べると スイッチ300 をオンにするイベント
            nsEvent = EventBuilder.Event("Event", new Vector3(0f, 1f, 6f), EventTrigger.Action, EventBuilder.Switch(300));
        });
        // Item 2 is used up by the Recovery press further down, which then checks that none is
        // left.
        PlayerData.Instance.GetItem(2, 1);   // 回復薬
        PlayerData.Instance.GetItem(5, 1);   // 懐中電灯

        Hold(0.5f, "MoveVertical");
        Assert.Equal(Move.WALK, player.GetGroundMoveState());
        // walked is the distance covered by the 0.5 s walk, and the 0.5 s run that follows must
        // cover more than that.
        float walked = player.transform.position.z;
        Assert.True(walked > 0.3f);
        var grass = Prefab.Add<FootstepTrigger>(Prefab.Object("Grass"));             // 草地に入ると足音が変わる
        Set(grass, "m_enterId", DataTable.FootstepType.Grass);
        // The trigger message is sent directly, so the footstep id changes without any physics
        // overlap.
        grass.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        Assert.Equal((int)DataTable.FootstepType.Grass, player.GetComponent<FootstepPlayer>().GetFootstepId());
        Hold(0.5f, "MoveVertical", "Run");
        Assert.Equal(Move.RUN, player.GetGroundMoveState());
        Assert.True(player.transform.position.z - walked > walked);     // 走りは歩きより速い
        Assert.True(PlayerData.Instance.m_stamina < GameData.Instance.m_maxStamina);
        OptionData.Instance.m_cameraShakeStrength = 5;                  // カメラの揺れを弱めても
        OptionData.Instance.ApplyOptionData();
        Hold(0.5f, "Crouch");
        Assert.True(player.IsCrouch());
        Assert.Equal(0.8f, player.transform.Find("graphic/Head").localPosition.y, 3);   // しゃがんだ頭の高さはそのまま
        Assert.Equal(Move.CROUCH_IDLE, player.GetGroundMoveState());
        // Once the hold is over and 0.5 s pass, the player is no longer crouching.
        TestGame.Wait(0.5f);
        Assert.False(player.IsCrouch());

        TestGame.Press("FlashLight");
        var flashLight = player.GetFlashLightController();
        Assert.NotNull(flashLight);
        // Turning the light on sets switch 16 as well as enabling the Light.
        Assert.True(PlayerData.Instance.m_switches[16]);
        Assert.True(flashLight.GetComponentInChildren<Light>().enabled);

        // 50 damage takes health to 50, which implies a start of 100 and, as the difficulty test
        // confirms, no scaling at NORMAL.
        player.ApplyDamage(50f, Vector3.back);
        Assert.Equal(50f, PlayerData.Instance.m_health);
        TestGame.Press("Recovery");
        // The press sets the recovery status and uses up the item at once. Health only comes back
        // after the AniRecovery animation event is sent and 1.5 s pass.
        Assert.Equal(1, player.GetRecoveryStatus());
        Assert.False(PlayerData.Instance.HaveItem(2));
        Object.FindObjectOfType<PillsController>().SendMessage("AniRecovery");  // アニメーションイベント
        TestGame.Wait(1.5f);
        Assert.True(PlayerData.Instance.IsFullHealth());

        // 調べる
        player.transform.Find("graphic/Head/ActionTrigger").SendMessage("OnTriggerEnter", nsEvent.GetComponent<Collider>());
        TestGame.Wait(0.1f);
        TestGame.Press("Action");
        Assert.True(PlayerData.Instance.m_switches[300]);
        var rig = Object.FindObjectOfType<MainCameraControl>();        // 振り向く速さはオプションの感度
        Hold(0.25f, "CameraHorizontal");
        float turned = rig.m_rotY;
        // Raising mouse sensitivity to 40 must make the same 0.25 s hold turn the camera further
        // than the first hold did.
        OptionData.Instance.m_cameraSensitivityMouse = 40;
        Hold(0.25f, "CameraHorizontal");
        Assert.True(turned > 0f && rig.m_rotY - turned > turned);

        Assert.Empty(TestGame.Errors);

        // メニュー(マップ)を開く。中身の組み立ては UIMenu の仕事(J18)
        TestGame.Press("Map");
        // Opening the menu sets m_isMenu and takes control away from the player.
        Assert.True(UIMenu.Instance.IsShowing);
        Assert.True(TemporaryData.Instance.m_isMenu);
        Assert.False(TemporaryData.Instance.IsPlayerControllable());
    }

    // スタミナが尽きると疲労し、しきい値まで回復するまで走れない。しきい値を越えると全快する
    [Fact]
    public void ExhaustedPlayerWalksUntilStaminaPassesTheThresholdThenItRefills()
    {
        PlayerControl player = null;
        ActorScene.Boot(() => player = ActorScene.Player(Vector3.zero));

        // Three seconds of running brings stamina below the threshold and forces TIRED_WALK.
        // Holding Run for 1.5 s more keeps it there.
        Hold(3f, "MoveVertical", "Run");
        Assert.Equal(Move.TIRED_WALK, player.GetGroundMoveState());
        Assert.True(PlayerData.Instance.m_stamina < GameData.Instance.m_staminaThreshold);
        Hold(1.5f, "MoveVertical", "Run");
        Assert.Equal(Move.TIRED_WALK, player.GetGroundMoveState());
        // After 1.5 s of rest stamina is full, so the short Run hold that follows is a real run
        // again.
        TestGame.Wait(1.5f);
        Assert.True(PlayerData.Instance.IsFullStamina());
        Hold(0.2f, "MoveVertical", "Run");
        Assert.Equal(Move.RUN, player.GetGroundMoveState());
        Assert.Empty(TestGame.Errors);
    }

    // 同じ攻撃でも難易度の係数でダメージが変わる(ハードはノーマルより痛い)
    [Fact]
    public void TheDifficultyScalesTheDamageOfTheSameHit()
    {
        PlayerControl player = null;
        ActorScene.Boot(() => player = ActorScene.Player(Vector3.zero));
        // Hit resets health to 100 before each hit, so the value it returns is that hit's damage
        // alone.
        float Hit(PlayerData.Difficulty difficulty)
        {
            PlayerData.Instance.m_difficulty = difficulty;
            PlayerData.Instance.m_health = 100f;
            player.ApplyDamage(20f, Vector3.back);
            return 100f - PlayerData.Instance.m_health;
        }
        // NORMAL applies 20 unchanged. HARD is only checked to be larger, not by how much.
        Assert.Equal(20f, Hit(PlayerData.Difficulty.NORMAL));
        Assert.True(Hit(PlayerData.Difficulty.HARD) > 20f);
        Assert.Empty(TestGame.Errors);
    }

    // 体力は次のしきい値までしか自然回復しない。通常以下の難易度では一撃死せず 1 残り、次で死亡してゲームオーバー
    [Fact]
    public void HealthRecoversToTheNextThresholdAndTheLastHitKills()
    {
        PlayerControl player = null;
        ActorScene.Boot(() => player = ActorScene.Player(Vector3.zero));

        player.ApplyDamage(50f, Vector3.back);
        // From 50, two seconds of natural recovery reach 60 and go no further.
        TestGame.Wait(2f);
        Assert.Equal(60f, PlayerData.Instance.m_health, 3);

        // At 60 health a hit of 100 leaves 1 instead of killing. The second hit of 100 kills, and
        // 0.1 s later the death state is set.
        player.ApplyDamage(100f, Vector3.back);
        Assert.Equal(1f, PlayerData.Instance.m_health);
        Assert.False(player.IsDead());
        player.ApplyDamage(100f, Vector3.back);
        TestGame.Wait(0.1f);
        Assert.True(player.IsDead());
        Assert.False(TemporaryData.Instance.IsPlayerControllable());
        var head = GameObject.FindWithTag("PlayerCameraTarget").transform;
        // After death the camera target sits at the head of the spawned DeadDoll clone.
        Assert.Equal(GameObject.Find("DeadDoll(Clone)").transform.Find("Head").position, head.position);
        Assert.Empty(TestGame.Errors);
    }
}
