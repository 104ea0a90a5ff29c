// Stands in for the maker's analytics namespaces; the game imports them, and its own AnalyticsManager does the work.
namespace FSG.Analytics { }
namespace FSG.MobileFramework.Analytics { }
