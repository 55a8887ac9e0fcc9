/*
 * Provides one WPF tree node for the wizard's RM tree. It wraps a NewTagDataBase item with its
 * keys and child nodes, copied into observable collections. It also holds expand and select flags
 * that raise PropertyChanged, so a TreeView can bind to them both ways.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace MelraRel.SettingPopup.NewWizard.Model
{
    /// <summary>
    /// A node of the RM tree the key and talk pages show: a VX unit with its RMs as children, or an
    /// RM with its keys.
    /// </summary>
    public class NewWizardTreeData : INotifyPropertyChanged
    {
        private bool IsExpanded_;
        private bool IsSelected_;

        public NewTagDataBase Data { get; }

        public ObservableCollection<NewRmKeyData> Keys { get; }

        public ObservableCollection<NewWizardTreeData> Children { get; }

        public bool IsExpanded { get { return IsExpanded_; } set { if (value != IsExpanded_) IsExpanded_ = value; NotifyPropertyChanged(); } }
        public bool IsSelected { get { return IsSelected_; } set { if (value != IsSelected_) IsSelected_ = value; NotifyPropertyChanged(); } }

        public NewWizardTreeData(NewTagDataBase data, IEnumerable<NewRmKeyData> keys, IEnumerable<NewWizardTreeData> children = null)
        {
            Data = data;
            // The inputs are copied into new collections, and a null input becomes an empty
            // collection. Bindings therefore never see null, and later changes to the source
            // sequences are not reflected.
            Keys = new ObservableCollection<NewRmKeyData>(keys ?? Enumerable.Empty<NewRmKeyData>());
            Children = new ObservableCollection<NewWizardTreeData>(children ?? Enumerable.Empty<NewWizardTreeData>());
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
