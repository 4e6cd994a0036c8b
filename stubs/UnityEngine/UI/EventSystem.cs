// Stand-in for Unity's UnityEngine.EventSystems (uGUI): the EventSystem keeps the selected object and sends
// select/deselect/move/submit/cancel events to the components of a GameObject that implement the handler interfaces.
// StandaloneInputModule reads the UI actions from Rewired's player 0 (as Rewired's input module does), so its maps decide.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public enum MoveDirection { Left, Up, Right, Down, None }

    /// <summary>
    /// Carries nothing here. Unity's BaseEventData takes the EventSystem in its constructor and has
    /// used, Use() and selectedObject.
    /// </summary>
    public class BaseEventData
    {
    }

    public class AxisEventData : BaseEventData
    {
        public MoveDirection moveDir { get; set; } = MoveDirection.None;
    }

    public interface IEventSystemHandler { }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<ISelectHandler> selectHandler { get; } = (h, e) => h.OnSelect(e);
        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, e) => h.OnDeselect(e);
        public static EventFunction<IMoveHandler> moveHandler { get; } = (h, e) => h.OnMove((AxisEventData)e);
        public static EventFunction<ISubmitHandler> submitHandler { get; } = (h, e) => h.OnSubmit(e);
        public static EventFunction<ICancelHandler> cancelHandler { get; } = (h, e) => h.OnCancel(e);

        // Calls the function on every component of the (active) GameObject that implements T and is enabled.
        // Returns true if at least one handler was called.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            var handlers = new List<T>();
            foreach (Component c in target.GetComponents<Component>())
            {
                if (c == null || !(c is T)) continue;
                Behaviour b = c as Behaviour;
                if (b != null && !b.isActiveAndEnabled) continue;
                handlers.Add((T)(object)c);
            }
            // An exception thrown by a handler is not caught here, so the handlers after it are
            // not called. Unity's ExecuteEvents logs each handler's exception and goes on to the
            // next handler.
            foreach (T h in handlers) functor(h, eventData);
            return handlers.Count > 0;
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;

        private GameObject m_CurrentSelected;
        private bool m_SelectionGuard;

        // Unity keeps a list of enabled EventSystems and current is the first; here: the last one enabled,
        // else any active one in the scene.
        public static EventSystem current
        {
            get
            {
                if (s_Current == null || !s_Current.isActiveAndEnabled)
                    s_Current = Object.FindObjectOfType<EventSystem>();
                return s_Current;
            }
        }

        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }
        public bool alreadySelecting { get { return m_SelectionGuard; } }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            BaseEventData pointer = new BaseEventData();
            try
            {
                if ((object)selected == (object)m_CurrentSelected) return;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally { m_SelectionGuard = false; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_Current = this;
        }

        protected override void OnDisable()
        {
            if (s_Current == this) s_Current = null;
            base.OnDisable();
        }

        // Frame hook (EventSystem.Update in Unity): the first enabled input module on this object processes input.
        internal override void EngineUpdate()
        {
            if (current != this) return;
            // Unity's EventSystem.Update also calls UpdateModule on every module and switches
            // modules through ShouldActivateModule. Here only the first enabled module runs.
            foreach (BaseInputModule m in GetComponents<BaseInputModule>())
            {
                if (m != null && m.isActiveAndEnabled) { m.Process(); break; }
            }
        }
    }

    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem { get { return GetComponent<EventSystem>(); } }

        public abstract void Process();

        protected static MoveDirection DetermineMoveDirection(float x, float y, float deadZone)
        {
            if (x * x + y * y < deadZone * deadZone) return MoveDirection.None;
            if (Mathf.Abs(x) > Mathf.Abs(y)) return x > 0 ? MoveDirection.Right : MoveDirection.Left;
            return y > 0 ? MoveDirection.Up : MoveDirection.Down;
        }
    }

    // Unity's StandaloneInputModule, reading the actions by name from Rewired's player 0 (Rewired's UI input module uses
    // the game's UI actions, hence these names). Keyboard/mouse pointer events are not simulated.
    public class StandaloneInputModule : BaseInputModule
    {
        private const string HorizontalAxis = "UIHorizontal";
        private const string VerticalAxis = "UIVertical";
        private const string SubmitButton = "UISubmit";
        private const string CancelButton = "UICancel";
        private const float InputActionsPerSecond = 10f;
        private const float RepeatDelay = 0.5f;

        private float m_PrevActionTime = float.NegativeInfinity;
        private Vector2 m_LastMoveVector;
        private int m_ConsecutiveMoveCount;

        private static bool ButtonDown(string action)
        {
            Rewired.Player player = Rewired.ReInput.players.GetPlayer(0);
            return player.GetButtonDown(action) || player.GetNegativeButtonDown(action);
        }

        private static float Axis(string action)
        {
            return Rewired.ReInput.players.GetPlayer(0).GetAxis(action);
        }

        public override void Process()
        {
            EventSystem es = eventSystem;
            if (es == null) return;
            // Move, then submit and cancel, are all checked every frame here. Unity's module first
            // sends an update event to the selected object, and sends move and then submit or
            // cancel only while the earlier events stay unused.
            SendMoveEventToSelectedObject(es);
            SendSubmitEventToSelectedObject(es);
        }

        private void SendSubmitEventToSelectedObject(EventSystem es)
        {
            if (es.currentSelectedGameObject == null) return;
            var data = new BaseEventData();
            if (ButtonDown(SubmitButton)) ExecuteEvents.Execute(es.currentSelectedGameObject, data, ExecuteEvents.submitHandler);
            if (ButtonDown(CancelButton)) ExecuteEvents.Execute(es.currentSelectedGameObject, data, ExecuteEvents.cancelHandler);
        }

        private void SendMoveEventToSelectedObject(EventSystem es)
        {
            float time = Time.unscaledTime;
            Vector2 movement = new Vector2(Axis(HorizontalAxis), Axis(VerticalAxis));
            bool pressedNow = false;
            if (ButtonDown(HorizontalAxis)) { movement.x = movement.x < 0 ? -1f : 1f; pressedNow = true; }
            if (ButtonDown(VerticalAxis)) { movement.y = movement.y < 0 ? -1f : 1f; pressedNow = true; }
            if (Mathf.Approximately(movement.x, 0f) && Mathf.Approximately(movement.y, 0f))
            {
                m_ConsecutiveMoveCount = 0;
                return;
            }
            // A fresh press always moves (so scripted presses a few frames apart all count); a held axis repeats
            // after RepeatDelay, then InputActionsPerSecond times a second, as in Unity.
            bool similarDir = Vector2.Dot(movement, m_LastMoveVector) > 0;
            if (!pressedNow)
            {
                if (similarDir && m_ConsecutiveMoveCount == 1)
                {
                    if (time <= m_PrevActionTime + RepeatDelay) return;
                }
                else if (time <= m_PrevActionTime + 1f / InputActionsPerSecond)
                {
                    return;
                }
            }
            var axisEventData = new AxisEventData();
            axisEventData.moveDir = DetermineMoveDirection(movement.x, movement.y, 0.6f);
            if (axisEventData.moveDir == MoveDirection.None)
            {
                m_ConsecutiveMoveCount = 0;
                return;
            }
            ExecuteEvents.Execute(es.currentSelectedGameObject, axisEventData, ExecuteEvents.moveHandler);
            if (!similarDir) m_ConsecutiveMoveCount = 0;
            m_ConsecutiveMoveCount++;
            m_PrevActionTime = time;
            m_LastMoveVector = movement;
        }
    }
}
