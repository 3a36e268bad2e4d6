/*
 * Tests loading SALConfiguration from XML files and from the application configuration file. The
 * constants are XML fragments, one per section. Read writes a string to a temporary file, loads it
 * with CreateFromXMLFile and deletes the file whatever happens, and ReadWhole wraps all four
 * fragments in one root element. The cases check parsed values, culture-independent decimals,
 * rejection of invalid input as ConfigurationErrorsException, that Clone yields a copy independent
 * of the original, and how the value-change and tilt settling-time lookups pick a time.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;
using Rendario.Applications.SAL;
using Rendario.Applications.SAL.Infrastructure;
using Rendario.Common.Metadata;
using Xunit;

namespace Rendario.Applications.Tests
{
    public class SALConfigurationTests
    {
        /// <summary>
        /// Two logins separated by an XML comment; the reader has to skip the comment and keep
        /// both, in order.
        /// </summary>
        const string Connection = "<Connection><ServerAddress>sal-server</ServerAddress><LoginSettings>" +
            "<Login User='operator' Password='op-secret' /><!-- service login --><Login User='service' Password='svc-secret' /></LoginSettings></Connection>";
        /// <summary>
        /// Electron has both settling-time groups with one entry each; Ion has only a tilt angle,
        /// so its high-voltage group reads as null.
        /// </summary>
        const string Beams = "<BeamSettingsGroup><BeamSettings BeamType='Electron'><SettlingTimes>" +
            "<HighVoltageSettlingTimes DefaultSettlingTime='100'><SettlingTime FromValue='1000' ToValue='30000' SettlingTime='500' /></HighVoltageSettlingTimes>" +
            "<BeamCurrentSettlingTimes DefaultSettlingTime='50'><SettlingTime FromValue='1' ToValue='10' SettlingTime='200' /></BeamCurrentSettlingTimes>" +
            "</SettlingTimes><BeamTiltAngle>0</BeamTiltAngle></BeamSettings>" +
            "<BeamSettings BeamType='Ion'><BeamTiltAngle>52</BeamTiltAngle></BeamSettings></BeamSettingsGroup>";
        /// <summary>
        /// GIS sets only the temperature-setpoint timeout and MGIS only heat/cool and insert, so
        /// the other IsSet flags stay false.
        /// </summary>
        const string Gas = "<GasInjection><GIS NeedleInsertDelayTime='2.5' NeedleRetractDelayTime='1.5' WaitForTemperatureSetpointTimeout='300' />" +
            "<MGIS HeatCoolTimeout='600' InsertTimeout='30' /></GasInjection>";
        /// <summary>
        /// Tilt ranges of 0 to 5 and 10 to 60 degrees leave a gap from 5 to 10 and everything above
        /// 60, both answered by the default 1000 ms.
        /// </summary>
        const string Positioning = "<Positioning MotionStabilizeDelayTime='0.5'><StageAxesSettlingTimes>" +
            "<TiltAxisSettlingTimeRanges DefaultSettlingTime='1000'>" +
            "<SettlingTimeAngleRange MinimumMovementAngle='0' MaximumMovementAngle='5' SettlingTime='2000' />" +
            "<SettlingTimeAngleRange MinimumMovementAngle='10' MaximumMovementAngle='60' SettlingTime='4000' />" +
            "</TiltAxisSettlingTimeRanges></StageAxesSettlingTimes></Positioning>";

        static SALConfiguration Read(string content)
        {
            string fileName = Path.GetTempFileName();
            // Null content leaves the name of a file that no longer exists, to exercise the
            // missing-file case.
            if (content == null)
            {
                File.Delete(fileName);
            }
            else
            {
                File.WriteAllText(fileName, content);
            }
            try
            {
                return SALConfiguration.CreateFromXMLFile(fileName);
            }
            finally
            {
                // Runs even when parsing throws; deleting a file that is already gone does not
                // throw.
                File.Delete(fileName);
            }
        }

        static SALConfiguration ReadWhole()
        {
            return Read("<SALConfiguration>" + Connection + Beams + Gas + Positioning + "</SALConfiguration>");
        }

        [Fact]
        public void CreateFromXMLFileReadsEverySection()
        {
            SALConfiguration configuration = ReadWhole();

            Assert.Equal("sal-server", configuration.ConnectionSettings.ServerAddress);
            IList<LoginSetting> logins = configuration.ConnectionSettings.LoginSettings;
            Assert.Equal(2, logins.Count);
            Assert.Equal("operator", logins[0].Name);
            Assert.Equal("service", logins[1].Name);
            // The password attribute is exposed as EncryptedPassword with its text unchanged.
            Assert.Equal("svc-secret", logins[1].EncryptedPassword);

            IBeamSettings electron = configuration.BeamSettingsCollection[BeamType.Electron];
            Assert.Equal(BeamType.Electron, electron.BeamType);
            Assert.Equal(0.0, electron.BeamTiltAngle);
            Assert.Equal(500, electron.BeamSettlingTimes.HighVoltageSettlingTimes.GetSettlingTime(1000, 30000));
            Assert.Equal(200, electron.BeamSettlingTimes.BeamCurrentSettlingTimes.GetSettlingTime(1, 10));
            IBeamSettings ion = configuration.BeamSettingsCollection[BeamType.Ion];
            Assert.Equal(52.0, ion.BeamTiltAngle);
            Assert.Null(ion.BeamSettlingTimes.HighVoltageSettlingTimes);

            GisSettings gis = configuration.GasInjectionSettings.GisSettings;
            Assert.Equal(2.5, gis.NeedleInsertDelayTime);
            Assert.Equal(1.5, gis.NeedleRetractDelayTime);
            Assert.Equal(300u, gis.TemperatureSetpointWaitTimeout);
            Assert.True(gis.IsTemperatureSetpointWaitTimeoutSet);
            Assert.False(gis.IsMaximumTemperatureSettlingTimeSet);
            Assert.False(gis.IsMultiGISHeatCoolTimeoutSet);
            MultiGisSettings mgis = configuration.GasInjectionSettings.MultiGISSettings;
            Assert.Equal(600u, mgis.HeatCoolTimeout);
            Assert.Equal(30u, mgis.InsertTimeout);
            Assert.True(mgis.IsHeatCoolTimeoutSet && mgis.IsInsertTimeoutSet);
            Assert.False(mgis.IsInjectTimeoutSet || mgis.IsRetractTimeoutSet);

            Assert.Equal(0.5, configuration.PositioningSettings.MotionStabilizeDelayTime);
            // 30 degrees falls in the 10 to 60 range, so the tilt axis gives 4000.
            Assert.Equal(4000, configuration.PositioningSettings.StageAxesSettlingTimes.GetStageAxisSettlingTimes(StageAxisMask.AT).GetSettlingTime(30));
        }

        [Fact]
        public void CreateFromAppConfigFileReadsTheSection()
        {
            // Relies on the test project's own configuration file holding a SAL section with an
            // operator login, ion tilt 52, no electron beam and a 0.25 stabilize delay.
            SALConfiguration configuration = SALConfiguration.CreateFromAppConfigFile();

            Assert.Equal("operator", configuration.ConnectionSettings.LoginSettings[0].Name);
            Assert.Equal(52.0, configuration.BeamSettingsCollection[BeamType.Ion].BeamTiltAngle);
            Assert.Null(configuration.BeamSettingsCollection[BeamType.Electron]);
            Assert.Equal(0.25, configuration.PositioningSettings.MotionStabilizeDelayTime);
        }

        [Fact]
        public void DecimalsAreReadWithADotUnderACommaCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // German culture uses a comma as its decimal separator, so reading "52.5" with the
            // current culture would fail or misread it; the values must still come back as 52.5,
            // 2.5 and so on.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                SALConfiguration configuration = Read("<SALConfiguration><BeamSettingsGroup><BeamSettings BeamType='Ion'><SettlingTimes>" +
                    "<BeamCurrentSettlingTimes DefaultSettlingTime='0.5'><SettlingTime FromValue='0.1' ToValue='1.5' SettlingTime='2.5' /></BeamCurrentSettlingTimes>" +
                    "</SettlingTimes><BeamTiltAngle>52.5</BeamTiltAngle></BeamSettings></BeamSettingsGroup>" + Gas + "</SALConfiguration>");

                IBeamSettings ion = configuration.BeamSettingsCollection[BeamType.Ion];
                Assert.Equal(52.5, ion.BeamTiltAngle);
                Assert.Equal(2.5, ion.BeamSettlingTimes.BeamCurrentSettlingTimes.GetSettlingTime(0.1, 1.5));
                // 5 to 6 matches no entry, so the group's default of 0.5 is returned.
                Assert.Equal(0.5, ion.BeamSettlingTimes.BeamCurrentSettlingTimes.GetSettlingTime(5, 6));
                Assert.Equal(2.5, configuration.GasInjectionSettings.GisSettings.NeedleInsertDelayTime);
                Assert.Equal(1.5, configuration.GasInjectionSettings.GisSettings.NeedleRetractDelayTime);
            }
            finally
            {
                // Restores the thread culture so later tests on this thread are unaffected.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Each input must throw: a missing file, unclosed XML, a connection with only a server
        /// address, an unknown beam type, the same beam type twice, a negative GIS time, and an
        /// empty positioning element.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("<SALConfiguration><Connection>")]
        [InlineData("<SALConfiguration><Connection><ServerAddress>sal-server</ServerAddress></Connection></SALConfiguration>")]
        [InlineData("<SALConfiguration><BeamSettingsGroup><BeamSettings BeamType='Laser' /></BeamSettingsGroup></SALConfiguration>")]
        [InlineData("<SALConfiguration><BeamSettingsGroup><BeamSettings BeamType='Ion' /><BeamSettings BeamType='Ion' /></BeamSettingsGroup></SALConfiguration>")]
        [InlineData("<SALConfiguration><GasInjection><GIS NeedleInsertDelayTime='2' NeedleRetractDelayTime='1' MaximumTemperatureSettlingTime='-5' /></GasInjection></SALConfiguration>")]
        [InlineData("<SALConfiguration><Positioning /></SALConfiguration>")]
        public void InvalidConfigurationIsAConfigurationError(string content)
        {
            Assert.Throws<ConfigurationErrorsException>(() => Read(content));
        }

        [Fact]
        public void CloneKeepsTheOriginalApart()
        {
            SALConfiguration original = ReadWhole();
            // The copy is then loaded from another document, and every original value below is
            // checked, so the test fails if Deserialize on the copy reaches any object the
            // original still holds.
            SALConfiguration copy = (SALConfiguration)original.Clone();
            XmlDocument other = new XmlDocument();
            other.LoadXml("<SALConfiguration><Connection><ServerAddress>other</ServerAddress><LoginSettings><Login User='guest' Password='x' /></LoginSettings></Connection>" +
                "<GasInjection><GIS NeedleInsertDelayTime='9' NeedleRetractDelayTime='9' MaximumTemperatureSettlingTime='9' /><MGIS RetractTimeout='9' /></GasInjection>" +
                "<Positioning MotionStabilizeDelayTime='9'><StageAxesSettlingTimes /></Positioning></SALConfiguration>");

            // The other document has no beam group and an empty StageAxesSettlingTimes, yet the
            // original keeps its electron beam and tilt ranges.
            copy.Deserialize(other.DocumentElement);

            Assert.Equal(9, copy.GasInjectionSettings.GisSettings.NeedleInsertDelayTime);
            Assert.Equal("sal-server", original.ConnectionSettings.ServerAddress);
            Assert.Equal(2, original.ConnectionSettings.LoginSettings.Count);
            Assert.Equal(0.0, original.BeamSettingsCollection[BeamType.Electron].BeamTiltAngle);
            Assert.Equal(2.5, original.GasInjectionSettings.GisSettings.NeedleInsertDelayTime);
            Assert.False(original.GasInjectionSettings.GisSettings.IsMaximumTemperatureSettlingTimeSet);
            Assert.False(original.GasInjectionSettings.MultiGISSettings.IsRetractTimeoutSet);
            Assert.Equal(0.5, original.PositioningSettings.MotionStabilizeDelayTime);
            Assert.NotNull(original.PositioningSettings.StageAxesSettlingTimes.GetStageAxisSettlingTimes(StageAxisMask.AT));
        }

        [Fact]
        public void ValueChangeSettlingTimesUseTheFixedTolerances()
        {
            BeamSettlingTimes times = ReadWhole().BeamSettingsCollection[BeamType.Electron].BeamSettlingTimes;

            // 5% for the high voltage, 10% for the beam current: a 6% change matches the second only.
            Assert.Equal(500, times.HighVoltageSettlingTimes.GetSettlingTime(1040, 28600));
            // 1060 is 6% above 1000, beyond the 5% high-voltage tolerance, so the default of 100
            // is returned; 31600 is about 5.3% above 30000 and also misses.
            Assert.Equal(100, times.HighVoltageSettlingTimes.GetSettlingTime(1060, 30000));
            Assert.Equal(100, times.HighVoltageSettlingTimes.GetSettlingTime(1000, 31600));
            // 1.06 and 9.4 are each 6% off 1 and 10, inside the 10% beam-current tolerance, so the
            // entry's 200 applies; 11.2 is 12% off and gives the default of 50.
            Assert.Equal(200, times.BeamCurrentSettlingTimes.GetSettlingTime(1.06, 9.4));
            Assert.Equal(50, times.BeamCurrentSettlingTimes.GetSettlingTime(1, 11.2));
        }

        [Fact]
        public void StageAxesSettlingTimesCoverTheTiltAxisOnly()
        {
            // Range bounds are inclusive at both ends: 0 and 5 give 2000, 10 and 60 give 4000,
            // while 7 lies in the gap and 61 above the last range, so both get the default of
            // 1000.
            StageAxesSettlingTimes axes = ReadWhole().PositioningSettings.StageAxesSettlingTimes;
            StageAxisSettlingTimes tilt = axes.GetStageAxisSettlingTimes(StageAxisMask.AT);

            Assert.Equal(2000, tilt.GetSettlingTime(0));
            Assert.Equal(2000, tilt.GetSettlingTime(5));
            Assert.Equal(1000, tilt.GetSettlingTime(7));
            Assert.Equal(4000, tilt.GetSettlingTime(10));
            Assert.Equal(4000, tilt.GetSettlingTime(60));
            Assert.Equal(1000, tilt.GetSettlingTime(61));
            // An axis with no configured ranges gives null rather than a default.
            Assert.Null(axes.GetStageAxisSettlingTimes(StageAxisMask.X));
        }
    }
}
