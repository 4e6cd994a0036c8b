// Stand-in for Rewired's Controller, Keyboard and Joystick (the devices a Player owns).
using System;

namespace Rewired
{
    public class Controller
    {
        public int id { get; }
        public ControllerType type { get; }

        internal Controller(int id, ControllerType type)
        {
            this.id = id;
            this.type = type;
        }
    }

    public class Keyboard : Controller
    {
        internal Keyboard() : base(0, ControllerType.Keyboard) { }
    }

    public class Joystick : Controller
    {
        public Guid hardwareTypeGuid { get; }

        internal Joystick(int id, Guid hardwareTypeGuid) : base(id, ControllerType.Joystick)
        {
            this.hardwareTypeGuid = hardwareTypeGuid;
        }
    }
}
