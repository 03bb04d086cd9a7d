// Stands in for the Boomlagoon JSON library: GUILoginSignupPanel.cs imports its namespace and uses
// nothing from it, so one small type lets that using line stand.
namespace Boomlagoon.JSON
{
	public enum JSONValueType { String, Number, Object, Array, Boolean, Null }
}
