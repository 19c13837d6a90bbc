using System;
using System.Collections.Generic;
using System.IO;
using SystemToolsMac.Interfaces;
using SystemToolsMac.Util;
using SystemToolsMac.Wrappers;
using Utilizr.Logging;

namespace SystemToolsMac.Uninstall.AssociatedFiles
{
    /*
     * Most AssociatedFileScanners are organized in this pattern:
     *   <LEVEL 1> App named subfolders in XYZ Associated File Folder
     *   <LEVEL 2> Full child hierarchy inside matched Apps Folders
     * 
     * That hierarchy is reflective of how these associated files are 
     * arranged in the filesystem. We cannot know that these files
     * are associated files until "Matching" occurs and 
     * we explore further into the associated file type's folder
     *
     * Not all the AssociatedFileScanners follow this pattern exactly,
     * but most will have these 2 general cases to look for
     *  
     * It's also common that we will find no items that associate with the
     * application that is being uninstalled for these scanners, that is normal
     * */
    public abstract class AbstractAssociatedFileScanner
    {
        /// <summary>
        /// Raised once per added file or folder, carrying its size, with 0 for folders. This can be
        /// used to total up the space to be freed.
        /// </summary>
        public event EventHandler<AssociatedItemEventArgs> AssociatedItemFound;

        /// <summary>
        /// Raised once for each child name tested by a matcher. A child tested by several matchers
        /// is counted once per matcher.
        /// </summary>
        public event EventHandler AssociatedItemScanned;

        public abstract IList<string> SearchPaths { get; }

        public abstract AssociatedType AssociatedType { get; }

        protected IUninstallItem _uninstallItem;

        protected AbstractAssociatedFileScanner(IUninstallItem itemToCheck)
        {
            _uninstallItem = itemToCheck;
        }

        /// <summary>
        /// run through all the searchpaths of the scanner's AssociatedType
        /// and let the scanner do its thing to find associates
        /// </summary>
        public void FindAssociates()
        {
            foreach (string path in SearchPaths)
            {
                try
                {
                    // let the AssociatedFileScanner examine this folderPath 
                    // for Associates and AddItems if they are found
                    if (!Directory.Exists(path))
                    {
                        // Missing folders are normal, for example a local-domain path that was
                        // never created.
                        continue;
                    }
                    FindAssociatesForPath(path);
                }
                catch (Exception ex)
                {
                    // A failure in one search path is logged and the remaining paths are still
                    // scanned.
                    Log.Exception(ex);
                }
            }
        }

        /// <summary>
        /// Find associates in the folderPath.
        /// Let the scanner define how and what an associate is.
        /// If an associate is found use AddItems with the found associate, 
        /// this take care of firing the AssociatedItemFound event.
        /// </summary>
        public abstract void FindAssociatesForPath(String folderPath);
        
        /// <summary>
        /// Adds the file.
        /// </summary>
        /// <param name="file">FileInfoWrapper.</param>
        internal virtual void AddFile(IFileInfo file)
        {
            // don't include aliases.
            if (file.IsAlias)
            {
                // Aliases are skipped so that deleting the found items never touches what a link
                // points at.
                return;
            }

            // Length is read before adding the item and again for the event. A file removed in
            // between throws, and the exception is caught by the caller.
            _uninstallItem.AddAssociatedItem(new AssociatedItem(file.Name, file.FullName, file.Length, 
                true, AssociatedType));

            OnAssociatedItemFound(file.Length);
        }

        internal virtual void AddDirectory(IDirectoryInfo directory)
        {
            if (directory.IsAlias)
            {
                return;
            }

            // The size is recorded as 0 on purpose, so size totals count files only.
            _uninstallItem.AddAssociatedItem(new AssociatedItem(directory.Name, directory.FullName, 0,
                false, AssociatedType));

            // Its very slow to go re-query up for the directory size so we won't
            OnAssociatedItemFound(0L);
        }
        
        /// <summary>
        /// Runs through all the children of a directory, and calls this.AddItem
        /// </summary>
        /// <param name="folder">DirectoryInfoWrapper with your folderpath.</param>
        internal virtual void AddChildItems(IDirectoryInfo folder)
        {
            try
            {
                // Recursing into a linked folder could walk outside the matched folder or loop
                // forever.
                if (folder.IsAlias)
                {
                    return;
                }

                IEnumerable<IFileInfo> childFiles = folder.GetFiles();
                foreach (IFileInfo file in childFiles)
                {
                    AddFile(file);
                }

                IEnumerable<IDirectoryInfo> childDirs = folder.GetDirectories();
                foreach (IDirectoryInfo dir in childDirs)
                {
                    // A directory is added before its contents, so parents come before children in
                    // the item list.
                    AddDirectory(dir);
                    AddChildItems(dir);
                }
            }
            catch (Exception ex)
            {
                // An error partway through, such as a denied subfolder, leaves the items already
                // added in place and stops this level only.
                Log.Exception(ex);
            }
        }
              
        // a generic method you can use to get the child directories for a given path in the associates search paths
        internal virtual IEnumerable<IDirectoryInfo> ChildDirectories(string path)
        {
            var folder = new DirectoryInfoWrapper(path);
            IEnumerable<IDirectoryInfo> dirs = folder.GetDirectories();
            
            // This is an iterator, so nothing is read until enumeration starts, and each
            // enumeration lists the folder again.
            foreach (IDirectoryInfo dir in dirs) { yield return dir; }
        }

        // a generic method you can use to get the child files for a given path in the associates search paths
        internal virtual IEnumerable<IFileInfo> ChildFiles(string path)
        {
            var folder = new DirectoryInfoWrapper(path);
            IEnumerable<IFileInfo> files = folder.GetFiles();
            
            foreach (IFileInfo file in files) { yield return file; }
        }

        protected virtual void OnAssociatedItemFound(long fileSize)
        {
            // The handler is copied first so that a subscriber removed on another thread cannot
            // cause a null call.
            var handler = AssociatedItemFound;

            if(handler == null)
            {
                return;
            }

            handler(this, new AssociatedItemEventArgs (fileSize));
        }

        protected virtual void OnAssociatedItemScanned()
        {
            var handler = AssociatedItemScanned;

            if(handler == null)
            {
                return;
            }

            handler(this, new EventArgs ());
        }
    }
}
