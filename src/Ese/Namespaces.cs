// Namespaces that MissionProgressAPIData.cs (Ese.Data, Ese.Utility.Data) and MOTextOnly.cs
// (Ese.Utility) import but use nothing from, declared empty so that the using directives stand.
namespace Ese.Data { }
namespace Ese.Utility.Data { }
