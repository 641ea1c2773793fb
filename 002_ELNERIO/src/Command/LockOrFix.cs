/*
 * Byte-backed choice between Lock (0) and Fix (1).
 */
namespace ELNERIO.Command
{
    public enum LockOrFix : byte
    {
        Lock = 0,
        Fix = 1
    }
}
