/*
 * Checks whether the task connection reports a build at least as high as a given one.
 */
using System;

using Novapoint.Service.TaskConnector;


namespace NovapointConnector.StaticHandlers
{
    public class QuadriVersionCheck
    {
        public static int TriangulationEmptyBoundaryValidBuild = 34652;

        public static bool QuadriBuildCheck(int inputBuild) 
        {
            Version quadriBuild, quadriVersion;
            TaskConnectionManager.VersionNumber(out quadriBuild, out quadriVersion);

            // A null build counts as too low, and an equal build passes; for example, 34652
            // against 34652 gives true and 34651 gives false.
            if (quadriBuild == null || quadriBuild.Build < inputBuild)
            {
                return false;
            }

            return true;
        }        
    }
}
