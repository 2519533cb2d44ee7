/*
 * Wraps a DeviceLocation in a toolkit value-changed message so it can travel through a messenger.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

using ALLALIO.RCLComponent.Data.Models;

namespace ALLALIO.RCLComponent.Services;



public class DeviceLocationMessage : ValueChangedMessage<DeviceLocation>
{
	public DeviceLocationMessage(DeviceLocation deviceLocation) : base(deviceLocation)
	{ }
}
