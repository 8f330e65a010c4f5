// Namespaces that other parts import without using a type of them.
namespace AppCore.Diagnostics { internal static class Placeholder { } }
namespace AppCore.Logic.Network { internal static class Placeholder { } }
namespace AppCore.Picker { internal static class Placeholder { } }
namespace AppCore.Notifications { internal static class Placeholder { } }
