// Stand-in for the DevZone namespace: only named by `using` lines, nothing in it is used.
namespace DevZone { internal static class Namespace { } }
