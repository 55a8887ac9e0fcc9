/*
 * Gathers the entries of the given progress view model whose IsChanged flag is true into an
 * observable collection, once, at construction; later changes to the source list or its flags are
 * not picked up.
 */
using System.Collections.ObjectModel;
using MireDor.Model;

namespace MireDor.ViewModel
{
    public class FailedEquipmentsViewModel
    {
        public ProgressViewModel progressViewModel;
        public ObservableCollection<MELDARIAEquipment> FailedEquipments { get; set; }
        public FailedEquipmentsViewModel(ProgressViewModel progressViewModel)
        {
            FailedEquipments = new ObservableCollection<MELDARIAEquipment>();
            this.progressViewModel = progressViewModel;

            foreach (MELDARIAEquipment meldariaEquipment in progressViewModel.MELDARIAEquipments)
            {
                if (meldariaEquipment.IsChanged)
                {
                    FailedEquipments.Add(meldariaEquipment);
                }
            }
        }
    }
}
