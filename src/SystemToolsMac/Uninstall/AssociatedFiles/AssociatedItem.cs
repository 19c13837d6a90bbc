/*
 * Holds one found file or folder as a Cocoa object registered under the name AssociatedItem, so
 * its properties can be read and observed from Objective-C by their exported keys. Each setter
 * wraps the assignment in WillChangeValue and DidChangeValue with the matching key, which sends
 * the key-value observing notifications. The constructor goes through the same setters. Directory
 * paths are normalised to end with a separator, and HasBeenDeleted starts false.
 */
using System;
using Foundation;
using SystemToolsMac.Interfaces;

namespace SystemToolsMac.Uninstall.AssociatedFiles
{
    [Register("AssociatedItem")]
    public class AssociatedItem : NSObject, IAssociatedItem
    {
        [Export("Name")]
        public string Name
        {
            get { return _name; }
            set 
            { 
                // The key constant must equal the Export name, since observers are notified for
                // that key string; the same pairing repeats for every property below.
                WillChangeValue(_nameKey);
                _name = value; 
                DidChangeValue(_nameKey);
            }
        }
        private string _name;
        const string _nameKey = "Name";

        [Export("FullPath")]
        public string FullPath
        {
            get { return _fullPath; }
            set {
                WillChangeValue(_fullPathKey);
                _fullPath = value;
                DidChangeValue(_fullPathKey);
            }
        }
        private string _fullPath;
        const string _fullPathKey = "FullPath";

        [Export("Size")]
        public long Size
        {
            get { return _size; }
            set {
                WillChangeValue(_sizeKey);
                _size = value;
                DidChangeValue(_sizeKey);
            }
        }
        private long _size;
        const string _sizeKey = "Size";

        [Export("IsFile")]
        public bool IsFile
        {
            get { return _isFile; }
            set {
                WillChangeValue(_isFileKey);
                _isFile = value;
                DidChangeValue(_isFileKey);
            }
        }
        private bool _isFile;
        const string _isFileKey = "IsFile";

        [Export("HasBeenDeleted")]
        public bool HasBeenDeleted
        {
            get { return _hasBeenDeleted; }
            set {
                WillChangeValue(_hasBeenDeletedKey);
                _hasBeenDeleted = value;
                DidChangeValue(_hasBeenDeletedKey);
            }
        }
        private bool _hasBeenDeleted;
        const string _hasBeenDeletedKey = "HasBeenDeleted";

        [Export("AssociatedType")]
        public AssociatedType AssociatedType
        {
            get { return _associatedType; }
            set {
                WillChangeValue(_associatedTypeKey);
                _associatedType = value;
                DidChangeValue(_associatedTypeKey);
            }
        }
        AssociatedType _associatedType;
        const string _associatedTypeKey = "AssociatedType";

        public AssociatedItem(string name, string fullPath, long size, bool isFile, AssociatedType type)
        {
            Name = name;
            FullPath = fullPath;
            Size = size;
            IsFile = isFile;
            AssociatedType = type;
            HasBeenDeleted = false;

            // Directories get a trailing separator so their paths read as folders:
            // "/Users/a/Library/Caches/Foo" becomes ".../Foo/", while a path already ending in "/"
            // is left alone. Files keep their path as given, and the append goes through the
            // setter, so it notifies observers again.
            if (!isFile && !FullPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                FullPath += System.IO.Path.DirectorySeparatorChar;
            }
        }
    }
}
