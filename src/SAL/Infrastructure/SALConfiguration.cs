using System;
using System.Collections.Generic;
using System.Windows;
using System.Configuration;
using System.Globalization;
using System.Xml;

namespace Rendario.Applications.SAL.Infrastructure
{
	#region Class definitions

	#region SALConfiguration class

	/// <summary>
	/// Class to get and validate the configuration for the SAL
	/// </summary>
	/// <remarks>
	/// Note: SALConfiguration class does not have to be serializable since it does not have non-serializable members, does not have
	/// derived classes, and there is no explicit serialization or deserialization. No section that invokes the .NET configuration
	/// system needs that class to be serializable. In addition, the class is marked as serializable to make any potential
	/// serialization in future versions simpler and to make any potential derived classes simpler.
	/// </remarks>
	[Serializable]
	public class SALConfiguration : ISALConfiguration, IConfigurationSectionHandler, IDeserialize, ICloneable
	{
		#region IConfigurationSectionHandler Members

		/// <summary>
		/// Get the name of the config source where the configuration is stored
		/// </summary>
		public string ConfigSource { get; set; }

		#endregion // IConfigurationSectionHandler Members

		#region ISALConfiguration Members

		/// <summary>
		/// Gets the connection settings
		/// </summary>
		public ConnectionSettings ConnectionSettings
		{
			// Never null: the field is created at construction and replaced only by a clone.
			get { return connectionSettings; }
		}

		/// <summary>
		/// Gets the beam settings collection
		/// </summary>
		public IBeamSettingsCollection BeamSettingsCollection
		{
			get { return beamSettingsCollection; }
		}

		/// <summary>
		/// Gets the gas injection system settings
		/// </summary>
		public GasInjectionSettings GasInjectionSettings
		{
			get { return gasInjectionSettings; }
		}

		/// <summary>
		/// Gets the stage positioning settings
		/// </summary>
		public PositioningSettings PositioningSettings
		{
			get { return positioningSettings; }
		}

		#endregion // ISALConfiguration Members

		#region Static members

		/// <summary>
		/// Reads the configuration from a specific XML file
		/// </summary>
		/// <param name="fileName">The name of the file containing the settings (including file path)</param>
		/// <exception cref="ConfigurationException">The configuration in the specified file is invalid</exception>
		public static SALConfiguration CreateFromXMLFile(string fileName)
		{
			XmlDocument doc = new XmlDocument();
			try
			{
				// Any load failure, including a missing file or malformed XML, is wrapped as a
				// configuration error.
				doc.Load(fileName);
			}
			catch (Exception exc)
			{
				throw new ConfigurationErrorsException("Cannot load configuration file", exc);
			}

			SALConfiguration settings = new SALConfiguration();
			settings.Deserialize(doc.DocumentElement);

			return settings;
		}

		/// <summary>
		/// Reads the configuration from the application config file (app.config)
		/// </summary>
		/// <returns></returns>
		/// <exception cref="ConfigurationException">The configuration in app.config is invalid</exception>
		public static SALConfiguration CreateFromAppConfigFile()
		{
			SALConfiguration settings;
			try
			{
				// A section handled by another type makes this cast throw, which is caught and
				// rewrapped below.
				settings = (SALConfiguration) ConfigurationManager.GetSection("SALConfiguration");
				if (settings == null)
				{
					throw new ConfigurationErrorsException("Section 'SALConfiguration' missing in application configuration file");
				}
			}
			catch (Exception exc)
			{
				// Also wraps the "missing section" error thrown just above, so callers see it as
				// the inner exception.
				throw new ConfigurationErrorsException("Cannot load configuration from application configuration file", exc);
			}

			return settings;
		}

		#endregion // Static members

		#region Private members

		/// <summary>
		/// Object containing the serialized content of the configuration section
		/// </summary>
		/// <remarks>Create method retrieves the settings structure</remarks>
		/// <param name="parent">Ignored</param>
		/// <param name="configContext">The ambient context for the config system</param>
		/// <param name="section">The serialized content of the configuration section</param>
		/// <returns>SALConfiguration structure with actual configuration</returns>
		public object Create(object parent, object configContext, XmlNode section)
		{
			// The parent section is ignored, so inherited config levels are not merged; the
			// closest section fully replaces them.
			SALConfiguration settings = new SALConfiguration();
			settings.Deserialize(section);
			return settings;
		}

		private ConnectionSettings connectionSettings = new ConnectionSettings();
		private BeamSettingsCollection beamSettingsCollection = new BeamSettingsCollection();
        
		private GasInjectionSettings gasInjectionSettings = new GasInjectionSettings();
		private PositioningSettings positioningSettings = new PositioningSettings();

		#endregion // Private members

