/*
 * Keeps a path from Start to End up to date by asking a NavigationManager for new paths. Update
 * uses RequiresPathUpdate to decide whether a request is due. Each request is held in BackPath
 * until the completion callback moves it into ActivePath, so only one request is pending at a time
 * and the previous path stays usable meanwhile. GetDirection reads only ActivePath.
 */
namespace IXNOREN.World
{
    public sealed class DynamicNavigationPath
    {
        public UnityEngine.Vector3 Start;
        public UnityEngine.Vector3 End;

        public float UpdateOnEndMovementDelta = 1.0f;
        public float UpdateOnTimeDelta = 1.0f;
        /// <summary>
        /// Minimum seconds between requests. It is checked after the first-request, pending-request
        /// and forced-refresh cases, so only forceRefresh gets around it.
        /// </summary>
        public float MinUpdateRate = 1.0f;

        private float LastUpdateTime;
        private UnityEngine.Vector3 LastStart;
        private UnityEngine.Vector3 LastEnd;

        private NavigationPath BackPath;

        public bool Ready
        {
            get
            {
                return ActivePath != null;
            }
        }

        private NavigationManager Manager { get; }
        private bool UpdatePeriodically { get; }
        private bool UpdateOnMovement { get; }
        private bool ApplyPostProcessing { get; }

        public NavigationPath ActivePath { get; private set; }

        public DynamicNavigationPath(NavigationManager navigationManager, bool updatePeriodically, bool updateOnEndMovement, bool applyPostProcessing)
        {
            Manager = navigationManager;
            UpdatePeriodically = updatePeriodically;
            UpdateOnMovement = updateOnEndMovement;
            ApplyPostProcessing = applyPostProcessing;
        }

        public void Update(float currentTime, bool forceRefresh = false)
        {
            if (!Manager.Ready || !RequiresPathUpdate(currentTime, forceRefresh))
            {
                return;
            }

            // The endpoints and time are recorded when the request is made, so later movement and
            // time deltas are measured from what was actually requested.
            LastStart = Start;
            LastEnd = End;
            LastUpdateTime = currentTime;
            BackPath = Manager.RequestPath(Start, End, OnPathCalculationComplete, ApplyPostProcessing);
        }

        public UnityEngine.Vector3 GetDirection(UnityEngine.Vector3 currentPosition, out bool atEndOfPath)
        {
            atEndOfPath = false;
            if (!Ready)
            {
                return UnityEngine.Vector3.zero;
            }
            else if (ActivePath == null || ActivePath.Status == NavigationPath.PathStatus.CompleteInvalid)
            {
                // A path that finished invalid counts as the end of the path, so the caller stops
                // moving instead of steering on nothing.
                atEndOfPath = true;
                return UnityEngine.Vector3.zero;
            }

            var direction = ActivePath.GetDirectionToNextPoint(currentPosition, out atEndOfPath, 1f);
            return direction;
        }

        /// <summary>
        /// Checks run in priority order: first request, pending request, forced refresh, minimum
        /// interval, periodic timer, end movement, then both endpoints moving. For example, with
        /// MinUpdateRate 1 and 0.4 s elapsed, the result is false even if End moved far.
        /// </summary>
        private bool RequiresPathUpdate(float currentTime, bool forceRefresh)
        {
            if (ActivePath == null && BackPath == null)
            {
                return true;
            }

            // A request is still pending, so another is not queued until the callback clears
            // BackPath.
            if (BackPath != null)
            {
                return false;
            }

            if (forceRefresh)
            {
                return true;
            }

            var delta = currentTime - LastUpdateTime;
            if (delta < MinUpdateRate)
            {
                return false;
            }

            if (UpdatePeriodically && delta >= UpdateOnTimeDelta)
            {
                return true;
            }

            var startDelta = UnityEngine.Vector3.Distance(LastStart, Start);
            var endDelta = UnityEngine.Vector3.Distance(LastEnd, End);
            if (UpdateOnMovement && endDelta >= UpdateOnEndMovementDelta)
            {
                return true;
            }

            // Both endpoints moving more than 0.1 triggers a request even when UpdateOnMovement is
            // off. For example, start moved 0.2 and end moved 0.3 returns true, while start 0.05
            // and end 0.3 does not.
            if (startDelta > 0.1f && endDelta > 0.1f)
            {
                return true;
            }

            return false;
        }

        private void OnPathCalculationComplete()
        {
            // The finished back path replaces the active one. Clearing BackPath lets
            // RequiresPathUpdate allow the next request.
            ActivePath = BackPath;
            BackPath = null;

            if (ActivePath.Status == NavigationPath.PathStatus.CompleteInvalid)
            {
                Logger.Warning(string.Format("Failed to generate path from {0} to {1} :(", Start, End));
            }
        }
    }
}
