/*
 * Holds the tap-lock flag that pages expose through ITapLock.
 */
namespace NorviTix
{
    public struct TapLockVars
    {
        public bool Locked;

    }

    public interface ITapLock
    {
        TapLockVars TapLockVars { get; set; }

    }
}