        #region IDeserialize Members

		/// <summary>
		/// Parses an XML node that contains the settings
		/// </summary>
		/// <param name="node">The node to parse</param>
        public void Deserialize(XmlNode node)
        {
            // Unknown child elements are skipped silently; absent ones leave the defaults in
            // place.
            foreach (XmlNode rootNode in node.ChildNodes)
            {
                switch (rootNode.Name)
                {
					// SAL connection settings
                    case "Connection":
                        // ConnectionSettings validates after parsing, so a Connection element
                        // without logins fails the whole section.
                        connectionSettings.Deserialize(rootNode);
                        break;
						
					// Settling times and other settings of the individual beams
                    case "BeamSettingsGroup":
                        beamSettingsCollection.Deserialize(rootNode);
                        break;

					// Gas injection system settings 
                    case "GasInjection":
                        gasInjectionSettings.Deserialize(rootNode);
                        break;

					// Stage and beam positioning settings
                    case "Positioning":
                        positioningSettings.Deserialize(rootNode);
                        break;
                }
            }
        }

		/// <summary>
		/// Clones an instance of the object
		/// </summary>
		/// <returns>Cloned instance</returns>
        public object Clone()
        {
            SALConfiguration copy = (SALConfiguration) MemberwiseClone();

            copy.connectionSettings = (ConnectionSettings)connectionSettings.Clone();
            copy.beamSettingsCollection = (BeamSettingsCollection)beamSettingsCollection.Clone();
            copy.gasInjectionSettings = (GasInjectionSettings)gasInjectionSettings.Clone();
            copy.positioningSettings = (PositioningSettings)positioningSettings.Clone();
            return copy;
        }
        #endregion // IDeserialize Members
    }

	#endregion // SALConfiguration class

	#region ConnectionSettings class

	/// <summary>
	/// Class to store and validate the configuration of the user connection to the SAL
	/// </summary>
	/// <remarks>
	/// Note: ConnectionSettings class does not have to be serializable since it does not have non-serializable members, does not have
	/// derived classes, and there is no explicit serialization or deserialization. No section that invokes the .NET configuration
	/// system needs that class to be serializable. In addition, the class is marked as serializable to make any potential
	/// serialization in future versions simpler and to make any potential derived classes simpler.
	/// </remarks>
	[Serializable]
	public class ConnectionSettings : IDeserialize, ICloneable
	{
		private string serverAddress = string.Empty;
		private List<LoginSetting> loginSettings = new List<LoginSetting>();

		#region Public interface

		/// <summary>
		/// Get or sets the server address
		/// </summary>
		public string ServerAddress 
		{
			get { return serverAddress; }
			set { serverAddress = value; } 
		}

		/// <summary>
		/// Gets a collection of login settings
		/// </summary>
		public IList<LoginSetting> LoginSettings
		{
			// Returns a fresh array each call, so callers cannot add to or remove from the stored
			// list.
			get { return loginSettings.ToArray(); }
		}

		#endregion // Public interface

		#region Private members

		private void CreateLoginSettings(XmlNode node)
		{
			foreach (XmlNode loginNode in node.ChildNodes)
			{
				// XML comments are skipped; any other child than Login rejects the whole settings group.
				if (loginNode.NodeType == XmlNodeType.Comment)
				{
					continue;
				}
				if (loginNode.Name != "Login")
				{
					throw new ConfigurationErrorsException("Invalid login settings");
				}

				XmlAttribute loginUser = loginNode.Attributes["User"];
				if (loginUser == null)
				{
					throw new ConfigurationErrorsException("Unspecified login user name");
				}

				string user = loginUser.InnerText;
                
				XmlAttribute loginPassword = loginNode.Attributes["Password"];
				if (loginPassword == null)
				{
					throw new ConfigurationErrorsException("Unspecified login password");
				}

				string password = loginPassword.InnerText;
					
				// Repeated LoginSettings elements append, so logins accumulate and duplicate users
				// are kept.
				loginSettings.Add(new LoginSetting(user, password));
			}
		}

		/// <summary>
		/// Validates the connection settings
		/// </summary>
		private void Validate()
		{
			// Runs even when no LoginSettings element is present, so at least one login is
			// mandatory.
			if (loginSettings.Count == 0)
			{
				throw new ConfigurationErrorsException("No login settings defined");
			}
		}

		#endregion // Private members

		#region IDeserialize Members

		/// <summary>
		/// Parses an XML node that contains the beam settings and assigns it to the fields of the instance
		/// </summary>
		/// <param name="node">The node to parse</param>
		public void Deserialize(XmlNode node)
		{
			foreach (XmlNode rootNode in node.ChildNodes)
			{
				switch (rootNode.Name)
				{
					case "ServerAddress":
						// A later ServerAddress element overrides an earlier one.
						serverAddress = rootNode.InnerText;
						break;

					case "LoginSettings":
						CreateLoginSettings(rootNode);
						break;
				}
			}

			Validate();
		}

