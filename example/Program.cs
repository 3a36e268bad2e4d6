using System;
using System.Configuration;
using System.Globalization;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.ServiceModel;
using Rendario.Applications.SAL;
using Rendario.Applications.SAL.Infrastructure;
using Rendario.Applications.Stubs;
using Rendario.Applications.xTUIServices;
using Rendario.Common.Metadata;

namespace Rendario.Applications.Example
{
    /// <summary>
    /// Does the part of the programs that use the libraries: reads the SAL configuration, plays the operator-assistance
    /// form and an application of the manual match, and hosts and calls the user interface's services.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Base address shared by the three WCF endpoints; each contract appends its own path, and
        /// the clients build the same strings, so host and client addresses must change together.
        /// </summary>
        const string UserInterfaceAddress = "net.tcp://localhost:5351/";

        /// <summary>
        /// Returns the process exit code: 1 when the configuration cannot be read, 0 after all
        /// three parts have run.
        /// </summary>
        static int Main(string[] args)
        {
            SALConfiguration configuration;
            try
            {
                // Only the first argument is used, as the path of an XML configuration file; with
                // no argument the SAL section of the application's own configuration file is read.
                configuration = args.Length > 0 ? SALConfiguration.CreateFromXMLFile(args[0]) : SALConfiguration.CreateFromAppConfigFile();
            }
            catch (ConfigurationErrorsException exc)
            {
                // Only ConfigurationErrorsException is caught; the tests show CreateFromXMLFile
                // raises it for a missing file, malformed XML and invalid values, while any other
                // exception still ends the process.
                Console.WriteLine("Configuration error: {0}", exc.Message);
                // The inner exception's message is printed as well, one level deep only.
                if (exc.InnerException != null)
                {
                    Console.WriteLine("  {0}", exc.InnerException.Message);
                }
                return 1;
            }

            // The manual match waits on console input, so the configuration is fully printed
            // before the operator is asked anything.
            PrintConfiguration(configuration);
            ManualMatch();
            UserInterfaceServices();
            return 0;
        }

        #region SAL configuration

