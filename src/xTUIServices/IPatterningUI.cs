/*
 * WCF contract to select every pattern and check availability.
 */
using System.ServiceModel;
namespace Rendario.Applications.xTUIServices
{
    [ServiceContract]
	public interface IPatterningUI
	{
		[OperationContract]
		void SelectAllPatterns();

		[OperationContract]
		bool IsAvailable();
	}
}
