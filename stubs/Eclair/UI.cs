// Stand-in of the maker's Eclair library: the namespace Eclair.UI, which the game only imports.
namespace Eclair.UI
{
	// Nothing of Eclair.UI is used; this type only makes the namespace exist for other assemblies.
	internal static class NamespaceMarker
	{
	}
}
