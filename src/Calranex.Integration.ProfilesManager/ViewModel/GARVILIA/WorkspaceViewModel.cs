/*
 * Shared base for the dialog's editor view models, carrying a settable validity flag.
 */
using Calranex.Integration.Types;

namespace Calranex.Integration.ProfilesManager.ViewModel.GARVILIA
{
    public class WorkspaceViewModel : NotifyPropertyChanged 
    {
        public bool IsValid { get; set; }                

        public WorkspaceViewModel()
        {

        }

    }
}
