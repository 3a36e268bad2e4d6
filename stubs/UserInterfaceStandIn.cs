// Stand-in for the instrument's user interface, which is not here: it implements the user interface's services
// (EasyLift, Patterning, Quad), keeps whether the EasyLift window is shown and which quad is selected, and prints what
// the user interface would do.
using System;
using System.ServiceModel;
using Rendario.Applications.xTUIServices;

namespace Rendario.Applications.Stubs
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class UserInterfaceStandIn : IEasyLiftUI, IPatterningUI, IXtQuadUI
    {
        bool easyLiftVisible = false;
        int selectedQuad = 0;

        /// <summary>
        /// Gets the quad that SetQuad selected last.
        /// </summary>
        public int SelectedQuad { get { return this.selectedQuad; } }

        public void ShowEasyLiftUI()
        {
            this.easyLiftVisible = true;
            Console.WriteLine("User interface: EasyLift window shown");
        }

        public void HideEasyLiftUI()
        {
            this.easyLiftVisible = false;
            Console.WriteLine("User interface: EasyLift window hidden");
        }

        public bool IsEasyLiftUIVisible()
        {
            return this.easyLiftVisible;
        }

        public void SelectAllPatterns()
        {
            Console.WriteLine("User interface: all patterns selected");
        }

        public void SetQuad(int index)
        {
            this.selectedQuad = index;
            Console.WriteLine("User interface: quad {0} selected", index);
        }

        /// <summary>
        /// The user interface answers for each of its services.
        /// </summary>
        public bool IsAvailable()
        {
            return true;
        }
    }
}
