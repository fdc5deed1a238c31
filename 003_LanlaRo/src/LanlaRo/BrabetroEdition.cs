namespace LanlaRo
{
    public enum BrabetroEdition
    {
        Basic,
        Plus
    }
}
