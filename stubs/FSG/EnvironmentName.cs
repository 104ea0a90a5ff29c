// Stand-in for the maker's framework: FSG.Util.EnvironmentName, the build environment.
namespace FSG.Util
{
    public enum EnvironmentName
    {
        Release,
    }
}
