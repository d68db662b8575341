// Stand-ins for plug-in namespaces the game only names in a using line: each holds an empty marker
// so that the namespace exists.
namespace Vectrosity { internal static class Marker { } }
namespace GameDataEditor { internal static class Marker { } }
namespace Velrovo { internal static class Marker { } }
namespace CodeStage.AntiCheat.Storage { internal static class Marker { } }
