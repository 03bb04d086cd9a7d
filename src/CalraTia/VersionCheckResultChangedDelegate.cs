/*
 * Callback type taking one VersionCheckResult and returning nothing to the caller.
 */
namespace CalraTia
{
public delegate void VersionCheckResultChangedDelegate(VersionCheckResult result);
}