        /// <summary>
        /// Prints connection, beam, gas-injection and positioning settings; the sections that may
        /// be absent are checked for null, while PositioningSettings itself is read without a
        /// check.
        /// </summary>
        static void PrintConfiguration(SALConfiguration configuration)
        {
            Console.WriteLine("SAL server address: {0}", configuration.ConnectionSettings.ServerAddress);
            foreach (LoginSetting login in configuration.ConnectionSettings.LoginSettings)
            {
                Console.WriteLine("Login user: {0}", login.Name);
            }

            // Walks every BeamType value, so an added enum member is printed too; the indexer
            // gives null for a beam with no BeamSettings element, as the app-config test shows for
            // the electron beam.
            foreach (BeamType beamType in Enum.GetValues(typeof(BeamType)))
            {
                IBeamSettings beam = configuration.BeamSettingsCollection[beamType];
                if (beam == null)
                {
                    Console.WriteLine("{0} beam: not configured", beamType);
                    continue;
                }
                Console.WriteLine("{0} beam: tilt angle {1}", beamType, beam.BeamTiltAngle);
                // Each array is a sequence of values the beam passes through; PrintValueChanges
                // prints one settling time per consecutive pair, so four high-voltage values give
                // three lines: 5000 to 30000, 30000 to 5000, 5000 to 2000.
                PrintValueChanges("high voltage", beam.BeamSettlingTimes.HighVoltageSettlingTimes, new[] { 5000.0, 30000.0, 5000.0, 2000.0 });
                PrintValueChanges("beam current", beam.BeamSettlingTimes.BeamCurrentSettlingTimes, new[] { 1E-10, 1E-09, 1E-10 });
            }

            // GIS and MGIS are separate optional elements under GasInjection, so each may be null
            // independently of the other.
            GisSettings gis = configuration.GasInjectionSettings.GisSettings;
            if (gis != null)
            {
                // Each timeout goes with its IsSet flag because an unset timeout still holds a
                // uint value that would otherwise print as a number.
                Console.WriteLine("GIS timeouts: temperature setpoint wait {0}, maximum temperature settling {1}, MultiGIS heat/cool {2}",
                    Timeout(gis.TemperatureSetpointWaitTimeout, gis.IsTemperatureSetpointWaitTimeoutSet),
                    Timeout(gis.MaximumTemperatureSettlingTime, gis.IsMaximumTemperatureSettlingTimeSet),
                    Timeout(gis.MultiGISHeatCoolTimeout, gis.IsMultiGISHeatCoolTimeoutSet));
            }
            MultiGisSettings mgis = configuration.GasInjectionSettings.MultiGISSettings;
            if (mgis != null)
            {
                Console.WriteLine("MGIS timeouts: heat/cool {0}, inject {1}, insert {2}, retract {3}",
                    Timeout(mgis.HeatCoolTimeout, mgis.IsHeatCoolTimeoutSet), Timeout(mgis.InjectTimeout, mgis.IsInjectTimeoutSet),
                    Timeout(mgis.InsertTimeout, mgis.IsInsertTimeoutSet), Timeout(mgis.RetractTimeout, mgis.IsRetractTimeoutSet));
            }

            PositioningSettings positioning = configuration.PositioningSettings;
            Console.WriteLine("Motion stabilize delay: {0}", positioning.MotionStabilizeDelayTime);
            // Only the tilt axis (StageAxisMask.AT) carries settling ranges in the tests, where X
            // gives null; StageAxesSettlingTimes itself may also be absent, hence both checks.
            StageAxisSettlingTimes tilt = positioning.StageAxesSettlingTimes == null ? null
                : positioning.StageAxesSettlingTimes.GetStageAxisSettlingTimes(StageAxisMask.AT);
            if (tilt != null)
            {
                // With the test configuration's ranges (0 to 5 degrees 2000 ms, 10 to 60 degrees
                // 4000 ms, default 1000 ms), these angles would print 2000, 4000, 4000 and 1000.
                foreach (double angle in new[] { 2.0, 10.0, 30.0, 90.0 })
                {
                    Console.WriteLine("Tilt axis: a move of {0} degrees settles in {1} ms", angle, tilt.GetSettlingTime(angle));
                }
            }
        }

        static void PrintValueChanges(string name, ValueChangeSettlingTimes settlingTimes, double[] values)
        {
            // Null means the beam element had no such settling-time group, as with the ion beam in
            // the tests.
            if (settlingTimes == null)
            {
                Console.WriteLine("  {0}: no settling times", name);
                return;
            }
            // Starting at 1 pairs each value with its predecessor; an array of length 0 or 1
            // prints nothing.
            for (int i = 1; i < values.Length; i++)
            {
                Console.WriteLine("  {0} {1} -> {2}: settles in {3} ms", name, values[i - 1], values[i], settlingTimes.GetSettlingTime(values[i - 1], values[i]));
            }
        }

        /// <summary>
        /// Formats a timeout in seconds: (300, true) gives "300 s" and (300, false) gives "not
        /// set", the value being ignored whenever the flag is clear.
        /// </summary>
        static string Timeout(uint timeout, bool isSet)
        {
            return isSet ? timeout + " s" : "not set";
        }

        #endregion SAL configuration

        #region Manual match

