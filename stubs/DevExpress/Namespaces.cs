// Stand-in for the DevExpress web controls: a namespace the pages import but whose types they do not use.
namespace DevExpress.Data
{
    internal static class NamespaceMarker
    {
    }
}
