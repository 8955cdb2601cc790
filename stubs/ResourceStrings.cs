// Stand-in for the plug-in's hidden string table, which is not restored: LookupString gives the
// id's digits and decodes nothing, so messages and column names show numbers where names were.
using System.Globalization;

public static class ResourceStrings
{
    public static string LookupString(int id)
    {
        return id.ToString(CultureInfo.InvariantCulture);
    }
}
