// Stand-in for Unity's UnityEngine.Assertions and UnityEngine.Profiling namespaces: the game only imports them
// (no members called), so each holds just its main class.
namespace UnityEngine.Assertions
{
    public static class Assert { }
}

namespace UnityEngine.Profiling
{
    public static class Profiler { }
}
