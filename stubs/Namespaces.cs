// Stand-in for the host program's namespaces that hold no type the plug-in uses.
namespace QualaTra.Structs.Management { internal class NamespaceMarker { } }
namespace QualaTra.Structs.UserControls { internal class NamespaceMarker { } }
namespace QualaTra.AzSystem { internal class NamespaceMarker { } }
namespace QualaTra.Intraday.Symbols { internal class NamespaceMarker { } }
