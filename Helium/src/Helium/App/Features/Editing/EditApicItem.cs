/*
 * Holds the editable state of one embedded picture for display in a list: the image file path, a
 * description, the picture type with its display string, and the pixel size with a formatted size
 * string. Setting PictureType recomputes PictureTypeString, and setting Width or Height recomputes
 * PictureSize, so each derived string is refreshed whenever its source changes. Every setter
 * stores the value and raises a change notification through the base class's OnPropertyChanged, so
 * bound views refresh.
 */
using ZalreLia.Abstractions.Types;
using Telerik.Windows.Controls;
using ZalreLia.Abstractions.Helpers;


namespace Helium.App.Features.Editing
{
    public class EditApicItem : ViewModelBase
    {
        private string _filename;
        public string Filename
        {
            get { return _filename; }
            set
            {
                _filename = value;
                OnPropertyChanged(() => Filename);
            }
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                OnPropertyChanged(() => Description);
            }
        }

        private ImPictureTypes _pictureType;
        public ImPictureTypes PictureType
        {
            get { return _pictureType; }
            set
            {
                _pictureType = value;
                // The display string is set before PictureType's own notification, so a listener
                // reacting to PictureType already sees the matching text.
                PictureTypeString = TagHelpers.PictureTypeDisplayName(_pictureType);
                OnPropertyChanged(() => PictureType);
            }
        }

        private string _pictureTypeString;
        public string PictureTypeString
        {
            get { return _pictureTypeString; }
            set
            {
                _pictureTypeString = value;
                OnPropertyChanged(() => PictureTypeString);
            }
        }

        private int _width;
        public int Width
        {
            get { return _width; }
            set
            {
                _width = value;
                OnPropertyChanged(() => Width);
                // The size string reads both fields, so setting Width before Height gives an
                // interim value: with Height still 0, Width = 640 yields "640*0 pixels" until
                // Height is set to, say, 480, giving "640*480 pixels".
                PictureSize = $"{Width}*{Height} pixels";
            }
        }

        private int _height;
        public int Height
        {
            get { return _height; }
            set
            {
                _height = value;
                OnPropertyChanged(() => Height);
                PictureSize = $"{Width}*{Height} pixels";
            }
        }

        private string _pictureSize;
        public string PictureSize
        {
            get { return _pictureSize; }
            set
            {
                _pictureSize = value;
                OnPropertyChanged(() => PictureSize);
            }
        }
    }
}
