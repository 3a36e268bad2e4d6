/*
 * Event signatures for the manual-match object. Arrival handlers get the app name, an index and,
 * for points and regions, a count, while clean-up handlers take no arguments.
 */
namespace Rendario.Applications.xTUIServices
{
    public delegate void AskForFeatureFindArrive(string appName, ushort index);
    public delegate void AskForFeatureFindCleanUp();


    public delegate void AskForPointRequestArrive(string appName, ushort index, ushort noOfPts);
    public delegate void AskForPointCleanUp();

    public delegate void AskForRegionOfInterestRequestArrive(string appName, ushort index, ushort noOfRect);
    public delegate void AskForRegionOfInterestCleanUp();
}
