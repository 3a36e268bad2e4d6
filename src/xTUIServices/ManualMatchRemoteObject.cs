using System;
using System.Threading;

namespace Rendario.Applications.xTUIServices
{
    /// <summary>
    /// This is the remoting class to allow for xT Applications
    /// to communicate with the operator assistance form.
    /// </summary>
    public class ManualMatchRemoteObject : MarshalByRefObject, IManualMatchRemoteObject
    {
        /// <summary>
        /// Returning null gives the remoted object an infinite lease, so clients can hold a proxy
        /// between requests without it being collected.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// One flag guards all three request kinds (feature find, points, regions); only one
        /// operator request of any kind can be open at a time.
        /// </summary>
        bool UserAssistanceInProgress = false;
        /// <summary>
        /// Set true by the Get and Cancel methods; the synchronous feature find polls it, so
        /// something must set it or that call never returns.
        /// </summary>
        bool done = false;
        /// <summary>
        /// Returns if the operator has acknowledge the assistance.
        /// </summary>
        public bool Done { get { return this.done; } set { this.done = value; } }

        /// <summary>
        /// Gets or sets if the operator assistance is successful.
        /// </summary>
        public bool OperatorAssistanceSucess { get { return this.operatorAssistanceSucess; } set { this.operatorAssistanceSucess = value; } }

        double x_featureFind = 0.0;
        double y_featureFind = 0.0;

        double[,] askForPointLocations;

        double[,] askForRegionOfInterestRect;

        /// <summary>
        /// -1 means no point request is open; it holds the requested count while one is.
        /// </summary>
        int noOfPts = -1;
        int noOfRect = -1;

        bool operatorAssistanceSucess = false;

        /// <summary>
        /// The event is fired when StartFeatureFindProcess is called.
        /// The delegate is responsbile in getting the operator to mannually
        /// locate the feature based on the settings info.
        /// </summary>
        public event AskForFeatureFindArrive OnAskForFeatureFindArrive;

        /// <summary>
        /// The event is fired when GetFeatureFindResult is called.
        /// After that the mannual match form would be cleared and ready for the
        /// next request.
        /// </summary>
        public event AskForFeatureFindCleanUp OnAskForFeatureFindCleanUp;


        /// <summary>
        /// The event is fired when StartAskForPointProcessAsync is called.
        /// The delegate is responsbile in getting the operator to mannually
        /// specific the points.
        /// </summary>
        public event AskForPointRequestArrive OnAskForPointRequestArrive;

        /// <summary>
        /// The event is fired when GetAskForPointOutputLocation is called.
        /// After that the mannual match form would be cleared and ready for the
        /// next request.
        /// </summary>
        public event AskForPointCleanUp OnAskForPointCleanUp;

        /// <summary>
        /// The event is fired when StartAskForRegionOfIntrestProcessAsync is called.
        /// The delegate is responsbile in getting the operator to mannually
        /// specific the regions.
        /// </summary>
        public event AskForRegionOfInterestRequestArrive OnAskForRegionOfInterestRequestArrive;

        /// <summary>
        /// The event is fired when GetAskForRegionOfInterestOutputLocation is called.
        /// After that the mannual match form would be cleared and ready for the
        /// next request.
        /// </summary>
        public event AskForRegionOfInterestCleanUp OnAskForRegionOfInterestCleanUp;
        

