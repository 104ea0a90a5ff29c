// Stand-in for the maker's framework: namespaces that game files import but take nothing from (a namespace needs a type).
namespace FSG.Util.Extensions { internal static class Marker { } }
namespace FSG.Util.MonoBehaviourSingletons { internal static class Marker { } }
namespace FSG.Util.Singletons { internal static class Marker { } }
namespace FSG.Analytics { internal static class Marker { } }
namespace FSG.MobileFramework.Analytics { internal static class Marker { } }
namespace FSGUtil { internal static class Marker { } }
