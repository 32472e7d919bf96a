/*
 * Wraps the CodeMeter API to import, find and inspect license containers for a TELDEVEL product
 * code. Each operation opens a CmAccess handle from a firm code, and sometimes a box mask and
 * serial, then lists boxes or reads info through that handle. GetContainers first lists local
 * boxes and, unless localOnly is set, adds boxes reachable remotely, merging the two by serial.
 * Progress and failures are reported through LicensingCommunicationServer. The search methods log
 * exceptions and return an empty list, while the import and VM detection methods throw.
 */
using CodeMeter;
using Framework.Licensing.Data;
using System.Collections.Immutable;

namespace Framework.Licensing.TELDEVEL;

public sealed class CodeMeter
{
	/// <summary>
	/// A single API instance is shared by every method in the class; handles are opened within each
	/// call rather than stored on the class.
	/// </summary>
	internal static readonly Api _cmApi = new();

	/// <summary>
	/// The environment that this process's LicenseMonitor checks, as its product config says;
	/// production until a monitor is made.
	/// </summary>
	internal static bool UseTestEnvironment { get; set; }

	/// <summary>
	/// Imports activation container data into the first free local slot and returns a Container for
	/// it, with the product id read back from the new box.
	/// </summary>
	public static Container ImportContainerTemplate(byte[] data)
	{
		var accessFlags = new CmAccess { Ctrl = CmAccess.Option.RemoteAccess };

		using var handle = _cmApi.CmAccess(CmAccessOption.Local, accessFlags);

		// Selecting CmActLicense makes the result carry the firm code, mask and serial of the
		// created container, which GetCmActId needs afterwards.
		var createActivationContainerParam = new CmFas
		{
			Select = CmFas.OptionSelect.CmActLicense, //use CmActLicense to get product id's
			ItemType = CmFas.OptionItemType.UseFirstFreeWithMask
		};

		if (!_cmApi.CmExecuteRemoteUpdate(handle,
			CmExecuteRemoteUpdateOption.Import, data,
			new CmFas[] { createActivationContainerParam },
			out var createActivationContainerParamResult))
		{
			// The CodeMeter error text is sent to the communication server before the exception is
			// thrown, so listeners see the reason even if the caller swallows the exception.
			var message = _cmApi.CmGetLastErrorText();
			LicensingCommunicationServer.Send(new LicenseException()
			{
				Message = message ?? ""
			});
			throw new Exception("CMU Exception: " + message);
		}

		// Single throws unless the import reported exactly one container.
		var resultCmFas = createActivationContainerParamResult.Single();
		var productCode = GetCmActId(
			resultCmFas.FirmCode,
			resultCmFas.Mask,
			resultCmFas.Serial,
			CmAccessOption.Local);

		// The container is flagged true, as local containers are in GetLocalContainers.
		return new Container(resultCmFas.FirmCode, productCode, resultCmFas.Mask, resultCmFas.Serial, true, null);
	}

	/// <summary>
	/// Detect VMWare and Hyper-V (and others) hypervisor sign (not 100%)
	/// </summary>
	/// <exception cref="Exception"></exception>
	public static bool VmDetected()
	{
		var cmCredential = new CmCredential();
		var accessFlags = new CmAccess2 { Credential = cmCredential };
		accessFlags.Ctrl |= CmAccess.Option.BoxInfoSpecified;

		using var handle = _cmApi.CmAccess2(CmAccessOption.Local, accessFlags)
			?? throw new Exception("CodeMeter can't get box handle");

		// If the info is null or is not a box status, execution falls through to the throw, so
		// callers get an exception rather than false when the status can't be read.
		if (_cmApi.CmGetInfo(handle, CmGetInfoOption.BoxStatus) is CmBoxStatus boxStatus)
		{
			return boxStatus.Status.HasFlag(CmStatus.VmWare);
		}

		throw new Exception("CodeMeter can't get box status");
	}

	/// <summary>
	/// Searches the environment that this process's LicenseMonitor checks (production where none is made).
	/// </summary>
	internal static IEnumerable<Container> GetContainers(TELDEVELProductCode licenseType) => GetContainers(licenseType, UseTestEnvironment);