		public object Clone()
		{
			// The login list is rebuilt so the copy can be changed without affecting the original.
			ConnectionSettings copy = (ConnectionSettings)MemberwiseClone();

			List<LoginSetting> myLoginSettings = new List<LoginSetting>(loginSettings.Count);
			foreach (LoginSetting loginSetting in this.loginSettings)
			{
				myLoginSettings.Add((LoginSetting) loginSetting.Clone());
			}

			copy.loginSettings = myLoginSettings;
			return copy;
		}
		#endregion // IDeserialize Members
	}

	#endregion // ConnectionSettings class

	#region BeamSettingsCollection class

	/// <summary>
	/// Class to manage beam settings for multiple beams
	/// </summary>
	/// <remarks>
	/// Note: BeamSettingsCollection class does not have to be serializable since it does not have non-serializable members, does not have
	/// derived classes, and there is no explicit serialization or deserialization. No section that invokes the .NET configuration
	/// system needs that class to be serializable. In addition, the class is marked as serializable to make any potential
	/// serialization in future versions simpler and to make any potential derived classes simpler.
	/// </remarks>
	[Serializable]
	public class BeamSettingsCollection : IBeamSettingsCollection, IDeserialize, ICloneable
	{
		#region Members

		private Dictionary<Rendario.Common.Metadata.BeamType, BeamSettings> beamSettingsListCollection =
			new Dictionary<Rendario.Common.Metadata.BeamType, BeamSettings>();

		#endregion // Members

		#region IBeamSettingsCollection Members

		public IBeamSettings this[Rendario.Common.Metadata.BeamType beamType]
		{
			get
			{
				BeamSettings beamSetting;

				// An unconfigured beam type gives null rather than an exception.
				return beamSettingsListCollection.TryGetValue(beamType, out beamSetting) ? beamSetting : null;
			}
		}

		#endregion // IBeamSettingsCollection Members

		#region IDeserialize Members

		/// <summary>
		/// Parses an XML node that contains the beam settings and assigns it to the fields of the instance
		/// </summary>
		/// <param name="node">The node to parse</param>
		public void Deserialize(XmlNode node)
		{
			foreach (XmlNode rootNode in node.ChildNodes)
			{
				switch (rootNode.Name)
				{
					case "BeamSettings":
						BeamSettings beamSetting = new BeamSettings();
						beamSetting.Deserialize(rootNode);
						try
						{
							// Dictionary.Add throws on a duplicate key, which is reported as a
							// doubly defined beam type.
							beamSettingsListCollection.Add(beamSetting.BeamType, beamSetting);
						}
						catch (Exception exc)
						{
							string message = string.Format("BeamSettings for beam type '{0}' double defined",
								beamSetting.BeamType);
						    
							throw new ConfigurationErrorsException(message, exc);
						}
						break;
				}
			}
		}

		public object Clone()
		{
			BeamSettingsCollection copy = (BeamSettingsCollection)MemberwiseClone();

			Dictionary<Rendario.Common.Metadata.BeamType, BeamSettings> myBeamSettingsListCollection =
				new Dictionary<Rendario.Common.Metadata.BeamType, BeamSettings>(beamSettingsListCollection.Count);
			foreach (KeyValuePair<Rendario.Common.Metadata.BeamType, BeamSettings> pair in this.beamSettingsListCollection)
			{
				myBeamSettingsListCollection.Add(pair.Key, (BeamSettings)pair.Value.Clone());
			}

            copy.beamSettingsListCollection = myBeamSettingsListCollection;
            return copy;
		}

		#endregion // IDeserialize Members
	}

	#endregion // BeamSettingsCollection class

	#region BeamSettings class

	/// <summary>
	/// Class to manage settling times of a beam
	/// </summary>
	/// <remarks>Note: BeamSettings class does not have to be serializable since it does not have derived classes.
	/// However, the class is marked as serializable to make any potential serialization in future versions simpler.</remarks>
	[Serializable]
	public class BeamSettings : IBeamSettings, IDeserialize, ICloneable
	{
		private Rendario.Common.Metadata.BeamType beamType;
		private BeamSettlingTimes beamSettlingTimes = new BeamSettlingTimes();
		private double? beamTiltAngle = null;

		/// <summary>
		/// Gets the type of beam
		/// </summary>
		public Rendario.Common.Metadata.BeamType BeamType
		{
			get { return beamType; }
		}

		#region IBeamSettings Members

