/*
 * Returns a fixed list of 23 discovered-printer records, built anew on each call; nothing here
 * queries the machine, the registry or the network. Every record is flagged Network and Bonjour
 * and carries "unknown" as its manufacturer, so only the Biid and the model name differ between
 * entries. Each entry goes through the DiscoveredDeviceInfo constructor, which turns its named
 * arguments into the schema-keyed Properties map.
 */
using System.Collections.Generic;

namespace IXVEVO.PdsmqOldManaged.Extra.Collection
{
	/// <summary>
	/// The class keeps no state besides one constant, so callers each receive an independent list,
	/// and changing one list or its entries does not affect the next call's result.
	/// </summary>
	public static class PcSysPrinterDiscoveryList
	{
		/// <summary>
		/// This is the same literal that DiscoveredDeviceInfo uses for its parameter defaults. Five
		/// entries pass it as devBiid, so their Biid property reads "unknown", and it is the
		/// manufacturer value for all 23 entries.
		/// </summary>
		const string Unknown = "unknown";

		/// <summary>
		/// Every call constructs all 23 objects again, which runs the constructor's Log.DebugMethod
		/// scope once per entry.
		/// </summary>
		public static IList<PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo> GetPcSysPrinterDiscoveryList()
		{
			// Entries are not deduplicated by model: one model name occurs five times and two
			// others twice each, told apart only by devBiid, and one of those pairs has an
			// "unknown" devBiid in one entry. Every devBiid that is not "unknown" is 64 lowercase
			// hex characters, the same shape as the output of Biid.ToBiid. Each entry's map holds
			// the schema tag, its devBiid and model name, manufacturer "unknown", connection type
			// "network" and discovery method "bonjour".
			return new List<PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo>
			{
				new PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo(
					devBiid: "1091deb0588515a2d51eda92a2d6a04ecb5f3f1f872061d656b8857d38c037f3",
					modelName: "IXVEVO Officejet Pro X576dw MFP",
					manufacturer: Unknown,
					connectionType: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Network,
					discoveryMethod: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Bonjour
				),
				new PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo(
					devBiid: "4417fa397b204851fc6eafa63a953ca17e07f9e7811f89ebc867a48c56b005b4",
					modelName: "IXVEVO Officejet Pro 8630",
					manufacturer: Unknown,
					connectionType: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Network,
					discoveryMethod: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Bonjour
				),
				new PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo(
					devBiid: "daa897b438a1574bf4a1513d016a9dee65b54175ba8a6cfca9654e0481a38769",
					modelName: "IXVEVO Officejet Pro X476dw MFP",
					manufacturer: Unknown,
					connectionType: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Network,
					discoveryMethod: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Bonjour
				),
				new PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo(
					devBiid: Unknown,
					modelName: "IXVEVO LaserJet M4555 MFP",
					manufacturer: Unknown,
					connectionType: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Network,
					discoveryMethod: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Bonjour
				),
				new PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo(
					devBiid: Unknown,
					modelName: "IXVEVO Designjet 4000ps (Q1274A)",
					manufacturer: Unknown,
					connectionType: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Network,
					discoveryMethod: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Bonjour
				),
				new PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo(
					devBiid: "188efeac007529e800a37a664cce40a96658e2355fca8f420ca86f565b3d16ab",
					modelName: "IXVEVO LaserJet 500 MFP M525",
					manufacturer: Unknown,
					connectionType: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Network,
					discoveryMethod: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Bonjour
				),
				new PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo(
					devBiid: Unknown,
					modelName: "IXVEVO Officejet Pro 8500 A909a",
					manufacturer: Unknown,
					connectionType: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Network,
					discoveryMethod: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Bonjour
				),
				new PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo(
					devBiid: Unknown,
					modelName: "IXVEVO Officejet Pro 8500 A910",
					manufacturer: Unknown,
					connectionType: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Network,
					discoveryMethod: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Bonjour
				),
				new PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo(
					devBiid: "1a33a95ee347e3cb92b8bcd14c712c004b43e36ecb900e3acf6b6842b5936422",
					modelName: "IXVEVO Officejet Pro 8600",
					manufacturer: Unknown,
					connectionType: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Network,
					discoveryMethod: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Bonjour
				),
				new PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo(
					devBiid: "f4b63b01cadc3adc1a5c88ee88a7de6e06b853e1217fba53827d744441a822f8",
					modelName: "IXVEVO OfficeJet Pro 6970",
					manufacturer: Unknown,
					connectionType: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Network,
					discoveryMethod: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Bonjour
				),
				new PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo(
					devBiid: Unknown,
					modelName: "IXVEVO Color LaserJet CM3530 MFP",
					manufacturer: Unknown,
					connectionType: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Network,
					discoveryMethod: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Bonjour
				),
				new PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo(
					devBiid: "b37d8ecd5097c5cc23299d33db532e7cd6979764846b0dc52a450a2451c4317c",
					modelName: "IXVEVO Officejet Pro 8630",
					manufacturer: Unknown,
					connectionType: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Network,
					discoveryMethod: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Bonjour
				),
				new PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo(
					devBiid: "4f6c8c9ae4c5133af0435461753c1c1ebe86abde50b135bc0e8e9b6f1caefbc2",
					modelName: "IXVEVO Officejet Pro 276dw MFP",
					manufacturer: Unknown,
					connectionType: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Network,
					discoveryMethod: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Bonjour
				),
				new PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo(
					devBiid: "974be144003dee7b789867c525e3ab0ed2cf2b2cefdcd1a2e8461194e9b4a86c",
					modelName: "IXVEVO Officejet Pro 3610",
					manufacturer: Unknown,
					connectionType: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Network,
					discoveryMethod: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Bonjour
				),
				new PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo(
					devBiid: "07b17c95ed6012398021480b251f4768f63e58d3a2277159ccc9835fa7bb8f5c",
					modelName: "IXVEVO Officejet Pro 8500 A910",
					manufacturer: Unknown,
					connectionType: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Network,
					discoveryMethod: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Bonjour
				),
				new PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo(
					devBiid: "931022bb3eb77738657383af8eef4ffa504cd5c685d5ee31e6820055fb54036a",
					modelName: "IXVEVO Officejet Pro 8630",
					manufacturer: Unknown,
					connectionType: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Network,
					discoveryMethod: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Bonjour
				),
				new PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo(
					devBiid: "b93d0be7fec8b33e9af69a7fc8964f2312b607869d4ef90b671a8d6723d1b378",
					modelName: "IXVEVO Officejet Pro 8630",
					manufacturer: Unknown,
					connectionType: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Network,
					discoveryMethod: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Bonjour
				),
				new PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo(
					devBiid: "f1429a7c49cd31b5faea4f49bb4ca8a8a37fac5ae931eabeced0f9b3c4b645cc",
					modelName: "IXVEVO Color LaserJet MFP M477fnw",
					manufacturer: Unknown,
					connectionType: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Network,
					discoveryMethod: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Bonjour
				),
				new PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo(
					devBiid: "15ff3488977a6916842661da138aafd8b5d12c6ea503b4f5c6883b4557624f60",
					modelName: "IXVEVO LaserJet MFP M227-M231",
					manufacturer: Unknown,
					connectionType: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Network,
					discoveryMethod: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Bonjour
				),
				new PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo(
					devBiid: "b44e650a817f11fe247a808c1ce2e7eeef49008a8b6a7defcb8882cd30ed2fda",
					modelName: "IXVEVO Officejet 7610 series",
					manufacturer: Unknown,
					connectionType: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Network,
					discoveryMethod: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Bonjour
				),
				new PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo(
					devBiid: "bad884e8458dc4e1fc1b061b6d711b725c7168cc350a9ff8337146c2656e2b85",
					modelName: "IXVEVO Officejet Pro 8630",
					manufacturer: Unknown,
					connectionType: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Network,
					discoveryMethod: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Bonjour
				),
				new PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo(
					devBiid: "c79a9b831f954ba911a261c4ee3684c9a3ba002200f930eaef05f93d5cfe77d5",
					modelName: "IXVEVO Officejet Pro 251dw Printer",
					manufacturer: Unknown,
					connectionType: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Network,
					discoveryMethod: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Bonjour
				),
				new PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo(
					devBiid: "ab3f6bf81a415bc20ebb15620073374f0b1aedcdc7423cf8d7b39837e2f3c10e",
					modelName: "IXVEVO Officejet Pro 8600",
					manufacturer: Unknown,
					connectionType: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryConnectionType.Network,
					discoveryMethod: PdsmqManaged.Extra.Collection.DiscoveredDeviceInfo.SysPrinterDiscoveryDiscoveryMethod.Bonjour
				)
			};
		}
	}
}
