/*
 * Declares an internal interface with no members, so implementing it requires nothing.
 */
namespace Unity.Multiplayer.Tools.NetStats
{
    interface IMetricObserver
    {
    }
}
