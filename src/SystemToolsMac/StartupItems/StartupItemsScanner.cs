/*
 * Builds the startup item list from the native LoginItems helper, which is pointed at the app's
 * data directory. Each scan empties both arrays first. Login items with a resolved path are added
 * as active to Results and ResultsActivated, and plist entries not already among the login items
 * are added as inactive to Results only.
 */
using Foundation;
using AppKit;
using CoreGraphics;
using SystemToolsNative;
using System.Linq;
using Utilizr.Info;

namespace SystemToolsMac.StartupItems {
    public class StartupItemsScanner : AbstractScanner  {
        NSString[] _loginItemsArray;
        NSString[] _loginItemsArrayFromPlist;

        NSMutableArray _results;
        /// <summary>
        /// Returns the same mutable array that each scan empties and refills, so its contents
        /// change when a later scan runs.
        /// </summary>
        public NSArray Results {
            get {
                return _results;
            }
        }

        NSMutableArray _resultsActivated;
        public NSArray ResultsActivated {
            get {
                return _resultsActivated;
            }
        }

        public override int ScannerType
        {
            get { return (int)Constants.ScannerType.StartupItems; }
        }

        public StartupItemsScanner() {            
            _results = new NSMutableArray();
            _resultsActivated = new NSMutableArray();
        }

        protected internal override void Implementation() {
            LoginItems loginItemsObj = new LoginItems();
            loginItemsObj.SetAppPath(AppInfo.DataDirectory);
            _results.RemoveAllObjects();
            _resultsActivated.RemoveAllObjects();
            _loginItemsArray = loginItemsObj.Items;
            NSImage img;

            foreach (string item in _loginItemsArray) {
                img = loginItemsObj.GetIconReference(item);
                StartupItemsItem newItem = new StartupItemsItem(item, loginItemsObj.GetItemPath(item), img, true);
                // Items whose path lookup returns null are left out of both arrays.
                if (loginItemsObj.GetItemPath(item) != null) {
                    _results.Add(newItem);
                    _resultsActivated.Add(newItem);
                }
            }

            _loginItemsArrayFromPlist = loginItemsObj.ItemsFromPlist;

            foreach (string item in _loginItemsArrayFromPlist)
            {
                img = loginItemsObj.GetIconReferenceFromPath(loginItemsObj.GetAppPathFromPlist(item));

                StartupItemsItem newItem = new StartupItemsItem(item, loginItemsObj.GetAppPathFromPlist(item), img, false);
                // Names are matched as exact strings against the login items, so a plist entry
                // that is already a login item is not added twice.
                if (_loginItemsArray.Any(p => ((string)p) == item))
                    continue;

                _results.Add(newItem);
    
            }
        } 
    }
}
