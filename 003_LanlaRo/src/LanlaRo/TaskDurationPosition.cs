namespace LanlaRo
{
    public enum TaskDurationPosition
    {
        Below,
        Inside, Centered = Inside,
        Hide, Hidden = Hide,
        Above,
        Left,
        Right
    }
}
