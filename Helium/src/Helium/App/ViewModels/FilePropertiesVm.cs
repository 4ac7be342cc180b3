/*
 * View model for a file-properties view. It exposes HasPlaylists and ContainedVolumes with change
 * notification, along with an UpdateCallback action and an ActiveDetailId value that the owner
 * sets.
 */
using System;
using Exceptionless;
using HeliumConverter64.Bootstrapper;
using HeliumConverter64.Helpers;
using Telerik.Windows.Controls;

namespace Helium.App.ViewModels
{
    public class FilePropertiesVm : ViewModelBase
    {
        public Action UpdateCallback { get; set; }

        public FilePropertiesVm()
        {
        }

        public void PopulateVolumes(int detailId)
        {
        }

        private bool _hasPlaylists;
        public bool HasPlaylists
        {
            get { return _hasPlaylists; }
            set
            {
                _hasPlaylists = value;
                OnPropertyChanged(() => HasPlaylists);
            }
        }

        private string _containedVolumes;
        public string ContainedVolumes
        {
            get => _containedVolumes;
            set
            {
                _containedVolumes = value;
                OnPropertyChanged(() => ContainedVolumes);
            }
        }

        /// <summary>
        /// Plain auto-property, so bindings are not notified when it changes.
        /// </summary>
        public int ActiveDetailId { get; set; }
    }
}
