/*
 * Hint window model that reuses the shared AutoStartModel. The constructor routes that model's
 * failure dialogs to this window, and Loaded refreshes the auto-start flag each time the window
 * loads.
 */
using Mvvm.Common;
using QualaRa.Model;

namespace QualaRa.ViewModel
{
    public class CancelShutDownHintViewModel : ViewModelBase,IModelDialog,IModelLoaded
    {

        public CancelShutDownHintViewModel(AutoStartModel autoStartModel)
        {
            this.AutoStartModel= autoStartModel;
            // The field initializer has already run, so DialogModel is not null here. The
            // assignment replaces any DialogModel set earlier on the same AutoStartModel, so the
            // last constructor to run decides where failures are shown.
            this.AutoStartModel.DialogModel = DialogModel;
        }
        public AutoStartModel AutoStartModel { get; set; }

        public DialogModel DialogModel { get; set; } = new DialogModel();

        public void Loaded()
        {
            AutoStartModel.LoadAutoStart();
        }
    }
}
