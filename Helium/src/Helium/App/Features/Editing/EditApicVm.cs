/*
 * Backs a picture-editing list for one audio file. Populate records the file context, deletes the
 * image files of the previous items, empties the list and builds one EditApicItem per picture
 * frame, reading each image's pixel size with BitmapFrame. AddPictureFromFile appends a single
 * image from disk. The edit, delete, save and view-original commands are enabled only while
 * SelectedItem is set. ClearPictures removes files but not list entries, so Populate calls it
 * before clearing Pictures.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Media.Imaging;
using ZalreLia.Abstractions.Helpers;
using ZalreLia.Abstractions.Types;
using HeliumConverter64.Bootstrapper;
using Telerik.Windows.Controls;
using HeliumConverter64.Helpers;
using Exceptionless;

namespace Helium.App.Features.Editing
{
    public class EditApicVm : ViewModelBase
    {
        /// <summary>
        /// File context stored by Populate.
        /// </summary>
        private string _sourceFile;
        private string _album;
        private string _artist;
        private AudioFileTypes _fileType;


        private ObservableCollection<EditApicItem> _pictures = new ObservableCollection<EditApicItem>();
        public HeliumConverter64.Helpers.RelayCommand AddPictureCommand { get; }
        public HeliumConverter64.Helpers.RelayCommand EditPictureCommand { get; }
        public HeliumConverter64.Helpers.RelayCommand PastePictureCommand { get; }
        public HeliumConverter64.Helpers.RelayCommand DeletePictureCommand { get; }
        public HeliumConverter64.Helpers.RelayCommand ViewOriginalCommand { get; }
        public HeliumConverter64.Helpers.RelayCommand SavePictureCommand { get; }
        public HeliumConverter64.Helpers.RelayCommand DownloadPictureCommand { get; }

        private EditApicItem _selectedItem;
        public EditApicItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                OnPropertyChanged(() => SelectedItem);
            }
        }

        /// <summary>
        /// DeletePictureExecute removes the row at this index, so it has to point at the selected
        /// row when delete runs; unlike SelectedItem it raises no change notification.
        /// </summary>
        public int SelectedIndex { get; set; }

        public ObservableCollection<EditApicItem> Pictures
        {
            get { return _pictures; }
            set
            {
                _pictures = value;
                OnPropertyChanged(() => Pictures);
            }
        }

        public EditApicVm()
        {
            AddPictureCommand = new HeliumConverter64.Helpers.RelayCommand(AddPictureExecute);
            EditPictureCommand = new HeliumConverter64.Helpers.RelayCommand(EditPictureExecute, () => SelectedItem != null);
            DeletePictureCommand = new HeliumConverter64.Helpers.RelayCommand(DeletePictureExecute, () => SelectedItem != null);
            SavePictureCommand = new HeliumConverter64.Helpers.RelayCommand(SavePictureExecute, () => SelectedItem != null);
            // Hands the selected item's file path to GeneralAppHelpers.OpenDefaultApp; the
            // CanExecute check keeps SelectedItem non-null here.
            ViewOriginalCommand = new HeliumConverter64.Helpers.RelayCommand((object _) => { GeneralAppHelpers.OpenDefaultApp(SelectedItem.Filename); }, () => SelectedItem != null);
            PastePictureCommand = new HeliumConverter64.Helpers.RelayCommand(PastePictureExecute);
        }

        
        /// <summary>
        /// Deletes from disk every existing file referenced by an item, whichever way the item was
        /// added. An IOException on one file is swallowed and the loop moves on; the collection
        /// itself is left unchanged.
        /// </summary>
        public void ClearPictures()
        {
            if (_pictures == null)
                return;
            foreach (var apicItem in _pictures)
            {
                if (File.Exists(apicItem.Filename))
                {
                    try
                    {
                        File.Delete(apicItem.Filename);
                    }
                    catch (IOException)
                    {
                        // Ignore this error.
                    }
                }
            }
        }

        /// <summary>
        /// ClearPictures has to run before Pictures.Clear, because it walks the old items to find
        /// their files. A null frames list leaves the picture list empty.
        /// </summary>
        public void Populate(System.Collections.Generic.List<ImPictureFrame> frames, AudioFileTypes fileType, string sourceFile, string album, string artist)
        {
            _album = album;
            _artist = artist;
            ClearPictures();
            _fileType = fileType;
            _sourceFile = sourceFile;
            Pictures.Clear();
            // Holds the last filename assigned, for the warning messages; if a frame fails before
            // its filename is set, the message shows the previous frame's file or an empty string.
            var picture = string.Empty;
            if (frames == null)
                return;
            foreach (ImPictureFrame imPictureFrame in frames)
            {
                try
                {
                    // An existing LocalFile is used as is; otherwise the frame is written out by
                    // SaveToFile and the returned path is used.
                    var item = new EditApicItem { Filename = File.Exists(imPictureFrame.LocalFile) ? imPictureFrame.LocalFile : imPictureFrame.SaveToFile(""), Description = imPictureFrame.Description, };
                    // A failure while reading the picture type does not drop the frame; it falls
                    // back to Other.
                    try
                    {
                        item.PictureType = imPictureFrame.PictureType;
                    }
                    catch
                    {
                        item.PictureType = ImPictureTypes.Other;
                    }
                    picture = item.Filename;
                    // BitmapCacheOption.OnLoad decodes the whole image at creation. The Uri
                    // constructor needs an absolute path; a relative one throws
                    // UriFormatException, which is caught below.
                    var frame = BitmapFrame.Create(new System.Uri(item.Filename), BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.OnLoad);
                    item.Width = frame.PixelWidth;
                    item.Height = frame.PixelHeight;
                    _pictures.Add(item);
                   
                }
                catch (FileNotFoundException ex)
                {
                    ServiceLocator.Log.Warning("Unable to add APIC(FileFormat): " + ex.Message + " file: " + picture);
                }
                catch (FileFormatException ex)
                {
                    ServiceLocator.Log.Warning("Unable to add APIC(FileFormat): " + ex.Message + " file: " + picture);
                }
                catch (System.NotSupportedException ex)
                {
                    ServiceLocator.Log.Warning("Unable to add APIC(FileFormat): " + ex.Message + " file: " + picture);
                }
                catch (System.UriFormatException ex)
                {
                    ServiceLocator.Log.Warning("Unable to add APIC(FileFormat): " + ex.Message + " file: " + picture);
                }
            }
        }

        /// <summary>
        /// Has no exception handling: an unreadable or non-image file throws to the caller, and
        /// since Add runs after decoding, nothing is added in that case.
        /// </summary>
        public void AddPictureFromFile(string filename)
        {
            var item = new EditApicItem { Description = "No description", Filename = filename, PictureType = ImPictureTypes.Other };
            var frame = BitmapFrame.Create(new System.Uri(item.Filename), BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.OnLoad);
            item.Width = frame.PixelWidth;
            item.Height = frame.PixelHeight;
            _pictures.Add(item);
            // Raises a Pictures notification in addition to the collection's own change event.
            OnPropertyChanged(() => Pictures);
        }

        private void AddPictureExecute(object param)
        {
        }

        private void EditPictureExecute(object param)
        {
           
        }

        private void DeletePictureExecute(object param)
        {
            // Removes by SelectedIndex, not SelectedItem; a value of -1 or one past the end throws
            // ArgumentOutOfRangeException. The index is then reset to -1, but SelectedItem is left
            // as it was.
            _pictures.RemoveAt(SelectedIndex);
            SelectedIndex = -1;
        }

        private void SavePictureExecute(object param)
        {
         
        }

        private void PastePictureExecute(object param)
        {
            
        }
    }
}
