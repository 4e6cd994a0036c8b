/*
 * States wrap a handler delegate and are compared by reference. TinyFsmBehavior holds the current
 * state and sends ENTER either on ChangeState or lazily on the first Dispatch after SetUp. It
 * sends EXIT when leaving a state or on ShutDown, and UPDATE with Time.deltaTime every frame. A
 * handler returns the next state to move to, or End() or itself to stay. Nothing runs until SetUp
 * has given an initial state.
 */
using UnityEngine;

// ステートマシンのシグナル(ユーザーイベントは各クラスで100以降を使う)
public static class TinyFsmSignal
{
	public const int ENTER = 1;

	public const int EXIT = 2;

	public const int UPDATE = 3;

	// 以下はステートマシンからは送られない
	public const int STOP = 4;

	public const int FIXED_UPDATE = 5;

	public const int INITIALIZE = 6;
}

// ステートマシンのイベント
public class TinyFsmEvent
{
	public int Signal { get; private set; }

	public float GetDeltaTime { get; private set; }

	public TinyFsmEvent(int signal, float deltaTime = 0f)
	{
		Signal = signal;
		GetDeltaTime = deltaTime;
	}

	// ユーザーイベントの作成
	public static TinyFsmEvent CreateUserEvent(int signal)
	{
		return new TinyFsmEvent(signal);
	}
}

// ステート(ステート関数を持つ。参照で比較する)
public class TinyFsmState
{
	public delegate TinyFsmState Handler(TinyFsmEvent fsmEvent);

	/// <summary>
	/// Single shared sentinel; callers must compare against End() by reference.
	/// </summary>
	private static readonly TinyFsmState s_end = new TinyFsmState(null);

	private Handler m_handler;

	public TinyFsmState(Handler handler)
	{
		m_handler = handler;
	}

	// 遷移なし
	public static TinyFsmState End()
	{
		return s_end;
	}

	public Handler GetDelegate()
	{
		return m_handler;
	}

	public TinyFsmState Invoke(TinyFsmEvent fsmEvent)
	{
		if (m_handler == null)
		{
			// A null handler behaves as "stay", so the sentinel itself can be invoked safely.
			return s_end;
		}
		return m_handler(fsmEvent);
	}
}

// ステートマシン本体
public class TinyFsmBehavior : MonoBehaviour
{
	public class Description
	{
		public TinyFsmState m_initState;

		public Description(MonoBehaviour owner)
		{
		}
	}

	private TinyFsmState m_currentState;

	// 現在のステートにENTERを送ったか
	private bool m_entered;

	public void SetUp(Description desc)
	{
		m_currentState = desc.m_initState;
		// ENTER is deferred until the first Dispatch, normally the next Update.
		m_entered = false;
	}

	// 終了時は現在のステートにEXITを送る
	public void ShutDown()
	{
		TinyFsmState state = m_currentState;
		bool entered = m_entered;
		// Cleared before EXIT, so a Dispatch made from the EXIT handler does nothing and the
		// returned state is ignored.
		m_currentState = null;
		m_entered = false;
		if (state != null && entered)
		{
			state.Invoke(new TinyFsmEvent(TinyFsmSignal.EXIT));
		}
	}

	public TinyFsmState GetCurrentState()
	{
		return m_currentState;
	}

	// 旧ステートにEXIT、新ステートにENTERを送る
	public void ChangeState(TinyFsmState nextState)
	{
		// Null and End are ignored, but passing the current state exits and re-enters it.
		if (nextState == null || nextState == TinyFsmState.End())
		{
			return;
		}
		if (m_currentState != null && m_entered)
		{
			// Cleared before EXIT so a nested ChangeState from the EXIT handler cannot send EXIT a
			// second time.
			m_entered = false;
			m_currentState.Invoke(new TinyFsmEvent(TinyFsmSignal.EXIT));
		}
		m_currentState = nextState;
		m_entered = true;
		_Send(new TinyFsmEvent(TinyFsmSignal.ENTER));
	}

	public void Dispatch(TinyFsmEvent fsmEvent)
	{
		if (m_currentState == null)
		{
			return;
		}
		if (!m_entered)
		{
			m_entered = true;
			_Send(new TinyFsmEvent(TinyFsmSignal.ENTER));
		}
		_Send(fsmEvent);
	}

	// ステート関数が次のステートを返したら遷移する
	private void _Send(TinyFsmEvent fsmEvent)
	{
		TinyFsmState state = m_currentState;
		if (state == null)
		{
			return;
		}
		TinyFsmState next = state.Invoke(fsmEvent);
		// If the handler already called ChangeState itself, m_currentState differs from state and
		// its return value is ignored, avoiding a second transition.
		if (next != null && next != TinyFsmState.End() && next != state && m_currentState == state)
		{
			// An ENTER handler that returns another state chains straight into that state through
			// this recursion.
			ChangeState(next);
		}
	}

	private void Update()
	{
		Dispatch(new TinyFsmEvent(TinyFsmSignal.UPDATE, Time.deltaTime));
	}
}
