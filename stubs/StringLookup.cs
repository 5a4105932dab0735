// Stand-in for the program's hidden string table, which is not part of these files. By the
// owner's rule it decodes nothing and holds no text: every id gives string.Empty.
namespace Lookup
{
    public static class StringLookup
    {
        public static string ol99ukmDA(int id)
        {
            return string.Empty;
        }
    }
}
