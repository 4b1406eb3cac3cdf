/*
 * Kinds of play a window runs: normal, alarm or replay.
 */
namespace JALLATIX.CU.Entity.Enums
{
    public enum WndType
    {
        NormalPlay,
        AlarmPlay,
        ReplayPlay
    }
}
