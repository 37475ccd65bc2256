/*
 * Bundles bootloader and firmware patching settings, device and programming parameters, production
 * info and extended device info into one object that is saved to and loaded from XML. The generic
 * parameters fix the concrete parameter types, while DeviceParam, ProgrammingParam and
 * DeviceTypeInfo expose them through their interfaces. SaveFile replaces any existing file. Load
 * reads through an XmlReader with DTDs prohibited and no resolver. Both file methods default to
 * settings.xml, resolved against the current directory.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.DeviceParameters;
using DalteVo.Firmware.LibFiles.WebData.Data.DeviceType.ProgrammingParameters;
using DalteVo.Firmware.LibFiles.WebData.Data.Devices;

namespace DalteVo.Firmware.LibFiles.WebData
{
	[Serializable]
	public class WebDataCollection<T1, T2> : IWebDataCollection where T1 : IDeviceParameters, new() where T2 : IProgrammingParameters, new()
	{
		public string BootloaderSourceFile { get; set; } = "";


		public string BootloaderDestinationFile { get; set; } = "";


		/// <summary>
		/// Padding defaults to a single 0xFF byte.
		/// </summary>
		public byte[] BlPaddingBytes { get; set; } = new byte[1] { 255 };


		public uint BootloaderLastChecksum { get; set; }

		public bool BlPatcherAutoClose { get; set; }

		public string FirmwareSourceFile { get; set; } = "";


		public string FirmwareDestinationFile { get; set; } = "";


		public byte[] FwPaddingBytes { get; set; } = new byte[1] { 255 };


		public uint FirmwareLastChecksum { get; set; }

		public bool FwPatcherAutoClose { get; set; }

		/// <summary>
		/// The new() constraints let both parameter objects be constructed here, so a fresh
		/// collection starts with non-null parameters.
		/// </summary>
		public T1 DeviceParameters { get; set; } = new T1();


		public T2 ProgrammingParameters { get; set; } = new T2();


		public ProductionInfo ProductionInfo { get; set; } = new ProductionInfo();


		public ExtendedDeviceInfo DeviceInfo { get; set; } = new ExtendedDeviceInfo();


		public IDeviceParameters DeviceParam => DeviceParameters;

		public IProgrammingParameters ProgrammingParam => ProgrammingParameters;

		/// <summary>
		/// Builds a new object on every read, with ID 0 and an empty name. Setting its properties
		/// does not change the collection, but the parameter objects it holds are the same
		/// references.
		/// </summary>
		public DeviceTypeInfo DeviceTypeInfo => new DeviceTypeInfo
		{
			ID = 0,
			Name = "",
			DeviceParameters = DeviceParam,
			ProgrammingParameters = ProgrammingParam
		};

		public void SaveFile()
		{
			SaveFile("settings.xml");
		}

		public void SaveFile(string filePath)
		{
			// The file is deleted first because File.OpenWrite does not truncate. Shorter XML
			// written over an old file would otherwise leave old bytes at its end.
			if (File.Exists(filePath))
			{
				File.Delete(filePath);
			}
			using FileStream stream = File.OpenWrite(filePath);
			Save(stream);
		}

		/// <summary>
		/// Disposing the StreamWriter also closes the stream that was passed in, so that stream
		/// cannot be used after Save.
		/// </summary>
		public void Save(Stream stream)
		{
			using StreamWriter textWriter = new StreamWriter(stream);
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(WebDataCollection<T1, T2>));
			xmlSerializer.Serialize(textWriter, this);
		}

		public static WebDataCollection<T1, T2> LoadFile()
		{
			return LoadFile("settings.xml");
		}

		public static WebDataCollection<T1, T2> LoadFile(string filePath)
		{
			using FileStream stream = File.OpenRead(filePath);
			return Load(stream);
		}

		public static WebDataCollection<T1, T2> Load(Stream stream)
		{
			using StreamReader reader = new StreamReader(stream);
			// Prohibiting DTDs and using no resolver keeps the XML from pulling in entity
			// definitions or external resources.
			XmlReaderSettings settings = new XmlReaderSettings
			{
				DtdProcessing = DtdProcessing.Prohibit,
				XmlResolver = null
			};
			using XmlReader xmlReader = XmlReader.Create(reader, settings);
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(WebDataCollection<T1, T2>));
			return (WebDataCollection<T1, T2>)xmlSerializer.Deserialize(xmlReader);
		}
	}
}