        /// <summary>
        /// Plays both ends of the manual match in one process. The form side registers a TCP
        /// channel, hooks the three request events to console prompts and marshals the object. The
        /// application side then reaches it through a proxy for a synchronous feature find, an
        /// asynchronous one, a point request and a region-of-interest request, in that order. The
        /// object is disconnected at the end, but the channel stays registered for the rest of the
        /// process.
        /// </summary>
        static void ManualMatch()
        {
            ManualMatchRemoteObjectConnectionHelper helper = new ManualMatchRemoteObjectConnectionHelper();
            // The connecting string holds host, port and object name, and the channel below
            // listens on the helper's port, so both sides agree.
            string url = helper.GetConnectingString();

            // The operator-assistance form publishes the remote object and answers its requests.
            ChannelServices.RegisterChannel(new TcpChannel(int.Parse(helper.ManualMatchRemoteObjectPCPort)), false);
            ManualMatchRemoteObject form = new ManualMatchRemoteObject();
            // Each handler runs when a request arrives; a null answer from AskOperator means the
            // operator cancelled, and the matching Cancel method ends that request instead of
            // setting a result.
            form.OnAskForFeatureFindArrive += (appName, beamIndex) =>
            {
                double[,] answer = AskOperator(string.Format("{0} asks to find a feature with beam {1}", appName, beamIndex), 1, 2);
                if (answer == null)
                {
                    form.CancelFeatureFindProcess();
                    return;
                }
                // Location first, then Done, the same order the synchronous test's handler uses.
                form.SetPositionLocation(answer[0, 0], answer[0, 1]);
                form.Done = true;
            };
            form.OnAskForPointRequestArrive += (appName, beamIndex, count) =>
            {
                // Points are asked as count rows of x y, so the answer is count by 2.
                double[,] answer = AskOperator(string.Format("{0} asks for {1} points with beam {2}", appName, count, beamIndex), count, 2);
                if (answer == null)
                {
                    form.CancelAskForPointProcess();
                    return;
                }
                form.SetAskForPointLocation(answer);
            };
            form.OnAskForRegionOfInterestRequestArrive += (appName, beamIndex, count) =>
            {
                // Each region is one row of two corners, x1 y1 x2 y2, so the answer is count by 4.
                double[,] answer = AskOperator(string.Format("{0} asks for {1} regions of interest with beam {2}", appName, count, beamIndex), count, 4);
                if (answer == null)
                {
                    form.CancelAskForRegionOfIntrestProcess();
                    return;
                }
                form.SetAskForRegionOfInterest(answer);
            };
            // Remoting takes the object URI without the leading slash: a URL path of
            // "/ManualMatchRemoteType" becomes "ManualMatchRemoteType".
            RemotingServices.Marshal(form, new Uri(url).AbsolutePath.TrimStart('/'));

            // An application reaches it through a proxy.
            IManualMatchRemoteObject application = (IManualMatchRemoteObject)Activator.GetObject(typeof(IManualMatchRemoteObject), url);
            // Calls on the proxy travel through the TCP channel even though the object lives in
            // this process.
            Console.WriteLine("Manual match at {0}, available: {1}", url, application.IsAvailable());
            double x, y;
            bool success;
            // Waits for the form's answer and returns position and success as out parameters.
            application.StartFeatureFindProcessSync("Example", 0, out x, out y, out success);
            PrintResult("Synchronous feature find", new double[,] { { x, y } }, success);
            // The asynchronous call only starts the request; GetFeatureFindResult collects the
            // position and success flag afterwards.
            application.StartFeatureFindProcessAsync("Example", 1);
            application.GetFeatureFindResult(out x, out y, out success);
            PrintResult("Asynchronous feature find", new double[,] { { x, y } }, success);
            // Asks for two points with beam 0, then one region with beam 1; each Get returns the
            // answer array together with a success flag.
            application.StartAskForPointProcessAsync("Example", 0, 2);
            PrintResult("Points", application.GetAskForPointOutputLocation(out success), success);
            application.StartAskForRegionOfIntrestProcessAsync("Example", 1, 1);
            PrintResult("Region of interest", application.GetAskForRegionOfInterestOutputLocation(out success), success);

            // Unpublishes the object so its URI is free again, as the tests do after each case.
            RemotingServices.Disconnect(form);
        }

