// Stand-in for Rewired's Controller, Keyboard, Mouse and Joystick (the devices a Player owns).
using System;

namespace Rewired
{
    public class Controller
    {
        public int id { get; }
        public ControllerType type { get; }
        public string name { get; }

        internal Controller(int id, ControllerType type, string name)
        {
            this.id = id;
            this.type = type;
            this.name = name;
        }
    }

    public class Keyboard : Controller
    {
        internal Keyboard() : base(0, ControllerType.Keyboard, "Keyboard") { }
    }

    public class Mouse : Controller
    {
        internal Mouse() : base(0, ControllerType.Mouse, "Mouse") { }
    }

    public class Joystick : Controller
    {
        public Guid hardwareTypeGuid { get; }

        internal Joystick(int id, string name, Guid hardwareTypeGuid) : base(id, ControllerType.Joystick, name)
        {
            this.hardwareTypeGuid = hardwareTypeGuid;
        }
    }
}
