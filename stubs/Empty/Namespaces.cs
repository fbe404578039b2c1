// Namespaces that the code names in a using and takes nothing from (Launchie, OneShotLib,
// Serialization, Game, SimpleJSON, NarayanaGames.Common.Serializing, UnityEngine.Networking): a
// namespace exists in a library only through a type, so each holds one empty internal class.
namespace Launchie { internal static class Empty { } }
namespace OneShotLib { internal static class Empty { } }
namespace Serialization { internal static class Empty { } }
namespace Game { internal static class Empty { } }
namespace SimpleJSON { internal static class Empty { } }
namespace NarayanaGames.Common.Serializing { internal static class Empty { } }
namespace UnityEngine.Networking { internal static class Empty { } }
