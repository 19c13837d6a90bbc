/*
 * Stores the user's plan and device licence state, persisted unchanged to account.jdat in the data
 * directory through the Loadable base. Trial, temporary and paid status are recomputed on every
 * read from the plan code and plan name. A plan counts as paid only when it is neither trial nor
 * temporary.
 */
using System;
using Utilizr;
using Utilizr.Info;
using System.IO;

namespace CyleRia.User
{
    public class Account : Loadable<Account>
    {
        public Account()
        {
           
        }

        /// <summary>
        /// The comparison ignores DateTime kind, so PlanExpires is treated as a UTC time.
        /// </summary>
        public bool IsExpired { get { return PlanExpires < DateTime.UtcNow; } }
        public bool IsTrial { get { return IsPlanCodeTrial(this.PlanCode); } }
        public DateTime PlanExpires { get; set; }
        public int DiscountPercentage { get; set; }
        public string PlanCode { get; set; }
        public string PlanName { get; set; }
        public bool IsTemporary { get { return IsPlanNameTemporary(this.PlanName); } }
        public bool IsSuperCharged { get; set; }
        public bool DeviceIsLicenced { get; set; }
        [Obsolete("Use DeviceIsLicenced to avoid ambiguity and double negative")]
        public bool DeviceUnavailable { get { return !DeviceIsLicenced; } set { DeviceIsLicenced = !value; } }

        public bool IsPaid
        {
            get
            {
                return !IsTrial && !IsTemporary;
            }
        }

        /// <summary>
        /// A missing plan code counts as trial. Otherwise any case-insensitive occurrence of free
        /// or trial matches, so "Pro_Trial_7d" is a trial.
        /// </summary>
        public static bool IsPlanCodeTrial(string planCode)
        {
            if (planCode == null)
                return true;
            return planCode.ToLower().Contains("free") || planCode.ToLower().Contains("trial");
        }

        public static bool IsPlanNameTemporary(string planName)
        {
            if (planName == null)
                return false;
            return planName.ToLower().Contains("provisional access");
        }

        protected override string CustomDesializeStep(string source)
        {
            return source;
        }

        protected override string CustomSerializeStep(string source)
        {
            return source;
        }

        protected override string getLoadPath()
        {
            return System.IO.Path.Combine(AppInfo.DataDirectory, "account.jdat");
        }
    }
}
