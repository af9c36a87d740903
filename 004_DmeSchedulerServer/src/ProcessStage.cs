/*
 * Tracks one stage of a run. Its kind and display name are fixed at construction, while its status
 * starts as NotStarted and is set by callers through Status. StatusImage maps the current status
 * to an icon from StatusIcons each time it is read.
 */
using System.Drawing;
using DmeSchedulerServer.Extensions;
using DmeSchedulerServer.Enums;

namespace DmeSchedulerServer
{
    public class ProcessStage
    {
        private StageType _stageType;
        private string _name;
        private StageStatus _status;

        public ProcessStage(StageType stageType)
        {
            _stageType = stageType;
            // The name is looked up once here, so it stays the same for the stage's lifetime
            // whatever its status becomes.
            _name = _stageType.GetStageNameByType();
            _status = StageStatus.NotStarted;
        }

        #region Public Properties
        
        public StageType Stage { get { return _stageType; } }
        
        public string Name { get { return _name; } }

        public StageStatus Status { 
            get { return _status; }
            set { _status = value; } 
        }
        
        public Bitmap StatusImage
        {
            get
            {
                // Each StageStatus value has a case, so null comes back only for a value cast from
                // outside the enum; callers drawing the image must allow for that.
                switch (_status)
                {
                    case StageStatus.NotStarted:
                        return StatusIcons.StatusNotStarted();
                    case StageStatus.InProgress:
                        return StatusIcons.StatusInProgress();
                    case StageStatus.Success:
                        return StatusIcons.StatusSuccess();
                    case StageStatus.Fail:
                        return StatusIcons.StatusFail();
                    case StageStatus.Cancelled:
                        return StatusIcons.StatusCancelled();
                    case StageStatus.Warning:
                        return StatusIcons.StatusWarning();
                    default:
                        return null;
                }
            }
        
        }
        
        #endregion // Public Properties
    }
}