	/// <summary>
	/// Local results come first, so DistinctBy on serial keeps the local Container when a box is
	/// also seen remotely. For example, local serials {100} and remote serials {100, 200} give 100
	/// as local and 200 as remote.
	/// </summary>
	public static IEnumerable<Container> GetContainers(TELDEVELProductCode licenseType, bool useTestEnvironment, bool localOnly = false, List<TELDEVELContainerType>? containerTypesArg = null)
	{
		var localContainers = GetLocalContainers(licenseType, useTestEnvironment, containerTypesArg).ToList();
		if (localOnly)
		{
			return localContainers;
		}
		return localContainers
			.Concat(GetRemoteContainers(licenseType, useTestEnvironment, containerTypesArg).ToList())
			.DistinctBy(x => x.Serial).ToList();
	}

	private static IEnumerable<Container> GetRemoteContainers(TELDEVELProductCode licenseType, bool useTestEnvironment, List<TELDEVELContainerType>? containerTypesArg = null)
	{
		LicensingCommunicationServer.Send(new LicenseMessage() { Message = "!!!!!!New call to GetRemoteContainers!!!!!!!" });

		try
		{
			// Holds, for each box serial that returned product info, its open remote handle. This
			// dictionary spans all container types, so a box accepted for one firm code is skipped
			// for the later ones.
			Dictionary<uint, HCMSysEntry> dictOfHandles = [];

			// An explicit list is deduplicated by firm code, because here a remote box is matched
			// only by firm code and not by CmActId.
			var containers = (containerTypesArg is not null ?
					// Use the restricted container collection
					containerTypesArg.DistinctBy(x => x.Firmcode).ToList() :
					// Use the general container collection
					licenseType.GetContainerTypes(useTestEnvironment).ToList())
					.SelectMany(x =>
					{
						CmAccess accessFlags = new() { FirmCode = x.Firmcode };

						using var handle = _cmApi.CmAccess(CmAccessOption.FirmCodeSetInAccessFilterObject
							| CmAccessOption.ProductCodeSetInAccessFilterObject, accessFlags);

						LicensingCommunicationServer.Send(new LicenseMessage()
						{
							Message = $"Filtering all boxes for Firmcode:{x.Firmcode} and CmActId:{x.CmActId}..."
						});

						var boxes = _cmApi.CmGetBoxes(handle, CmGetBoxesOption.AllPorts)
							.ToList()
							.Where(y =>
							{
								if (dictOfHandles.ContainsKey(y.SerialNumber))
								{
									return false;
								}

								LicensingCommunicationServer.Send(new LicenseMessage()
								{
									Message = $"Creating CmAccess for the box {y.SerialNumber}"
								});

								var accessFlagsInner = new CmAccess
								{
									FirmCode = x.Firmcode,
									BoxInfo = { BoxMask = y.BoxMask, SerialNumber = y.SerialNumber },
									Ctrl = CmAccess.Option.RemoteAccess
								};

								var handleNested = _cmApi.CmAccess(CmAccessOption.FirmCodeSetInAccessFilterObject
									| CmAccessOption.ProductCodeSetInAccessFilterObject, accessFlagsInner);

								// A box that can't be opened remotely is left out without raising
								// an error.
								if (handleNested == null)
								{
									return false;
								}

								LicensingCommunicationServer.Send(new LicenseMessage()
								{
									Message = $"Getting info for the box {y.SerialNumber}..."
								});

								var res = _cmApi.CmGetInfo(handleNested, CmGetInfoOption.ProductItemList);

								LicensingCommunicationServer.Send(new LicenseMessage()
								{
									Message = $"Info for the box {y.SerialNumber} is{(res is not null ? " not" : "")} null"
								});

								// A box is kept only if it returns a product item list; its handle
								// then stays in dictOfHandles, while a box with no list has its
								// handle disposed at once.
								if (res is not null)
								{
									dictOfHandles[y.SerialNumber] = handleNested;
									return true;
								}
								else
								{
									handleNested.Dispose();
									return false;
								}
							}).ToList();

						LicensingCommunicationServer.Send(new LicenseMessage()
						{
							Message = $"Selecting data and initializing container objects for {x.Firmcode}..."
						});

						// Remote containers take their CmActId from the container type rather than
						// from the box, and are flagged false, meaning not local.
						var selectedData = from box in boxes
										   let container = new Container(x.Firmcode, x.CmActId, box.BoxMask,
													box.SerialNumber,
													false, null)
										   select container;

						return selectedData;
					}).Where(x => x.TestEnvironment == useTestEnvironment).DistinctBy(x => x.Serial).ToList();

			foreach (var cont in containers)
			{
				LicensingCommunicationServer.Send(new LicenseMessage()
				{
					Message = $"Found remote container {cont.ContainerSerial}; {cont.Firmcode}:" +
						$"{3000}."
				});
			}

			return containers;
		}
		catch (Exception ex)
		{
			// On any exception the error is logged and an empty list is returned, so a remote
			// failure leaves the local results intact.
			LicensingCommunicationServer.Send(new LicenseException()
			{
				Message = $"{ex}"
			});
		}

		return [];
	}

