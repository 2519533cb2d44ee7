/*
 * Wraps a single bool in a toolkit value-changed message.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace ALLALIO.RCLComponent.Services;

public class NetworkStatusMessage : ValueChangedMessage<bool>
{
	public NetworkStatusMessage(bool value) : base(value)
	{ }
}