        /// <summary>
        /// Start the process that allows the surface to be controlled by the
        /// operator to find a feature. This is a synchronous function. 
        /// For asynchronous method, call StartFeatureFindProcessAsync and
        /// monitors this object's Done property. When Done property is 
        /// true. Call the GetFeatureFindResult function to retrieve the
        /// operator's position.
        /// </summary>
        /// <param name="appName">App Name</param>
        /// <param name="beamindex">Beam Index</param>
        /// <param name="x">x coordinate found.</param>
        /// <param name="y">y coordinate found</param>
        /// <param name="success">if the operator assitance is successful.</param>
        public void StartFeatureFindProcessSync(string appName, UInt16 beamindex, out double x,out double y, out bool success)
        {
            // A start refused because another request is open leaves that request's flag set.
            bool refused = UserAssistanceInProgress;
            try
            {
                if (!refused)
                {
                    UserAssistanceInProgress = true;

                    // Both are reset before the form is raised so a result left from an earlier
                    // request cannot be returned.
                    done = false;
                    this.operatorAssistanceSucess = false;

                    if (OnAskForFeatureFindArrive != null)
                    {
                        OnAskForFeatureFindArrive(appName, beamindex);

                        // Polls once a second with no timeout; only CancelFeatureFindProcess or
                        // another caller setting Done ends the wait.
                        while (!done)
                        {
                            Thread.Sleep(1000);
                        }

                    }
                    else // the form is not ready!
                    {
                        this.operatorAssistanceSucess = false;
                    }

                    // If no handler is attached this returns at once with success false and
                    // whatever coordinates the last find left behind.
                    x = x_featureFind;
                    y = y_featureFind;
                    success = this.operatorAssistanceSucess;

                    UserAssistanceInProgress = false;

                }
                else
                {
                    throw new Exception("User Assistance Process in progress.");
                }
            }
            catch (Exception) when (!refused)
            {
                UserAssistanceInProgress = false;

                throw;
            }
        }

        /// <summary>
        /// Start the process that allows the surface to be controlled by the
        /// operator to find a feature. Calling thread should call
        /// GetFeatureFindResult to finalize remote object. At call back,
        /// the operatorAssistanceSucess and x_featureFind and y_featureFind values
        /// are ready.
        /// </summary>
        /// <param name="appName">App Name</param>
        /// <param name="beamindex">Beam Index</param>
        public void StartFeatureFindProcessAsync(string appName, UInt16 beamindex )
        {
            bool refused = UserAssistanceInProgress;
            try
            {
                if (!refused)
                {
                    System.Diagnostics.Trace.Write("StartFeatureFindProcessAsync started.");

                    UserAssistanceInProgress = true;

                    done = false;
                    this.operatorAssistanceSucess = false;

                    if (OnAskForFeatureFindArrive != null)
                    {
                        // The flag stays set after this returns; GetFeatureFindResult or
                        // CancelFeatureFindProcess must be called to release it.
                        OnAskForFeatureFindArrive(appName, beamindex);

                    }
                    else // the form is not ready!
                    {
                        this.operatorAssistanceSucess = false;
                    }

                }
                else
                {
                    System.Diagnostics.Trace.Write("StartFeatureFindProcessAsync - User Assistance Process in progress.");
                    
                    throw new Exception("User Assistance Process in progress.");
                }
            }
            catch (Exception) when (!refused)
            {
                UserAssistanceInProgress = false;

                throw;
            }
        }

        /// <summary>
        /// Get the result of the feature found from StartFeatureFindProcessAsync.
        /// </summary>
        /// <param name="x">x coordinate found.</param>
        /// <param name="y">y coordinate found</param>
        /// <param name="success">if the operator assitance is successful.</param>
        public void GetFeatureFindResult(out double x, out double y, out bool success)
        {
            System.Diagnostics.Trace.Write("GetFeatureFindResult started.");

            // Clean-up runs before the result is read, so the form is cleared whether or not the
            // operator finished.
            if (OnAskForFeatureFindCleanUp != null)
            {
                OnAskForFeatureFindCleanUp();
            }

            // Coordinates are not reset between requests, so on failure these hold the previous
            // find.
            x = x_featureFind;
            y = y_featureFind;
            success = this.operatorAssistanceSucess;

            UserAssistanceInProgress = false;

            System.Diagnostics.Trace.Write("GetFeatureFindResult Done.");
            System.Diagnostics.Trace.Write("StartFeatureFindProcessAsync started.");


        }

        /// <summary>
        /// Cancels StartFeatureFindProcessAsync.
        /// </summary>
        public void CancelFeatureFindProcess()
        {
            System.Diagnostics.Trace.Write("CancelFeatureFindProcess started.");

            // Setting done releases a StartFeatureFindProcessSync call still waiting in its loop.
            done = true;
            UserAssistanceInProgress = false;
            operatorAssistanceSucess = false;

            if (OnAskForFeatureFindCleanUp != null)
            {
                OnAskForFeatureFindCleanUp();
            }

            System.Diagnostics.Trace.Write("CancelFeatureFindProcess Done.");
        
        }