		/// <summary>
		/// Gets the settling times of individual beam settings
		/// </summary>
		public BeamSettlingTimes BeamSettlingTimes
		{
			get { return beamSettlingTimes; }

			set
			{
				// Deserialize writes the field directly, so this null check guards only outside
				// callers.
				if (value == null)
				{
					throw new ConfigurationErrorsException("Beam settling times not specified");
				}

				this.beamSettlingTimes = value;
			}
		}

		/// <summary>
		/// Gets or sets the beam tilt angle
		/// </summary>
		public double? BeamTiltAngle
		{
			get { return beamTiltAngle; }
			set { beamTiltAngle = value; }
		}

		#endregion // IBeamSettings Members

		#region IDeserialize Members

		/// <summary>
		/// Parses an XML node that contains the beam settings and assigns it to the fields of the instance
		/// </summary>
		/// <param name="node">The node to parse</param>
		public void Deserialize(XmlNode node)
		{
			try
			{
				// A missing attribute makes Attributes[...] null and throws; that and an unknown
				// name both end as "Invalid beam type".
				string beamTypeString = node.Attributes["BeamType"].InnerText;
				// Enum.Parse is case-sensitive here and also accepts numeric strings.
				beamType = (Rendario.Common.Metadata.BeamType) Enum.Parse(typeof (Rendario.Common.Metadata.BeamType), beamTypeString);
			}
			catch (Exception exc)
			{
				throw new ConfigurationErrorsException("Invalid beam type", exc);
			}

			foreach (XmlNode rootNode in node.ChildNodes)
			{
				switch (rootNode.Name)
				{
					case "SettlingTimes":
						BeamSettlingTimes settlingTimes = new BeamSettlingTimes();
						settlingTimes.Deserialize(rootNode);
						beamSettlingTimes = settlingTimes;
						break;

					case "BeamTiltAngle":
					    try
					    {
					        beamTiltAngle = Convert.ToDouble(rootNode.InnerText, CultureInfo.InvariantCulture);
					    }
					    catch (Exception exc)
					    {
					        throw new ConfigurationErrorsException("Invalid BeamTiltAngle value", exc);
					    }
					    break;
				}
			}
		}

		public object Clone()
		{
			BeamSettings copy = (BeamSettings)MemberwiseClone();

			if (beamSettlingTimes != null)
			{
				copy.beamSettlingTimes = (BeamSettlingTimes)beamSettlingTimes.Clone();
			}
			return copy;
		}

		#endregion // IDeserialize Members
	}

	#endregion // BeamSettings class

	#region BeamSettlingTimes class

	/// <summary>
	/// Class to store and validate the beam settling times
	/// </summary>
	/// <remarks>
	/// Note: BeamSettlingTimes class does not have to be serializable since it does not have non-serializable members, does not have
	/// derived classes, and there is no explicit serialization or deserialization. No section that invokes the .NET configuration
	/// system needs that class to be serializable. In addition, the class is marked as serializable to make any potential
	/// serialization in future versions simpler and to make any potential derived classes simpler.
	/// </remarks>
	[Serializable]
	public class BeamSettlingTimes : IDeserialize, ICloneable
	{
		/// <summary>
		/// Fixed here and applied after each parse, overriding any tolerance the settling times XML
		/// might carry.
		/// </summary>
		private const double highVoltageRelativeTolerance = 0.05; // 5%
		private const double beamCurrentRelativeTolerance = 0.1; // 10%

		private ValueChangeSettlingTimes beamCurrentSettlingTimes = null;
		private ValueChangeSettlingTimes highVoltageSettlingTimes = null;
		
		/// <summary>
		/// Gets beam current settling times
		/// </summary>
		public ValueChangeSettlingTimes BeamCurrentSettlingTimes
		{
			get { return beamCurrentSettlingTimes; }

			set { beamCurrentSettlingTimes = value; }
		}

		/// <summary>
		/// Gets beam high settling times
		/// </summary>
		public ValueChangeSettlingTimes HighVoltageSettlingTimes
		{
			get { return highVoltageSettlingTimes; }

            set { highVoltageSettlingTimes = value; }
		}

		#region IDeserialize Members

		/// <summary>
		/// Parses an XML node that contains the beam settings and assigns it to the fields of the instance
		/// </summary>
		/// <param name="node">The node to parse</param>
		public void Deserialize(XmlNode node)
		{
			foreach (XmlNode rootNode in node.ChildNodes)
			{
				switch (rootNode.Name)
				{
					case "BeamCurrentSettlingTimes":
						beamCurrentSettlingTimes = new ValueChangeSettlingTimes();
						beamCurrentSettlingTimes.Deserialize(rootNode);
						// Tolerance is set after Deserialize so it is not overwritten by parsing.
						beamCurrentSettlingTimes.SetRelativeTolerance(beamCurrentRelativeTolerance, beamCurrentRelativeTolerance);
						break;

					case "HighVoltageSettlingTimes":
						highVoltageSettlingTimes = new ValueChangeSettlingTimes();
						highVoltageSettlingTimes.Deserialize(rootNode);
						highVoltageSettlingTimes.SetRelativeTolerance(highVoltageRelativeTolerance, highVoltageRelativeTolerance);
						break;
				}
			}
		}

