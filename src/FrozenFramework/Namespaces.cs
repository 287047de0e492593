/*
 * Namespaces of the framework that the game imports but takes no type from. They only need to exist, and
 * they must stay empty: a type here named like a UnityEngine or System type would make that name ambiguous
 * in the files that import both.
 */
namespace FrozenFramework
{
}

namespace FrozenFramework.Logging
{
}

namespace FrozenFramework.Extextion
{
}

namespace FrozenFramework.AnalyticsTrackerManagement
{
}

namespace NVPAPI
{
}
