/*
 * Plays through the animal behaviours in one scene. The player runs into a chicken until it dies,
 * which records a switch and its position. A crow idles. An egg item turns into the chick item
 * after a wait. The chick appears beside the player and follows, and once the player is far away
 * it leaves the scene and shows up riding the enemy. Chicken and Chick assemble the two prefabs by
 * hand, with the components and private fields the AI reads. State and Name turn FSM and Animator
 * state back into values the asserts can compare.
 */
using DataTable;
using Host;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using static ActorScene;

// J17: animals — a chicken kicked by the running player and dying, a crow idling, an egg hatching into a chick that
// follows the player and then rides the enemy.
public class AnimalTests
{
    /// <summary>
    /// Builds the chicken with health 2, so the first kick should leave it damaged and the second
    /// should kill it.
    /// </summary>
    static AIChicken Chicken()
    {
        var obj = Prefab.Object("Chicken", null, "Chicken");
        obj.AddComponent<SphereCollider>();
        obj.AddComponent<CharacterController>();
        var animator = obj.AddComponent<Animator>();
        // The exit transitions let Damage fall back to Idle1 and let Dead settle into DeadEnd once
        // each clip has run.
        animator.AddExitTransition("Damage", "Idle1");
        animator.AddExitTransition("Dead", "DeadEnd");
        var chicken = Prefab.Add<AIChicken>(obj);
        Prefab.Set(chicken, "m_calls", new[] { new AudioPlayDataRange() });
        Prefab.Set(chicken, "m_kickCalls", new[] { new AudioPlayDataRange() });
        Prefab.Set(chicken, "m_health", 2);
        Prefab.Set(chicken, "m_deadSwitchId", 481);
        Prefab.Set(chicken, "m_deadVariableId", 30);
        Prefab.Set(chicken, "m_damageBlowPower", 3f);
        Prefab.Set(chicken, "m_idleTime", new Vector2(5f, 5f));
        Prefab.Set(chicken, "m_callsInterval", new Vector2(1f, 2f));
        return chicken;
    }

    static AIChick Chick()
    {
        var obj = Prefab.Object("Chick");
        obj.AddComponent<CharacterController>();
        obj.AddComponent<NavMeshAgent>();
        Prefab.Add<NpcUtility>(obj);
        var graphic = Prefab.Object("Graphic", obj.transform);
        graphic.AddComponent<Animator>();
        var chick = Prefab.Add<AIChick>(obj);
        Prefab.Set(chick, "m_graphicObj", graphic);
        // The distances are squared: walking starts beyond 2 units and stops inside 1, running
        // starts beyond 5 units and stops inside 2.
        Prefab.Set(chick, "m_walkParam", new AIChick.MoveParam { m_beginSqrDist = 4f, m_endSqrDist = 1f, m_speed = 2f, m_rotateSpeed = 10f, m_acceleration = 10f });
        Prefab.Set(chick, "m_runParam", new AIChick.MoveParam { m_beginSqrDist = 25f, m_endSqrDist = 4f, m_speed = 5f, m_rotateSpeed = 10f, m_acceleration = 10f });
        Prefab.Set(chick, "m_idleTime", new Vector2(2f, 2f));
        Prefab.Set(chick, "m_sleepInterval", 999f);
        Prefab.Set(chick, "m_callInterval", new Vector2(1f, 2f));
        Prefab.Set(chick, "m_hatchAudios", new[] { new AudioPlayData() });
        Prefab.Set(chick, "m_enemyRideTime", 1f);
        // A ride probability of 1 makes the move onto the enemy certain. The ride distance is
        // squared, so 400 means 20 units and the ride time is 1 second.
        Prefab.Set(chick, "m_enemyRideProbability", 1f);
        Prefab.Set(chick, "m_enemyRideSqrDistance", 400f);
        return chick;
    }