		public object Clone()
		{
			BeamSettlingTimes copy = (BeamSettlingTimes) MemberwiseClone();

			if (beamCurrentSettlingTimes != null)
			{
				copy.beamCurrentSettlingTimes = (ValueChangeSettlingTimes) beamCurrentSettlingTimes.Clone();
			}

			if (highVoltageSettlingTimes != null)
			{
				copy.highVoltageSettlingTimes = (ValueChangeSettlingTimes)highVoltageSettlingTimes.Clone();
			}
			return copy;
		}

		#endregion // IDeserialize Members
	}

	#endregion // BeamSettlingTimes class

	#region GasInjectionSettings class

	/// <summary>
	/// Class to manage the gas injection system settings
	/// </summary>
	/// <remarks>Note: GasInjectionSettings class does not have to be serializable since it does not have derived classes.
	/// However, the class is marked as serializable to make any potential serialization in future versions simpler.</remarks>
	[Serializable]
	public class GasInjectionSettings : IDeserialize, ICloneable
	{
		private GisSettings gisSettings = null;
		private MultiGisSettings multigisSettings = null;

		/// <summary>
		/// Gets the settings for Gas Injection System
		/// </summary>
		public GisSettings GisSettings
		{
			get { return gisSettings; }
		}

		/// <summary>
		/// Gets the settings for Multi Gas Injection System
		/// </summary>
		public MultiGisSettings MultiGISSettings
		{
			get { return multigisSettings; }
		}

		#region IDeserialize Members

		/// <summary>
		/// Parses an XML node that contains the GIS settings and assigns it to the fields of the instance
		/// </summary>
		/// <param name="node">The node to parse</param>
		public void Deserialize(XmlNode node)
		{
			foreach (XmlNode rootNode in node.ChildNodes)
			{
				switch (rootNode.Name)
				{
						// Single GIS
					case "GIS":
						// A repeated GIS element replaces the earlier one; the last one wins.
						GisSettings gisSettings = new GisSettings();
						gisSettings.Deserialize(rootNode);
						this.gisSettings = gisSettings;
						break;

						// Multi GIS
					case "MGIS":
						MultiGisSettings multigisSettings = new MultiGisSettings();
						multigisSettings.Deserialize(rootNode);
						this.multigisSettings = multigisSettings;
						break;
				}
			}
		}

		public object Clone()
		{
			GasInjectionSettings copy = (GasInjectionSettings)MemberwiseClone();

			if (gisSettings != null)
			{
				copy.gisSettings = (GisSettings)gisSettings.Clone();
			}

			if (multigisSettings != null)
			{
				copy.multigisSettings = (MultiGisSettings)multigisSettings.Clone();
			}
			return copy;
		}

		#endregion // IDeserialize Members
	}

	#endregion // GasInjectionSettings class

	#region GISSettings class

	/// <summary>
	/// Class to manage the settings for the Gas Injection System
	/// </summary>
	/// <remarks>
	/// Note: GisSettings class does not have to be serializable since it does not have derived classes. However, the
	/// class is marked as serializable to make any potential serialization in future versions simpler.
	/// </remarks>
	[Serializable]
	public class GisSettings : IDeserialize, ICloneable
	{
		/// <summary>
		/// Never filled by Deserialize, so the dictionary is empty unless callers add to it; it is
		/// returned by reference, not copied.
		/// </summary>
		private readonly Dictionary<string, Point> gisOffsets = new Dictionary<string, Point>();

		private double needleInsertDelayTime;
		private double needleRetractDelayTime;

		private uint temperatureSetpointWaitTimeout;
		private bool isTemperatureSetpointWaitTimeoutSet = false;

		private uint maximumTemperatureSettlingTime;
		private bool isMaximumTemperatureSettlingTimeSet = false;

		private uint multigisHeatCoolTimeout;
		private bool isMultiGISHeatCoolTimeoutSet = false;

		/// <summary>
		/// Gets the needle insert delay time in seconds
		/// </summary>
		public double NeedleInsertDelayTime
		{
			get  { return needleInsertDelayTime; }
		}

