/*
 * Puts in the tools namespace an empty class implementing the memberless IMetricObserver.
 */
using Unity.Multiplayer.Tools.NetStats;

namespace Unity.Multiplayer.Tools
{
    class MetricObserver : IMetricObserver
    {
    }
}
