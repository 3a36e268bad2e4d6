/*
 * WCF contract to check availability and to set the quad by index.
 */
using System.ServiceModel;

namespace Rendario.Applications.xTUIServices
{
    [ServiceContract]
    public interface IXtQuadUI
    {
        [OperationContract]
        bool IsAvailable();

        [OperationContract]
        void SetQuad(int index);
    }
}
