// Engine stand-in: a GUI event; Event.current is settable and defaults to a Layout event.
namespace UnityEngine
{
    public sealed class Event
    {
        static Event s_Current = new Event();

        public Event() { type = EventType.Layout; }
        public Event(Event other)
        {
            type = other.type; keyCode = other.keyCode; character = other.character; mousePosition = other.mousePosition; delta = other.delta;
            button = other.button; clickCount = other.clickCount; shift = other.shift; control = other.control; alt = other.alt; command = other.command;
        }

        public static Event current { get { return s_Current; } set { s_Current = value ?? new Event(); } }

        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public Vector2 mousePosition { get; set; }
        public Vector2 delta { get; set; }
        public int button { get; set; }
        public int clickCount { get; set; }
        public bool shift { get; set; }
        public bool control { get; set; }
        public bool alt { get; set; }
        public bool command { get; set; }
        public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
        public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag; } }

        public void Use() { type = EventType.Used; }

        public override string ToString() { return "Event:" + type; }
    }
}
