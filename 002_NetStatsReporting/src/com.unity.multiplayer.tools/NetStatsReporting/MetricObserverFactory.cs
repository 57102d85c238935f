/*
 * Creates metric observers for callers, exposed only through IMetricObserver.
 */
using Unity.Multiplayer.Tools.NetStats;

namespace Unity.Multiplayer.Tools
{
    static class MetricObserverFactory
    {
        /// <summary>
        /// Each call returns a new MetricObserver, never a shared one.
        /// </summary>
        internal static IMetricObserver Construct()
            => new MetricObserver();
    }
}
