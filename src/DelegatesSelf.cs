/// <summary>
/// Event signature whose single argument is the object raising the event.
/// </summary>
public delegate void EventWithSelf<Type>(Type self);