		/// <summary>
		/// Gets the needle retract delay time in seconds
		/// </summary>
		public double NeedleRetractDelayTime
		{
			get { return needleRetractDelayTime; }
		}

		/// <summary>
		/// Gets the Temperature set point wait timeout in seconds
		/// </summary>
		public uint TemperatureSetpointWaitTimeout
		{
			get { return temperatureSetpointWaitTimeout; }
		}

		/// <summary>
		/// Returns true if <seealso cref="TemperatureSetpointWaitTimeout"/> has been set
		/// </summary>
		public bool IsTemperatureSetpointWaitTimeoutSet
		{
			get { return isTemperatureSetpointWaitTimeoutSet; }
		}

		/// <summary>
		/// Gets the maximum temperature settling time in seconds
		/// </summary>
		public uint MaximumTemperatureSettlingTime
		{
			get { return maximumTemperatureSettlingTime; }
		}

		/// <summary>
		/// Returns true if <seealso cref="MaximumTemperatureSettlingTime"/> has been set
		/// </summary>
		public bool IsMaximumTemperatureSettlingTimeSet
		{
			get { return isMaximumTemperatureSettlingTimeSet; }
		}

		/// <summary>
		/// Gets the MultiGIS heat/cool timeout in seconds, i.e., the maximum time allowed for positing the
		/// requested irradiation needle
		/// </summary>
		public uint MultiGISHeatCoolTimeout
		{
			get { return multigisHeatCoolTimeout; }
		}

		/// <summary>
		/// Returns true if <seealso cref="MultiGISHeatCoolTimeout"/> has been set
		/// </summary>
		public bool IsMultiGISHeatCoolTimeoutSet
		{
			get { return isMultiGISHeatCoolTimeoutSet; }
		}
        
		/// <summary>
		/// Gets the dictionary containing offset values (in X and Y) for applications
		/// </summary>
		public Dictionary<string, Point> GisOffsets
		{
			get { return gisOffsets; }
		}

        #region IDeserialize Members

		/// <summary>
		/// Parses an XML node that contains the beam settings and assigns it to the fields of the instance
		/// </summary>
		/// <param name="node">The node to parse</param>
        public void Deserialize(XmlNode node)
		{
			// Tracks which attribute is being parsed so the error message names it.
			string item = string.Empty;

			try
			{
				// Parse mandatory items

				item = "NeedleInsertDelayTime";
				// A missing mandatory attribute gives null and throws, which is reported as
				// invalid settings for this item.
				string value = node.Attributes[item].InnerText;
				needleInsertDelayTime = Convert.ToDouble(value, CultureInfo.InvariantCulture);
							
				item = "NeedleRetractDelayTime";
				value = node.Attributes[item].InnerText;
				needleRetractDelayTime = Convert.ToDouble(value, CultureInfo.InvariantCulture);
				
				// Parse optional setpoints and assign defaults if they haven't been configured

				item = "WaitForTemperatureSetpointTimeout";
				XmlAttribute attribute = node.Attributes[item];

				if (attribute != null)
				{
					value = attribute.InnerText;
					// Convert.ToUInt32 rejects negative and out-of-range values by throwing, so
					// each is reported against this item.
					temperatureSetpointWaitTimeout = Convert.ToUInt32(value);
					isTemperatureSetpointWaitTimeoutSet = true;
				}

				item = "MaximumTemperatureSettlingTime";
				attribute = node.Attributes[item];

				if (attribute != null)
				{
					value = attribute.InnerText;
					maximumTemperatureSettlingTime = Convert.ToUInt32(value);
					isMaximumTemperatureSettlingTimeSet = true;
				}

				item = "MultiGISHeatCoolTimeout";  
				attribute = node.Attributes[item];

				if (attribute != null)
				{
					value = attribute.InnerText;
					multigisHeatCoolTimeout = Convert.ToUInt32(value);
					isMultiGISHeatCoolTimeoutSet = true;
				}
			}
			catch (Exception exc)
			{
				string message = string.Format("Invalid '{0}' settings", item);

				throw new ConfigurationErrorsException(message, exc);
			}
        }

        public object Clone()
        {
            // A shallow copy: gisOffsets is shared between the original and the copy.
            return MemberwiseClone();
        }
		#endregion // IDeserialize Members
	}

	#endregion // GISSettings class

	#region MultiGISSettings class

	/// <summary>
	/// Class to manage the settings for the Gas Injection System
	/// </summary>
	/// <remarks>
	/// Note: MultiGisSettings class does not have to be serializable since it does not have derived classes. However, the
	/// class is marked as serializable to make any potential serialization in future versions simpler.
	/// </remarks>
	[Serializable]
	public class MultiGisSettings : IDeserialize, ICloneable
	{
		private uint heatCoolTimeout;
		private bool isHeatCoolTimeoutSet = false;

