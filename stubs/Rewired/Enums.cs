// Stand-in for Rewired's enums and small value types (ControllerType, AxisRange, Pole, ControllerElementType,
// ControllerPollingInfo, ControllerStatusChangedEventArgs).
namespace Rewired
{
    public enum ControllerType { Keyboard = 0, Mouse = 1, Joystick = 2, Custom = 20 }

    public enum AxisRange { Full = 0, Positive = 1, Negative = 2 }

    public enum Pole { Positive = 0, Negative = 1 }

    public enum ControllerElementType { Axis = 0, Button = 1 }

    // What the InputMapper polled: handed to InputMapper.options.isElementAllowedCallback.
    public struct ControllerPollingInfo
    {
        public ControllerType controllerType { get; internal set; }
        public int elementIdentifierId { get; internal set; }
        public string elementIdentifierName { get; internal set; }
        public ControllerElementType elementType { get; internal set; }
        public Pole axisPole { get; internal set; }
    }

    public class ControllerStatusChangedEventArgs : System.EventArgs
    {
        public int controllerId { get; }
        public ControllerType controllerType { get; }

        public ControllerStatusChangedEventArgs(int controllerId, ControllerType controllerType)
        {
            this.controllerId = controllerId;
            this.controllerType = controllerType;
        }
    }
}
