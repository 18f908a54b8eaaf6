/*
 * Declares the sport contract: packet bytes and a reset.
 */
namespace LibSports
{
    public abstract class Sports
    {
        public abstract byte[] Packet { get; }

        public abstract void Reset();
    }
}