        /// <summary>
        /// This is the callback by the operator assitance form to set the 
        /// results of the feature find and set the operatorAssistanceSucess flag to true.
        /// </summary>
        /// <param name="x">x coordinate found.</param>
        /// <param name="y">y coordinate found</param>
        public void SetPositionLocation(double x, double y)
        {
            x_featureFind = x;
            y_featureFind = y;
            // Marks success immediately; a later Cancel turns it back to false.
            operatorAssistanceSucess = true;
        }

        /// <summary>
        /// Start the process that allows the surface to be controlled by the
        /// operator to find points. Calling thread should call
        /// GetAskForPointOutputLocation to finalize remote object. At call back,
        /// the operatorAssistanceSucess and askForPointLocations values
        /// are ready.
        /// </summary>
        /// <param name="appName"></param>
        /// <param name="beamindex"></param>
        public void StartAskForPointProcessAsync(string appName, UInt16 beamindex,UInt16 pts)
        {
            bool refused = UserAssistanceInProgress;
            try
            {
                if (!refused)
                {
                    System.Diagnostics.Trace.Write("StartAskForPointProcessAsync started.");

                    UserAssistanceInProgress = true;

                    done = false;
                    this.operatorAssistanceSucess = false;

                    if (OnAskForPointRequestArrive != null)
                    {
                        // The count is stored only when a handler exists; without one it stays -1.
                        this.noOfPts = pts;
                        OnAskForPointRequestArrive(appName, beamindex, pts);
                    }
                    else // the form is not ready!
                    {
                        this.operatorAssistanceSucess = false;
                    }

                }
                else
                {
                    System.Diagnostics.Trace.Write("StartAskForPointProcessAsync - User Assistance Process in progress.");

                    throw new Exception("User Assistance Process in progress.");
                }
            }
            catch (Exception) when (!refused)
            {
                UserAssistanceInProgress = false;

                throw;
            }
        }


        /// <summary>
        /// Get the result of the point found from StartAskForPointProcessAsync.
        /// </summary>
        /// <param name="success">if the operator assitance is successful.</param>        
        public double[,] GetAskForPointOutputLocation(out bool success)
        {
            System.Diagnostics.Trace.Write("GetAskForPointOutputLocation started.");

            // Success is read before clean-up so a handler that changes state cannot alter the
            // reported result.
            success = this.operatorAssistanceSucess;
            done = true;
            UserAssistanceInProgress = false;
            noOfPts = -1;

            if (OnAskForPointCleanUp != null)
            {
                OnAskForPointCleanUp();
            }

            System.Diagnostics.Trace.Write("GetAskForPointOutputLocation Done.");
            System.Diagnostics.Trace.Write("StartAskForPointProcessAsync Done.");

            // Returns the array the form set, or the one from an earlier request if the form set
            // nothing this time; it may be null.
            return askForPointLocations;
        }

        /// <summary>
        /// Cancels StartAskForPointProcessAsync.
        /// </summary>
        public void CancelAskForPointProcess()
        {
            System.Diagnostics.Trace.Write("CancelAskForPointProcess started.");

            done = true;
            UserAssistanceInProgress = false;
            operatorAssistanceSucess = false;
            noOfPts = -1;

            if (OnAskForPointCleanUp != null)
            {
                OnAskForPointCleanUp();
            }

            System.Diagnostics.Trace.Write("CancelAskForPointProcess Done.");
            System.Diagnostics.Trace.Write("StartAskForPointProcessAsync canceled.");
        }

        /// <summary>
        /// This is the callback by the operator assitance form to set the 
        /// results of the point found and set the operatorAssistanceSucess flag to true.
        /// </summary>
        /// <param name="list">A nxm array where n is the number of points 
        /// returned and m is x and y coordinate.</param>
        public void SetAskForPointLocation(double[,] list)
        {
            // The array reference is kept as given, not copied, so the form and caller share it.
            askForPointLocations = list;
            operatorAssistanceSucess = true;

        }

