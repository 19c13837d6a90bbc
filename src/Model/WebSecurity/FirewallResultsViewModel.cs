/*
 * Holds the progress, progress title and total weight for a firewall results page. Each setter
 * raises a property-change notification only when the value actually changes. TotalWeight can only
 * be set from inside the class, and the page supplies its own paywall text.
 */
using System;
using AppKit;
using ViewController;
using View;

namespace Model.WebSecurity
{
    public class FirewallResultsViewModel : BaseContentPageViewModel
    {
        float progress;
        float totalWeight;
        /// <summary>
        /// This title is shown until the first progress update replaces it.
        /// </summary>
        string progressTitle = GetText.L._("Turn Firewall On");

        public FirewallResultsViewModel ()
		{
        }
            
        public string ProgressTitle {
            get { return progressTitle; }
            set { 
                //try to avoid unnecessary redrawing
                if (String.Equals (progressTitle, value))
                    return;
                
                progressTitle = value;
                OnPropertyChanged ("ProgressTitle");
            }
        }

        /// <summary>
        /// object.Equals on floats treats NaN as equal to NaN, so assigning NaN again raises no
        /// second notification.
        /// </summary>
        public float Progress {
            get { return progress; }
            set {
                //try to avoid unnecessary redrawing
                if (object.Equals (progress, value))
                    return;
                
                progress = value;
                OnPropertyChanged ("Progress");
            }
        }

        public float TotalWeight {
            get { return totalWeight; }
            // Uses the same equality check as Progress before notifying.
            private set {
                //try to avoid unnecessary redrawing
                if (object.Equals (totalWeight, value))
                    return;
                
                totalWeight = value;
                OnPropertyChanged ("TotalWeight");
            }
        }
        
        public override PaywallViewModel PaywallVM => new PaywallViewModel {
            Title = GetText.L._("To delete duplicate files you must upgrade"),
            Subtitle = GetText.L._("Your system status is still SERIOUS")
        };
    }
}
