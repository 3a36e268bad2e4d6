/*
 * WCF service contract to show or hide the easy-lift UI, query its visibility and check
 * availability.
 */
using System.ServiceModel;

namespace Rendario.Applications.xTUIServices
{
    [ServiceContract]
    public interface IEasyLiftUI
    {
        [OperationContract]
        void ShowEasyLiftUI();

        [OperationContract]
        void HideEasyLiftUI();

        [OperationContract]
        bool IsEasyLiftUIVisible();

        [OperationContract]
        bool IsAvailable();
    }
}
