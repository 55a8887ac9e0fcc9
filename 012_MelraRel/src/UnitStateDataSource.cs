/*
 * Base class for status table rows. It holds a StatusOK flag that starts as true, is set from the
 * row's status text, and raises a change notice only when its value actually changes.
 */
namespace MelraRel
{
    public class UnitStateDataSource : NotifyPropertyChangedWrapper
    {
        private bool StatusOK_ = true;
        public bool StatusOK
        {
            get
            {
                return StatusOK_;
            }
            set
            {
                if (StatusOK_ != value)
                {
                    StatusOK_ = value;
                    RaisePropertyChanged("StatusOK");
                }
            }
        }

        /// <summary>
        /// StatusOK is true only when the text equals one of the four resource strings listed
        /// below; any other text makes it false.
        /// </summary>
        public void UpdateStatusOK(string status)
        {
            StatusOK = status == ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_Blank ||
                status == ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_correct ||
                status == ResourceServiceLib.Properties.Resources.UiUnitStatus_Detail ||
                status == ResourceServiceLib.Properties.Resources.UiUnitStatus_Status_Normal;
        }
    }
}
