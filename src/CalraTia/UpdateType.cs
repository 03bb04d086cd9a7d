/*
 * Three-level enum grading an update as absent, optional or required.
 */
namespace CalraTia
{
public enum UpdateType {
  None,
  Optional,
  Required,
};
}
