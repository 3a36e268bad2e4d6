/*
 * Tests the manual-match remote object end to end over TCP remoting. Each test publishes a fresh
 * object, obtains a proxy to it, plays the form by attaching handlers to its request events, and
 * checks what the application side receives. The channel is registered once for the class in the
 * static constructor, while the instance constructor marshals the object and Dispose disconnects
 * it, so consecutive tests reuse the same object URI. A shared counter records every clean-up
 * event the object raises, so tests can check how many fire per request.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using Rendario.Applications.xTUIServices;
using Xunit;

namespace Rendario.Applications.Tests
{
    /// <summary>
    /// The remote object published as the operator-assistance form publishes it, and reached through a proxy as an
    /// application reaches it; handlers on its events stand in for the form.
    /// </summary>
    public class ManualMatchRemoteObjectTests : IDisposable
    {
        /// <summary>
        /// Static so the static constructor can read its port before any instance exists; its
        /// default connecting string is the one every test uses.
        /// </summary>
        static readonly ManualMatchRemoteObjectConnectionHelper helper = new ManualMatchRemoteObjectConnectionHelper();

        /// <summary>
        /// Runs once per type, so the TCP channel is registered a single time however many tests
        /// run.
        /// </summary>
        static ManualMatchRemoteObjectTests()
        {
            ChannelServices.RegisterChannel(new TcpChannel(int.Parse(helper.ManualMatchRemoteObjectPCPort)), false);
        }

        readonly ManualMatchRemoteObject form = new ManualMatchRemoteObject();
        readonly IManualMatchRemoteObject application;
        int cleanUps;

        /// <summary>
        /// xUnit builds a new instance for each test, giving each test its own object, proxy and
        /// zeroed clean-up count.
        /// </summary>
        public ManualMatchRemoteObjectTests()
        {
            RemotingServices.Marshal(form, new Uri(helper.GetConnectingString()).AbsolutePath.TrimStart('/'));
            application = (IManualMatchRemoteObject)Activator.GetObject(typeof(IManualMatchRemoteObject), helper.GetConnectingString());
            // All three clean-up events feed one counter; tests compare totals, not which event
            // fired.
            form.OnAskForFeatureFindCleanUp += () => cleanUps++;
            form.OnAskForPointCleanUp += () => cleanUps++;
            form.OnAskForRegionOfInterestCleanUp += () => cleanUps++;
        }

        public void Dispose()
        {
            RemotingServices.Disconnect(form);
        }

        [Fact]
        public void HelperDefaultsToLocalhostAndFollowsTheHostAndPortSetLater()
        {
            Assert.Equal("tcp://localhost:50351/ManualMatchRemoteType", helper.GetConnectingString());

            // Host and port are read when GetConnectingString is called, so setting them after
            // construction changes the result.
            ManualMatchRemoteObjectConnectionHelper moved = new ManualMatchRemoteObjectConnectionHelper();
            moved.ManualMatchRemoteObjectPC = "form-pc";
            moved.ManualMatchRemoteObjectPCPort = "6000";
            Assert.Equal("tcp://form-pc:6000/ManualMatchRemoteType", moved.GetConnectingString());
        }

        [Fact]
        public void SynchronousFeatureFindWaitsForTheForm()
        {
            string request = null;
            // Records appName joined with beamIndex, so ("Lamella", 1) gives "Lamella1", then sets
            // the position before Done.
            form.OnAskForFeatureFindArrive += (appName, beamIndex) =>
            {
                request = appName + beamIndex;
                form.SetPositionLocation(1.5, -2);
                form.Done = true;
            };
            double x, y;
            bool success;

            application.StartFeatureFindProcessSync("Lamella", 1, out x, out y, out success);

            Assert.Equal("Lamella1", request);
            Assert.True(success);
            Assert.Equal(1.5, x);
            Assert.Equal(-2, y);
        }

        [Fact]
        public void AsynchronousFeatureFindIsReadWithGetFeatureFindResult()
        {
            // This handler never sets Done; the result is read through GetFeatureFindResult, and
            // by its return one clean-up has been counted.
            form.OnAskForFeatureFindArrive += (appName, beamIndex) => form.SetPositionLocation(3, 4);
            double x, y;
            bool success;

            application.StartFeatureFindProcessAsync("Lamella", 0);
            application.GetFeatureFindResult(out x, out y, out success);

            Assert.True(success);
            Assert.Equal(new[] { 3.0, 4.0 }, new[] { x, y });
            Assert.Equal(1, cleanUps);
        }

        [Fact]
        public void AskForPoints()
        {
            // The second row echoes count, so asking for 2 points yields {{1, 2}, {3, 2}}.
            form.OnAskForPointRequestArrive += (appName, beamIndex, count) => form.SetAskForPointLocation(new double[,] { { 1, 2 }, { 3, count } });
            bool success;

            application.StartAskForPointProcessAsync("Lamella", 0, 2);
            double[,] points = application.GetAskForPointOutputLocation(out success);

            Assert.True(success);
            Assert.Equal(new double[,] { { 1, 2 }, { 3, 2 } }, points);
            Assert.Equal(1, cleanUps);
        }

        [Fact]
        public void AskForRegionsOfInterest()
        {
            // The last column echoes count, so one region yields {{0, 0, 10, 1}}.
            form.OnAskForRegionOfInterestRequestArrive += (appName, beamIndex, count) => form.SetAskForRegionOfInterest(new double[,] { { 0, 0, 10, count } });
            bool success;

            application.StartAskForRegionOfIntrestProcessAsync("Lamella", 0, 1);
            double[,] regions = application.GetAskForRegionOfInterestOutputLocation(out success);

            Assert.True(success);
            Assert.Equal(new double[,] { { 0, 0, 10, 1 } }, regions);
            Assert.Equal(1, cleanUps);
        }

        [Fact]
        public void CancelEndsEachRequestWithoutSuccess()
        {
            // The handlers answer at once, yet a Cancel after each Start still makes the later Get
            // report no success.
            form.OnAskForFeatureFindArrive += (appName, beamIndex) => form.SetPositionLocation(3, 4);
            form.OnAskForPointRequestArrive += (appName, beamIndex, count) => form.SetAskForPointLocation(new double[1, 2]);
            form.OnAskForRegionOfInterestRequestArrive += (appName, beamIndex, count) => form.SetAskForRegionOfInterest(new double[1, 4]);
            double x, y;
            bool success;

            application.StartFeatureFindProcessAsync("Lamella", 0);
            application.CancelFeatureFindProcess();
            // The count goes 1, 3, 5: one after the first cancel, then two more by each later
            // cancel, counting the Get and Start calls in between.
            Assert.Equal(1, cleanUps);
            application.GetFeatureFindResult(out x, out y, out success);
            Assert.False(success);

            application.StartAskForPointProcessAsync("Lamella", 0, 1);
            application.CancelAskForPointProcess();
            Assert.Equal(3, cleanUps);
            application.GetAskForPointOutputLocation(out success);
            Assert.False(success);

            application.StartAskForRegionOfIntrestProcessAsync("Lamella", 0, 1);
            application.CancelAskForRegionOfIntrestProcess();
            Assert.Equal(5, cleanUps);
            application.GetAskForRegionOfInterestOutputLocation(out success);
            Assert.False(success);
        }

        [Fact]
        public void RequestsWhileOneIsInProgressAreRefusedAndTheOpenOneEndsNormally()
        {
            bool featureFindRaised = false;
            form.OnAskForFeatureFindArrive += (appName, beamIndex) => featureFindRaised = true;
            bool success;

            // No handler answers the point request, so it stays open for the rest of the test.
            application.StartAskForPointProcessAsync("Lamella", 0, 1);

            // A second request of either kind is refused with a plain Exception carrying this
            // message, and the form's event is not raised for it.
            Exception refusal = Assert.Throws<Exception>(() => application.StartAskForRegionOfIntrestProcessAsync("Lamella", 0, 1));
            Assert.Equal("User Assistance Process in progress.", refusal.Message);
            Assert.Throws<Exception>(() => application.StartFeatureFindProcessAsync("Lamella", 0));
            Assert.False(featureFindRaised);

            // The form side answers directly, and the open request then completes with success.
            form.SetAskForPointLocation(new double[,] { { 5, 6 } });
            Assert.Equal(new double[,] { { 5, 6 } }, application.GetAskForPointOutputLocation(out success));
            Assert.True(success);
        }

        [Fact]
        public void IsAvailable()
        {
            Assert.True(application.IsAvailable());
        }
    }
}
