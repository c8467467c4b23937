/*
 * Contract for one printer record built by DeviceManager. The using brings in ConnectionType,
 * Status and Port, the types of several properties, from the DeviceMgmt namespace.
 */
using IXVEVO.PdsmqOldManaged.Extra.Collection.DeviceMgmt;

namespace IXVEVO.PdsmqOldManaged.Extra.Collection
{
	public interface IDevice
	{
		string Biid { get; set; }
		ConnectionType ConnectionType { get; set; }
		Status DefaultPrinter { get; set; }
		string DriverVersion { get; set; }
		string Manufacturer { get; set; }
		string ModelName { get; set; }
		Status Online { get; set; }
		Port PortMonitor { get; set; }
		Status QueueReachable { get; set; }
		string Uuid { get; set; }
	}
}
