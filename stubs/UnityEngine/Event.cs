// Engine stand-in: a GUI event; Event.current is settable and defaults to a Layout event.
namespace UnityEngine
{
    public sealed class Event
    {
        static Event s_Current = new Event();

        public Event() { type = EventType.Layout; }

        public static Event current { get { return s_Current; } set { s_Current = value ?? new Event(); } }

        public EventType type { get; set; }
        public Vector2 mousePosition { get; set; }
        public int button { get; set; }

        public override string ToString() { return "Event:" + type; }
    }
}