        /// <summary>
        /// Start the process that allows the surface to be controlled by the
        /// operator to find point or point and a region. Calling thread should call
        /// GetAskForRegionOfInterestOutputLocation to finalize and clean up remote object. At call back,
        /// the operatorAssistanceSucess and askForRegionOfInterestRect
        /// values are ready.
        /// </summary>
        /// <param name="appName"></param>
        /// <param name="beamindex"></param>
        public void StartAskForRegionOfIntrestProcessAsync(string appName, UInt16 beamindex, UInt16 rects)
        {
            bool refused = UserAssistanceInProgress;
            try
            {
                if (!refused)
                {
                    System.Diagnostics.Trace.Write("StartAskForRegionOfIntrestProcessAsync started.");

                    UserAssistanceInProgress = true;

                    done = false;
                    this.operatorAssistanceSucess = false;
                    // Unlike the point request, the count is stored even when no form handler is
                    // attached.
                    this.noOfRect = rects;

                    if (OnAskForRegionOfInterestRequestArrive != null)
                    {
                        OnAskForRegionOfInterestRequestArrive(appName, beamindex, rects);

                    }
                    else // the form is not ready!
                    {
                        this.operatorAssistanceSucess = false;
                    }

                }
                else
                {
                    System.Diagnostics.Trace.Write("StartAskForRegionOfIntrestProcessAsync - User Assistance Process in progress.");
                    throw new Exception("User Assistance Process in progress.");
                }
            }
            catch (Exception) when (!refused)
            {
                UserAssistanceInProgress = false;

                throw;
            }
        }

        /// <summary>
        /// Get the result of the point that defines a rectangle
        /// from StartAskForRegionOfIntrestProcessAsync.
        /// </summary>
        /// <param name="success">if the operator assitance is successful.</param>    
        /// <returns>return a nx2 array of the x and y coordinate. </returns>        
        public double[,] GetAskForRegionOfInterestOutputLocation(out bool success)
        {
            System.Diagnostics.Trace.Write("GetAskForRegionOfInterestOutputLocation started.");

            // noOfRect is not reset here, only on cancel.
            success = this.operatorAssistanceSucess;
            done = true;
            UserAssistanceInProgress = false;

            if (OnAskForRegionOfInterestCleanUp != null)
            {
                OnAskForRegionOfInterestCleanUp();
            }

            System.Diagnostics.Trace.Write("GetAskForRegionOfInterestOutputLocation done.");
            System.Diagnostics.Trace.Write("StartAskForRegionOfIntrestProcessAsync done.");


            return askForRegionOfInterestRect;
        }

        /// <summary>
        /// Cancels StartAskForRegionOfIntrestProcessAsync.
        /// </summary>
        public void CancelAskForRegionOfIntrestProcess()
        {
            System.Diagnostics.Trace.Write("CancelAskForRegionOfIntrestProcess started.");

            done = true;
            UserAssistanceInProgress = false;
            operatorAssistanceSucess = false;
            this.noOfRect = -1;

            if (OnAskForRegionOfInterestCleanUp != null)
            {
                OnAskForRegionOfInterestCleanUp();
            }

            System.Diagnostics.Trace.Write("CancelAskForRegionOfIntrestProcess done.");
            System.Diagnostics.Trace.Write("StartAskForRegionOfIntrestProcessAsync done.");


        
        }

        /// <summary>
        /// This is the callback by the operator assitance form to set the 
        /// results of the region of interest found and set the operatorAssistanceSucess flag to true.
        /// </summary>
        /// <param name="list">A nx4 array where n is the number of rectangle
        /// returned and the 4 coordinate corresponds to 2 points on the diagonal of
        /// a rectangle.</param>
        public void SetAskForRegionOfInterest(double[,] list)
        {
            // Expected n x 4: two diagonal corners per rectangle; the shape is not checked.
            askForRegionOfInterestRect = list;
            operatorAssistanceSucess = true;
        }


        /// <summary>
        /// A accessor function in case should one want to check
        /// to see if the object is active in the memory.
        /// </summary>
        /// <returns>True when this function is called.</returns>
        public bool IsAvailable()
        {
            // Any successful remote call proves the server is reachable, so the value itself
            // carries no information.
            return true;
        }

    }
    

}
