using System;
using System.IO;
using System.ServiceModel;
using Rendario.Applications.Stubs;
using Rendario.Applications.xTUIServices;
using Xunit;

namespace Rendario.Applications.Tests
{
    public class UserInterfaceServicesTests
    {
        const string Address = "net.tcp://localhost:50352/";

        static T Connect<T>(NetTcpBinding binding, string name)
        {
            return new ChannelFactory<T>(binding, Address + name).CreateChannel();
        }

        [Fact]
        public void ContractsCarryTheirCallsThroughWcf()
        {
            UserInterfaceStandIn userInterface = new UserInterfaceStandIn();
            NetTcpBinding binding = new NetTcpBinding();
            // Passing an instance means calls from all three endpoints reach this one object, so
            // the test can read SelectedQuad afterwards.
            ServiceHost host = new ServiceHost(userInterface);
            host.AddServiceEndpoint(typeof(IEasyLiftUI), binding, Address + "EasyLift");
            host.AddServiceEndpoint(typeof(IPatterningUI), binding, Address + "Patterning");
            host.AddServiceEndpoint(typeof(IXtQuadUI), binding, Address + "Quad");
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            // Redirected before any call so text the patterning call writes to the console can be
            // checked.
            Console.SetOut(output);
            host.Open();
            try
            {
                IEasyLiftUI easyLift = Connect<IEasyLiftUI>(binding, "EasyLift");
                Assert.True(easyLift.IsAvailable());
                easyLift.ShowEasyLiftUI();
                Assert.True(easyLift.IsEasyLiftUIVisible());
                easyLift.HideEasyLiftUI();
                Assert.False(easyLift.IsEasyLiftUIVisible());

                IPatterningUI patterning = Connect<IPatterningUI>(binding, "Patterning");
                Assert.True(patterning.IsAvailable());
                patterning.SelectAllPatterns();
                Assert.Contains("all patterns selected", output.ToString());

                IXtQuadUI quad = Connect<IXtQuadUI>(binding, "Quad");
                Assert.True(quad.IsAvailable());
                quad.SetQuad(3);
                Assert.Equal(3, userInterface.SelectedQuad);
            }
            finally
            {
                host.Abort();
                Console.SetOut(console);
            }
        }
    }
}
