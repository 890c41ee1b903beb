/*
 * Fetches a device's staging state and sequence steps from the server and converts them into the
 * webpage's info objects.
 */
using System.Collections.Generic;
using System.Web;


using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Staging;

namespace Velvenor.ZenveVik.Management.Webpage.Models.Managers
{
   public class StagingStateManager
   {
      #region Static Methods

      /// <summary>
      /// The caller supplies the server instance, for example BaseController.ZenveVikServer.
      /// </summary>
      public static StagingSummaryStateInfo GetSummaryState(int deviceID,
                                                     IZenveVikServer zenveVikServer)
      {
         return StagingSummaryStateInfo.ConvertFromServiceObject(zenveVikServer.StagingManager.GetStagingState(deviceID));
      }

      public static ICollection<StagingStepStateInfo> GetStepStates(int deviceID,
                                                       IZenveVikServer zenveVikServer)
      {
         // Steps are converted in the order the server returns them. An empty collection gives an
         // empty list.
         ICollection<StagingSequenceStep> sequenceSteps = zenveVikServer.StagingManager.ListStagingSequenceSteps(deviceID);
         List<StagingStepStateInfo> states = new List<StagingStepStateInfo>();
         foreach (StagingSequenceStep sequenceStep in sequenceSteps)
         {
            states.Add(StagingStepStateInfo.ConvertFromServiceObject(sequenceStep));
         }
         return states;
      }

      #endregion
   }
}
