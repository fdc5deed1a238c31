/*
 * Bit helpers for CapsPosition: SetFlag ORs a flag in, ClearFlag masks it out, and the bool
 * overload picks between them. For example, setting flag value 2 on value 1 gives 3, and clearing
 * it again gives 1.
 */
namespace LanlaRo
{
    public static class FlagUtils
    {
        public static CapsPosition SetFlag(this CapsPosition value, CapsPosition flag)
        {
            return value | flag;
        }
        public static CapsPosition ClearFlag(this CapsPosition value, CapsPosition flag)
        {
            return value & ~flag;
        }
        public static CapsPosition SetFlag(this CapsPosition flags, CapsPosition flag, bool value)
        {
            return value == false ? flags.ClearFlag(flag) : flags.SetFlag(flag);
        }

    }

}
