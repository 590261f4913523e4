// Stand-in for the NetExtension namespace: only named by `using` lines, nothing in it is used.
namespace NetExtension { internal static class Namespace { } }
