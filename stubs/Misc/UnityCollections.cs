// Stand-in for Unity.Collections (imported by the game with nothing used from it): the namespace with its allocator kinds.
namespace Unity.Collections
{
    public enum Allocator { Invalid, None, Temp, TempJob, Persistent }
}
