/*
 * Ways to join a random room: fill a room, serial matching or random matching.
 */
namespace Quavolia.SotA.Operations
{
    public enum JoinRandomType
    {
        FillRoom,
        SerialMatching,
        RandomMatching
    }
}
