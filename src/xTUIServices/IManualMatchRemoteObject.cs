/*
 * Defines three request flows: feature find, point picking and region-of-interest selection. Each
 * has a start call, a way to get the result, a cancel call, a location setter, and arrival and
 * clean-up events.
 */
namespace Rendario.Applications.xTUIServices
{
    public interface IManualMatchRemoteObject
    {
        #region get position
        /// <summary>
        /// The Sync variant returns the position through out parameters, while after the Async
        /// variant the result is read with GetFeatureFindResult.
        /// </summary>
        void StartFeatureFindProcessSync(string appName, ushort beamindex, out double x, out double y, out bool success);
        void StartFeatureFindProcessAsync(string appName, ushort beamindex);
        void GetFeatureFindResult(out double x, out double y, out bool success);
        void CancelFeatureFindProcess();
        void SetPositionLocation(double x, double y);
        /// <summary>
        /// The event delegate types are declared in ManualMatchDelegates.
        /// </summary>
        event AskForFeatureFindArrive OnAskForFeatureFindArrive;
        event AskForFeatureFindCleanUp OnAskForFeatureFindCleanUp;

        #endregion
        #region get points
        void StartAskForPointProcessAsync(string appName, ushort beamindex, ushort pts);

        double[,] GetAskForPointOutputLocation(out bool success);
        void CancelAskForPointProcess();
        void SetAskForPointLocation(double[,] list);

        event AskForPointRequestArrive OnAskForPointRequestArrive;
        event AskForPointCleanUp OnAskForPointCleanUp;
        #endregion
        #region get RegionOfIntrest
        void StartAskForRegionOfIntrestProcessAsync(string appName, ushort beamindex, ushort noOfRect);
        double[,] GetAskForRegionOfInterestOutputLocation(out bool success);
        void CancelAskForRegionOfIntrestProcess();
        void SetAskForRegionOfInterest(double[,] list);

        bool IsAvailable();

        event AskForRegionOfInterestRequestArrive OnAskForRegionOfInterestRequestArrive;
        event AskForRegionOfInterestCleanUp OnAskForRegionOfInterestCleanUp;
        #endregion
    }
}
