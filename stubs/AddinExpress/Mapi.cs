// Stand-in for Add-in Express's AddinExpress.MAPI namespace: 004 imports it but uses none of its types.
namespace AddinExpress.MAPI
{
    internal static class NamespaceMarker
    {
    }
}