	private static IEnumerable<Container> GetLocalContainers(TELDEVELProductCode licenseType, bool useTestEnvironment, List<TELDEVELContainerType>? containerTypesArg = null)
	{
		try
		{
			// An explicit type list is used here without dedup, because each type is checked
			// against its own CmActId.
			var containers = (containerTypesArg ?? licenseType.GetContainerTypes(useTestEnvironment))
				.SelectMany(x =>
				{
					var accessFlags = new CmAccess { FirmCode = x.Firmcode, Ctrl = CmAccess.Option.LocalAccess };
					using var handle = _cmApi.CmAccess(CmAccessOption.Local, accessFlags);

					var boxes = _cmApi.CmGetBoxes(handle, CmGetBoxesOption.AllPorts).Where(y =>
					{
						var accessFlagsInner = new CmAccess
						{
							FirmCode = x.Firmcode,
							BoxInfo = { BoxMask = y.BoxMask, SerialNumber = y.SerialNumber },
							Ctrl = CmAccess.Option.LocalAccess
						};
						using var handleNested = _cmApi.CmAccess(CmAccessOption.Local, accessFlagsInner);

						var cmActLicense = (CmActLicenseInfo)_cmApi.CmGetInfo(handleNested, CmGetInfoOption.ProductItemBasicInformation);

						// A box counts only if the major product id in its basic product info
						// equals the type's CmActId, which excludes boxes holding other products
						// under the same firm code.
						return cmActLicense is not null && cmActLicense.ProductIdMajor == x.CmActId;
					});

					return from box in boxes
						   let container = new Container(x.Firmcode, x.CmActId, box.BoxMask, box.SerialNumber, true, null)
						   select container;
				}).Where(x => x.TestEnvironment == useTestEnvironment).DistinctBy(x => x.Serial);

			// containers is a deferred query: this loop evaluates it inside the try, and each
			// later enumeration by the caller evaluates it again.
			foreach (var cont in containers)
			{
				LicensingCommunicationServer.Send(new LicenseMessage()
				{
					Message = $"Found local container {cont.ContainerSerial}; {cont.Firmcode}:" +
						$"{cont.CmActId}."
				});
			}

			return containers;
		}
		catch (Exception ex)
		{
			LicensingCommunicationServer.Send(new LicenseException()
			{
				Message = $"{ex}"
			});
		}
		return [];
	}

	/// <summary>
	/// Opens one specific box, identified by firm code, mask and serial, with the given access
	/// option, and returns the major product id of its product item.
	/// </summary>
	private static string GetCmActId(
		uint firmCode,
		ushort mask,
		uint serial,
		CmAccessOption access)
	{
		var accessFlags = new CmAccess
		{
			FirmCode = firmCode,
			BoxInfo = { BoxMask = mask, SerialNumber = serial },
			Ctrl = CmAccess.Option.LocalAccess
		};
		using var handle = _cmApi.CmAccess(access, accessFlags);

		return ((CmActLicenseInfo)_cmApi.CmGetInfo(handle, CmGetInfoOption.ProductItemBasicInformation)).ProductIdMajor;
	}
}