		private uint injectTimeout;
		private bool isInjectTimeoutSet = false;

		private uint insertTimeout;
		private bool isInsertTimeoutSet = false;

		private uint retractTimeout;
		private bool isRetractTimeoutSet = false;

		/// <summary>
		/// Gets the MulitGIS timeout value for heating/cooling operation
		/// </summary>
		public uint HeatCoolTimeout
		{
			get { return heatCoolTimeout; }
		}

		/// <summary>
		/// Returns true if <seealso cref="HeatCoolTimeout"/> has been set
		/// </summary>
		public bool IsHeatCoolTimeoutSet
		{
			get { return isHeatCoolTimeoutSet; }
		}

		/// <summary>
		/// Gets the MulitGIS timeout value for inject operation
		/// </summary>
		public uint InjectTimeout
		{
			get { return injectTimeout; }
		}

		/// <summary>
		/// Returns true if <seealso cref="InjectTimeout"/> has been set
		/// </summary>
		public bool IsInjectTimeoutSet
		{
			get { return isInjectTimeoutSet; }
		}

		/// <summary>
		/// Gets the MulitGIS timeout value for retract operation
		/// </summary>
		public uint RetractTimeout
		{
			get { return retractTimeout; }
		}

		/// <summary>
		/// Returns true if <seealso cref="RetractTimeout"/> has been set
		/// </summary>
		public bool IsRetractTimeoutSet
		{
			get { return isRetractTimeoutSet; }
		}

		/// <summary>
		/// Gets the MulitGIS timeout value for insert operation
		/// </summary>
		public uint InsertTimeout
		{
			get { return insertTimeout; }
		}

		/// <summary>
		/// Returns true if <seealso cref="InsertTimeout"/> has been set
		/// </summary>
		public bool IsInsertTimeoutSet
		{
			get { return isInsertTimeoutSet; }
		}

		#region IDeserialize Members

		/// <summary>
		/// Parses an XML node that contains the beam settings and assigns it to the fields of the instance
		/// </summary>
		/// <param name="node">The node to parse</param>
		public void Deserialize(XmlNode node)
		{
			string item = string.Empty;

			try
			{
				// Parse optional setpoints and assign defaults if they haven't been configured

				item = "HeatCoolTimeout";
				XmlAttribute attribute = node.Attributes[item];

				if (attribute != null)  
				{
					string value = attribute.InnerText;
					heatCoolTimeout = Convert.ToUInt32(value);
					isHeatCoolTimeoutSet = true;
				}

				item = "InjectTimeout";
				attribute = node.Attributes[item];

				if (attribute != null)
				{
					string value = attribute.InnerText;
					injectTimeout = Convert.ToUInt32(value);
					isInjectTimeoutSet = true;
				}

				item = "InsertTimeout";
				attribute = node.Attributes[item];

				if (attribute != null)
				{
					string value = attribute.InnerText;
					insertTimeout = Convert.ToUInt32(value);
					isInsertTimeoutSet = true;
				}

				item = "RetractTimeout";
				attribute = node.Attributes[item];

				if (attribute != null)
				{
					string value = attribute.InnerText;
					retractTimeout = Convert.ToUInt32(value);
					isRetractTimeoutSet = true;
				}
			}
			catch (Exception exc)
			{
				string message = string.Format("Invalid '{0}' settings", item);

				throw new ConfigurationErrorsException(message, exc);
			}
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
        #endregion // IDeserialize Members
	}

	#endregion // MultiGISSettings class

	#region PositioningSettings class

	/// <summary>
	/// Class to manage the settings for positioning the stage and the beam
	/// </summary>
	/// <remarks>Note: PositioningSettings class does not have to be serializable since it does not have derived classes.
	/// However, the class is marked as serializable to make any potential serialization in future versions simpler.</remarks>
	[Serializable]
	public class PositioningSettings : IDeserialize, ICloneable
	{
		private double motionStabilizeDelayTime;
		private StageAxesSettlingTimes stageAxesSettlingTimes;

		/// <summary>
		/// Gets the motion stabilize delay time
		/// </summary>
		public double MotionStabilizeDelayTime
		{
			get { return motionStabilizeDelayTime; }
		}

		/// <summary>
		/// Gets the settling times of the stage axes
		/// </summary>
		public StageAxesSettlingTimes StageAxesSettlingTimes
		{
			get { return stageAxesSettlingTimes; }
		}

		#region IDeserialize Members

