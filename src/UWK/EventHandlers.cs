/*
 * Two handler types taking a sender and an args object, following the standard .NET event pattern.
 */
namespace UWK
{
public delegate void BridgeEventHandler(object sender, BridgeEventArgs e);
public delegate void CommandProcessEventHandler(object sender, CommandProcessEventArgs e);
}
