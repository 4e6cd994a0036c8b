using Host;
using UnityEngine;
using Xunit;
using static ActorScene;
using S = AIEnemy.EState;

// J15: enemy — enters, patrols, notices by sound then sight, chases, attacks, is driven off by a talisman and leaves.
// J16: boss fight with rope and stakes.
public class EnemyTests
{
    [Fact]
    public void EnemyEntersPatrolsHearsSeesChasesAttacksAndFleesTheTalisman()
    {
        PlayerControl player = null;
        AIEnemy enemy = null;
        ActorScene.Boot(() =>
        {
            player = Player(Vector3.zero);
            var entrance = Prefab.Object("Entrance");
            entrance.transform.position = new Vector3(0f, 0f, 20f);
            enemy = Enemy(entrance.transform);
        });
        Assert.True(Is(enemy, S.INACTIVE));

        // 潜伏中に出現許可が出ると、入場間隔の後に入場(跳んで着地)
        enemy.SendMessage("ForceSetEnabled", false);
        Assert.True(Is(enemy, S.HIDE));
        PlayerData.Instance.m_switches[9] = true;
        TestGame.Wait(0.9f);
        Assert.True(Is(enemy, S.HIDE));
        TestGame.Wait(0.2f);
        Assert.True(Is(enemy, S.ENTER));
        enemy.SendMessage("AniJumpStart");                      // アニメーションイベント
        Assert.True(FrameDriver.RunUntil(() => Is(enemy, S.IDLE), 300));
        Assert.True(PlayerData.Instance.m_switches[15]);
        Assert.Equal(20f, enemy.transform.position.z, 2);

        // 徘徊
        Assert.True(FrameDriver.RunUntil(() => Is(enemy, S.PATROL), 600));
        Vector3 from = enemy.transform.position;
        TestGame.Wait(0.5f);
        Assert.True((enemy.transform.position - from).magnitude > 0.3f);

        // 遠い足音は聞こえない、背後の近い足音は聞こえる
        var footsteps = player.GetComponent<FootstepPlayer>();
        footsteps.PlayFootsteps();
        Assert.False(Is(enemy, S.SOUND_DETECT));
        Warp(player, enemy.transform.position - enemy.transform.forward * 3f);
        footsteps.PlayFootsteps();
        Assert.True(Is(enemy, S.SOUND_DETECT));
        Assert.True(PlayerData.Instance.m_switches[274]);

        // 正面で見つかって叫び、追いかけて攻撃
        Warp(player, enemy.transform.position + enemy.transform.forward * 3f);
        TestGame.Wait(0.1f);
        Assert.True(Is(enemy, S.CONTACT));
        Assert.True(PlayerData.Instance.m_switches[1]);
        Assert.False(PlayerData.Instance.m_switches[274]);                 // 音発見の EXIT の後に
        Assert.True(enemy.GetComponent<Animator>().applyRootMotion);       // 接触の ENTER が来た
        Assert.True(FrameDriver.RunUntil(() => Is(enemy, S.ATTACK) || Is(enemy, S.THROW_ATTACK), 600));
        enemy.SendMessage("AniEnableAttackTrigger", (object)0);
        var attack = enemy.transform.Find("AttackTrigger0").gameObject;
        attack.SendMessage("OnTriggerEnter", player.transform.Find("DamageTrigger").GetComponent<Collider>());
        Assert.True(PlayerData.Instance.m_health < GameData.Instance.m_maxHealth);

        // お札を嫌がって退き、退場する
        var ofuda = Prefab.Object("Ofuda");
        ofuda.transform.position = player.transform.position;
        enemy.SendMessage("MesReserveAvoidLight", ofuda);
        Assert.True(FrameDriver.RunUntil(() => Is(enemy, S.AVOID_LIGHT_WAIT), 600));
        enemy.SendMessage("MesBeginAvoidLight");
        Assert.True(Is(enemy, S.AVOID_LIGHT));
        float near = Vector3.Distance(enemy.transform.position, ofuda.transform.position);
        TestGame.Wait(0.5f);
        Assert.True(Vector3.Distance(enemy.transform.position, ofuda.transform.position) > near);
        enemy.SendMessage("MesEndAvoidLight");
        Assert.True(FrameDriver.RunUntil(() => Is(enemy, S.EXIT_RUN), 300));
        Assert.False(PlayerData.Instance.m_switches[1]);
        Assert.False(PlayerData.Instance.m_switches[15]);
        Assert.True(FrameDriver.RunUntil(() => Is(enemy, S.EXIT_JUMP), 900));
        enemy.SendMessage("AniJumpStart");
        Assert.True(FrameDriver.RunUntil(() => Is(enemy, S.HIDE), 120));
        Assert.Empty(Errors);
    }

    static void Warp(PlayerControl player, Vector3 position)
    {
        position.y = 0f;
        player.transform.position = position;
    }
}