        /// <summary>
        /// Reads one line of numbers for each row of the answer; an empty or unreadable line gives null.
        /// </summary>
        static double[,] AskOperator(string request, int rows, int columns)
        {
            // Filled in place by TryParse; a partly filled array is dropped when a later row
            // fails.
            double[,] answer = new double[rows, columns];
            for (int row = 0; row < rows; row++)
            {
                Console.Write("Operator: {0}; answer {1} of {2} as {3} (empty line cancels): ", request, row + 1, rows, columns == 2 ? "x y" : "x1 y1 x2 y2");
                // A null separator array splits on white space and RemoveEmptyEntries allows any
                // number of spaces; at end of input ReadLine gives null, which becomes an empty
                // line and cancels.
                string[] values = (Console.ReadLine() ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                // Too few or too many values cancel the whole answer, e.g. "1 2 3" when two are
                // asked.
                if (values.Length != columns)
                {
                    return null;
                }
                for (int column = 0; column < columns; column++)
                {
                    // Invariant culture, so "1.5 -2" reads as 1.5 and -2 whatever the machine's
                    // culture; NumberStyles.Float also accepts exponents.
                    if (!double.TryParse(values[column], NumberStyles.Float, CultureInfo.InvariantCulture, out answer[row, column]))
                    {
                        return null;
                    }
                }
            }
            return answer;
        }

        /// <summary>
        /// Writes each row as a tuple, e.g. {{1, 2}, {3, 4}} prints "Points: (1, 2) (3, 4)"; on
        /// failure the array is not read, so it may be null.
        /// </summary>
        static void PrintResult(string name, double[,] result, bool success)
        {
            if (!success)
            {
                Console.WriteLine("{0}: the operator cancelled", name);
                return;
            }
            Console.Write("{0}:", name);
            for (int row = 0; row < result.GetLength(0); row++)
            {
                Console.Write(" (");
                for (int column = 0; column < result.GetLength(1); column++)
                {
                    Console.Write(column == 0 ? "{0}" : ", {0}", result[row, column]);
                }
                Console.Write(")");
            }
            Console.WriteLine();
        }

        #endregion Manual match

        #region User interface services

        static void UserInterfaceServices()
        {
            // The user interface hosts its services; here its stand-in does, one endpoint per contract.
            NetTcpBinding binding = new NetTcpBinding();
            // Passing an instance to ServiceHost requires a singleton service, which
            // UserInterfaceStandIn declares, so all three endpoints share its state.
            using (ServiceHost host = new ServiceHost(new UserInterfaceStandIn()))
            {
                host.AddServiceEndpoint(typeof(IEasyLiftUI), binding, UserInterfaceAddress + "EasyLift");
                host.AddServiceEndpoint(typeof(IPatterningUI), binding, UserInterfaceAddress + "Patterning");
                host.AddServiceEndpoint(typeof(IXtQuadUI), binding, UserInterfaceAddress + "Quad");
                // The host must be open before any channel below is used.
                host.Open();

                ChannelFactory<IEasyLiftUI> easyLiftFactory = new ChannelFactory<IEasyLiftUI>(binding, UserInterfaceAddress + "EasyLift");
                IEasyLiftUI easyLift = easyLiftFactory.CreateChannel();
                Console.WriteLine("EasyLift available: {0}", easyLift.IsAvailable());
                // Show, then hide on the shared instance, so the two visibility checks print True,
                // then False.
                easyLift.ShowEasyLiftUI();
                Console.WriteLine("EasyLift visible: {0}", easyLift.IsEasyLiftUIVisible());
                easyLift.HideEasyLiftUI();
                Console.WriteLine("EasyLift visible: {0}", easyLift.IsEasyLiftUIVisible());
                // Closing a factory also closes the channels it created, before the next contract
                // is tried.
                easyLiftFactory.Close();

                ChannelFactory<IPatterningUI> patterningFactory = new ChannelFactory<IPatterningUI>(binding, UserInterfaceAddress + "Patterning");
                IPatterningUI patterning = patterningFactory.CreateChannel();
                Console.WriteLine("Patterning available: {0}", patterning.IsAvailable());
                patterning.SelectAllPatterns();
                patterningFactory.Close();

                ChannelFactory<IXtQuadUI> quadFactory = new ChannelFactory<IXtQuadUI>(binding, UserInterfaceAddress + "Quad");
                IXtQuadUI quad = quadFactory.CreateChannel();
                Console.WriteLine("Quad available: {0}", quad.IsAvailable());
                quad.SetQuad(2);
                quadFactory.Close();
            }
        }

        #endregion User interface services
    }
}
