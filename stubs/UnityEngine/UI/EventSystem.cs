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

    public abstract class AbstractEventData
    {
        protected bool m_Used;
        public virtual void Reset() { m_Used = false; }
        public virtual bool used { get { return m_Used; } }
    }

    public class BaseEventData : AbstractEventData
    {
        private readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }

        public GameObject selectedObject
        {
            get { return m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null; }
            set { if (m_EventSystem != null) m_EventSystem.SetSelectedGameObject(value, this); }
        }
    }

    public class AxisEventData : BaseEventData
    {
        public MoveDirection moveDir { get; set; }
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { moveDir = MoveDirection.None; }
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
            foreach (T h in handlers) functor(h, eventData);
            return handlers.Count > 0;
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;

        [SerializeField] private GameObject m_FirstSelected;
        [SerializeField] private bool m_sendNavigationEvents = true;

        private GameObject m_CurrentSelected;
        private bool m_SelectionGuard;
        private BaseInputModule m_CurrentInputModule;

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
            set { s_Current = value; }
        }

        public GameObject firstSelectedGameObject { get { return m_FirstSelected; } set { m_FirstSelected = value; } }
        public bool sendNavigationEvents { get { return m_sendNavigationEvents; } set { m_sendNavigationEvents = value; } }
        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }
        public bool alreadySelecting { get { return m_SelectionGuard; } }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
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
            if (m_CurrentInputModule != null)
            {
                m_CurrentInputModule.DeactivateModule();
                m_CurrentInputModule = null;
            }
            if (s_Current == this) s_Current = null;
            base.OnDisable();
        }

        // Frame hook (EventSystem.Update in Unity): the first enabled input module on this object processes input.
        internal override void EngineUpdate()
        {
            if (current != this) return;
            BaseInputModule module = null;
            foreach (BaseInputModule m in GetComponents<BaseInputModule>())
            {
                if (m != null && m.isActiveAndEnabled) { module = m; break; }
            }
            if (module != m_CurrentInputModule)
            {
                if (m_CurrentInputModule != null) m_CurrentInputModule.DeactivateModule();
                m_CurrentInputModule = module;
                if (module != null) module.ActivateModule();
            }
            if (module != null) module.Process();
        }
    }

    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem { get { return GetComponent<EventSystem>(); } }

        public abstract void Process();

        public virtual void ActivateModule() { }
        public virtual void DeactivateModule() { }

        protected static MoveDirection DetermineMoveDirection(float x, float y, float deadZone)
        {
            if (x * x + y * y < deadZone * deadZone) return MoveDirection.None;
            if (Mathf.Abs(x) > Mathf.Abs(y)) return x > 0 ? MoveDirection.Right : MoveDirection.Left;
            return y > 0 ? MoveDirection.Up : MoveDirection.Down;
        }
    }

    // Unity's StandaloneInputModule, reading the actions by name from Rewired's player 0 (Rewired's UI input module uses
    // the game's UI actions, hence these defaults). Keyboard/mouse pointer events are not simulated.
    public class StandaloneInputModule : BaseInputModule
    {
        [SerializeField] private string m_HorizontalAxis = "UIHorizontal";
        [SerializeField] private string m_VerticalAxis = "UIVertical";
        [SerializeField] private string m_SubmitButton = "UISubmit";
        [SerializeField] private string m_CancelButton = "UICancel";
        [SerializeField] private float m_InputActionsPerSecond = 10f;
        [SerializeField] private float m_RepeatDelay = 0.5f;

        public string horizontalAxis { get { return m_HorizontalAxis; } set { m_HorizontalAxis = value; } }
        public string verticalAxis { get { return m_VerticalAxis; } set { m_VerticalAxis = value; } }
        public string submitButton { get { return m_SubmitButton; } set { m_SubmitButton = value; } }
        public string cancelButton { get { return m_CancelButton; } set { m_CancelButton = value; } }
        public float inputActionsPerSecond { get { return m_InputActionsPerSecond; } set { m_InputActionsPerSecond = value; } }
        public float repeatDelay { get { return m_RepeatDelay; } set { m_RepeatDelay = value; } }

        private float m_PrevActionTime = float.NegativeInfinity;
        private Vector2 m_LastMoveVector;
        private int m_ConsecutiveMoveCount;

        private static bool ButtonDown(string action)
        {
            Rewired.Player player = Rewired.ReInput.players.GetPlayer(0);
            return !string.IsNullOrEmpty(action) && (player.GetButtonDown(action) || player.GetNegativeButtonDown(action));
        }

        private static float Axis(string action)
        {
            return string.IsNullOrEmpty(action) ? 0f : Rewired.ReInput.players.GetPlayer(0).GetAxis(action);
        }

        public override void ActivateModule()
        {
            EventSystem es = eventSystem;
            if (es == null) return;
            GameObject toSelect = es.currentSelectedGameObject;
            if (toSelect == null) toSelect = es.firstSelectedGameObject;
            es.SetSelectedGameObject(toSelect, new BaseEventData(es));
        }

        public override void Process()
        {
            EventSystem es = eventSystem;
            if (es == null || !es.sendNavigationEvents) return;
            bool used = SendMoveEventToSelectedObject(es);
            if (!used) SendSubmitEventToSelectedObject(es);
        }

        private bool SendSubmitEventToSelectedObject(EventSystem es)
        {
            if (es.currentSelectedGameObject == null) return false;
            var data = new BaseEventData(es);
            if (ButtonDown(submitButton)) ExecuteEvents.Execute(es.currentSelectedGameObject, data, ExecuteEvents.submitHandler);
            if (ButtonDown(cancelButton)) ExecuteEvents.Execute(es.currentSelectedGameObject, data, ExecuteEvents.cancelHandler);
            return data.used;
        }

        private bool SendMoveEventToSelectedObject(EventSystem es)
        {
            float time = Time.unscaledTime;
            Vector2 movement = new Vector2(Axis(horizontalAxis), Axis(verticalAxis));
            bool pressedNow = false;
            if (ButtonDown(horizontalAxis)) { movement.x = movement.x < 0 ? -1f : 1f; pressedNow = true; }
            if (ButtonDown(verticalAxis)) { movement.y = movement.y < 0 ? -1f : 1f; pressedNow = true; }
            if (Mathf.Approximately(movement.x, 0f) && Mathf.Approximately(movement.y, 0f))
            {
                m_ConsecutiveMoveCount = 0;
                return false;
            }
            // A fresh press always moves (so scripted presses a few frames apart all count); a held axis repeats
            // after repeatDelay, then inputActionsPerSecond times a second, as in Unity.
            bool similarDir = Vector2.Dot(movement, m_LastMoveVector) > 0;
            if (!pressedNow)
            {
                if (similarDir && m_ConsecutiveMoveCount == 1)
                {
                    if (time <= m_PrevActionTime + repeatDelay) return false;
                }
                else if (time <= m_PrevActionTime + 1f / inputActionsPerSecond)
                {
                    return false;
                }
            }
            var axisEventData = new AxisEventData(es);
            axisEventData.moveDir = DetermineMoveDirection(movement.x, movement.y, 0.6f);
            if (axisEventData.moveDir == MoveDirection.None)
            {
                m_ConsecutiveMoveCount = 0;
                return false;
            }
            ExecuteEvents.Execute(es.currentSelectedGameObject, axisEventData, ExecuteEvents.moveHandler);
            if (!similarDir) m_ConsecutiveMoveCount = 0;
            m_ConsecutiveMoveCount++;
            m_PrevActionTime = time;
            m_LastMoveVector = movement;
            return axisEventData.used;
        }
    }
}