		/// <summary>
		/// Parses an XML node that contains the positioning settings
		/// </summary>
		/// <param name="node">The node to parse</param>
		public void Deserialize(XmlNode node)
        {
			try
			{
				// Parse mandatory items

				string value = node.Attributes["MotionStabilizeDelayTime"].InnerText;
				// XmlConvert is culture-invariant, so "0.5" parses the same on every locale.
				motionStabilizeDelayTime = XmlConvert.ToDouble(value);
			}
			catch (Exception exc)
			{
				throw new ConfigurationErrorsException("Invalid positioning 'MotionStabilizeDelayTime' value", exc);
			}

			foreach (XmlNode rootNode in node.ChildNodes)
			{
				switch (rootNode.Name)
				{
					case "StageAxesSettlingTimes":
						StageAxesSettlingTimes stageAxes = new StageAxesSettlingTimes();
						stageAxes.Deserialize(rootNode);
						// Stays null when no StageAxesSettlingTimes element is present.
						this.stageAxesSettlingTimes = stageAxes;
						break;
				}
			}
        }

		/// <summary>
		/// Clones an instance of the object
		/// </summary>
		/// <returns>Cloned instance</returns>
        public object Clone()
        {
			PositioningSettings copy = (PositioningSettings)MemberwiseClone();

			if (stageAxesSettlingTimes != null)
			{
				copy.stageAxesSettlingTimes = (StageAxesSettlingTimes)stageAxesSettlingTimes.Clone();
			}
			return copy;
        }
        #endregion // IDeserialize Members
	}

	#endregion // PositioningSettings class

	#region StageAxesSettlingTimes class

	/// <summary>
	/// Class to store and validate the settling times of individual stage axes
	/// </summary>
	/// <remarks>Note: StageAxesSettlingTimes class does not have to be serializable since it does not have derived classes.
	/// However, the class is marked as serializable to make any potential serialization in future versions simpler.</remarks>
	[Serializable]
	public class StageAxesSettlingTimes : IDeserialize, ICloneable
	{
		private StageAxisSettlingTimes tiltAxisSettlingTimes = null;

		/// <summary>
		/// Gets the settling times of a stage axis
		/// </summary>
		/// <param name="axis">The stage axis</param>
		/// <returns>The settling times of the stage axis, null will be returned if the specified stage axis is undefined or unknown</returns>
		public StageAxisSettlingTimes GetStageAxisSettlingTimes(StageAxisMask axis)
		{
			StageAxisSettlingTimes stageAxisSettlingTimes = null;
			switch (axis)
			{
				// Only the tilt axis is configured; every other axis returns null.
				case StageAxisMask.AT:
                    stageAxisSettlingTimes = tiltAxisSettlingTimes;
					break;
			}
			
			return stageAxisSettlingTimes;
		}

		#region IDeserialize Members

		/// <summary>
		/// Parses an XML node that contains the beam settings and assigns it to the fields of the instance
		/// </summary>
		/// <param name="node">The node to parse</param>
		public void Deserialize(XmlNode node)
		{
			foreach (XmlNode rootNode in node.ChildNodes)
			{
				switch (rootNode.Name)
				{
					case "TiltAxisSettlingTimeRanges":
						StageAxisSettlingTimes stageAxisSettlingTimes = new StageAxisSettlingTimes();
						// The element and attribute names for the ranges are passed in, so other
						// axes can reuse the same parser with their own names.
						stageAxisSettlingTimes.Deserialize(rootNode, "SettlingTimeAngleRange", "MinimumMovementAngle",
							"MaximumMovementAngle", "SettlingTime");
						this.tiltAxisSettlingTimes = stageAxisSettlingTimes;
						break;
				}
			}
		}

		public object Clone()
		{
			StageAxesSettlingTimes copy = (StageAxesSettlingTimes)MemberwiseClone();

			if (tiltAxisSettlingTimes != null)
			{
				copy.tiltAxisSettlingTimes = (StageAxisSettlingTimes)tiltAxisSettlingTimes.Clone();
			}
			return copy;
		}
		#endregion // IDeserialize Members
	}

	#endregion // StageAxesSettlingTimes class

    #region LoginSetting class

    [Serializable]
    public class LoginSetting : ICloneable
    {
        private string name = null;
        /// <summary>
        /// Holds the Password attribute text unchanged; nothing here decrypts it.
        /// </summary>
        private string encryptedPassword = null;

        public LoginSetting()
        { }

        public LoginSetting(string name, string encryptedPassword)
        {
            this.name = name;
            this.encryptedPassword = encryptedPassword;
        }

        [System.Xml.Serialization.XmlAttribute("User")]
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        [System.Xml.Serialization.XmlAttribute("Password")]
        public string EncryptedPassword
        {
            get { return this.encryptedPassword; }
            set { this.encryptedPassword = value; }
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
    #endregion //class LoginSetting : ICloneable
    #endregion // Class definitions
}