    [Fact]
    public void ChickenDiesOfKicksCrowIdlesEggHatchesAndTheChickFollowsThenRidesTheEnemy()
    {
        PlayerControl player = null;
        AIChicken chicken = null;
        AIChick chick = null;
        Animator crow = null;
        AIEnemy enemy = null;
        ActorScene.Boot(() =>
        {
            player = Player(Vector3.zero);
            chicken = Chicken();
            chicken.transform.position = new Vector3(0f, 0f, 10f);
            chick = Chick();
            var crowObj = Prefab.Object("Crow");
            crow = crowObj.AddComponent<Animator>();
            Prefab.Set(Prefab.Add<AICrow>(crowObj), "m_idleTime", new Vector2(0.5f, 0.5f));
            enemy = Enemy(new Vector3(0f, 0f, -40f));
            // The ride object is the enemy's own m_chickObj, given an Animator already in Idle, a
            // LookAtIK and an AIChickRide with a fixed 0.5 second animation interval.
            var ride = Prefab.Get<GameObject>(enemy, "m_chickObj");
            ride.AddComponent<Animator>().Play("Idle");
            ride.AddComponent<RootMotion.FinalIK.LookAtIK>();
            Prefab.Set(Prefab.Add<AIChickRide>(ride), "m_animInterval", new Vector2(0.5f, 0.5f));
        });

        // The crow's idle time is fixed at 0.5 seconds, so after 0.6 seconds it is expected in one
        // of its two idle states.
        TestGame.Wait(0.6f);
        Assert.True(crow.GetCurrentAnimatorStateInfo(0).IsName("Idle1") || crow.GetCurrentAnimatorStateInfo(0).IsName("Idle2"));

        // 走って鶏を2回蹴ると死に、死んだ位置が記録される
        for (int kick = 0; kick < 2; kick++)
        {
            // The kick only counts while the player is running, so each pass first holds Run and
            // then checks the move state before placing the chicken 0.5 units ahead.
            Hold(0.3f, "MoveVertical", "Run");
            Assert.Equal(PlayerControl.GroundMoveState.RUN, player.GetGroundMoveState());
            chicken.transform.position = player.transform.position + player.transform.forward * 0.5f;
            player.SendMessage("OnControllerColliderHit", new ControllerColliderHit(chicken.GetComponent<SphereCollider>()));
            Assert.Equal(kick == 0 ? AIChicken.EState.DAMAGE : AIChicken.EState.DEAD, State(chicken));
            // The 1.5 second wait lets the Damage or Dead clip reach its exit transition before
            // the next kick or the DEAD_END check.
            TestGame.Wait(1.5f);
        }
        Assert.Equal(AIChicken.EState.DEAD_END, State(chicken));
        Assert.True(PlayerData.Instance.m_switches[481]);
        // The test expects the chicken's z position stored in float variable 32.
        Assert.Equal(chicken.transform.position.z, PlayerData.Instance.m_variables_float[32]);

        // 卵を持つと孵化時間の後にひよこになる
        PlayerData.Instance.m_variables_float[21] = 1f;
        // Float variable 21 is set to 1 just before the egg (item 4) is taken. At 0.8 seconds the
        // egg is still held, and by 1.2 seconds it has been swapped for item 3.
        PlayerData.Instance.GetItem(4, 1);
        TestGame.Wait(0.8f);
        Assert.True(PlayerData.Instance.HaveItem(4));
        TestGame.Wait(0.4f);
        Assert.False(PlayerData.Instance.HaveItem(4));
        Assert.True(PlayerData.Instance.HaveItem(3));
        Assert.Equal((int)CMN.CHICK_VAR.CHICK_UNUSE, PlayerData.Instance.m_variables_int[6]);

        // 使うとプレイヤーの所に現れ、離れると付いてくる
        chick.SendMessage("Appear");
        // Appear is expected to place the chick exactly on the player.
        Assert.Equal(player.transform.position, chick.transform.position);
        Hold(2f, "MoveVertical");
        float followed = (chick.transform.position - player.transform.position).magnitude;
        // After 2 seconds of walking, the chick must have moved past z = 1 and still be within 3
        // units, so it follows without losing the player.
        Assert.True(chick.transform.position.z > 1f && followed < 3f);

        // 遠く離れたままだと敵の肩に乗る
        player.transform.position += new Vector3(0f, 0f, 30f);
        TestGame.Wait(1.5f);
        // This uses == instead of Assert.Null, because Unity's equality operator treats a
        // destroyed object as null while the raw reference is still set.
        Assert.True(chick == null);
        Assert.Equal((int)CMN.CHICK_VAR.CHILD_ON_ENEMY, PlayerData.Instance.m_variables_int[6]);
        // ForceSetEnabled wakes the enemy, which should bring its ride object up active.
        enemy.SendMessage("ForceSetEnabled", true);
        var rideChick = Prefab.Get<GameObject>(enemy, "m_chickObj");
        Assert.True(rideChick.activeSelf);
        TestGame.Wait(0.6f);
        Assert.StartsWith("IdleVariation", Name(rideChick.GetComponent<Animator>()));
        Assert.Empty(TestGame.Errors);
    }

    /// <summary>
    /// Casts the current state's position in m_states to EState, so the asserts rely on the array
    /// order matching the enum order. A state missing from the array would give -1.
    /// </summary>
    static AIChicken.EState State(AIChicken chicken)
        => (AIChicken.EState)System.Array.IndexOf(chicken.m_states, chicken.m_fsmBehavior.GetCurrentState());

    /// <summary>
    /// Looks for IdleVariation1 to IdleVariation6 on layer 0 and returns an empty string when none
    /// plays, so the StartsWith check fails.
    /// </summary>
    static string Name(Animator animator)
    {
        for (int i = 1; i < 7; i++)
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("IdleVariation" + i)) return "IdleVariation" + i;
        return "";
    }
}
