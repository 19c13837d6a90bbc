/*
 * Keeps the known VPN cities in memory behind a lock and persists them through the Loadable base
 * to cities.jdat in the data directory. CitiesUpdated is raised after each replacement. Every
 * reader works on a copy of the array, so searches and name lookups are not disturbed by a
 * concurrent Update.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using Utilizr;
using Utilizr.Info;
using System.IO;
using System.Linq;

namespace CyleRia
{
    public class CityList : Loadable<CityList>
    {
        [JsonProperty("vpnCities")]
        private Api.VPNCity[] _cities { get; set; }
        [JsonIgnore]
        public IEnumerable<Api.VPNCity> Cities 
        { 
            get
            {
                return GetShallowClone();
            }
        }

        object LOCK = new object();

        public event EventHandler CitiesUpdated;

        /// <summary>
        /// Copies only the array, so the VPNCity objects stay shared with the stored list. A null
        /// list yields an empty array.
        /// </summary>
        public Api.VPNCity[] GetShallowClone()
        {
            lock(LOCK)
            {
                if (_cities == null)
                    return new Api.VPNCity[0];

                return (Api.VPNCity[])_cities.Clone();
            }
        }

        public void Update(Api.VPNCity[] cities)
        {
            // Only the reference swap is locked; saving and raising the event both run after the
            // lock is released.
            lock(LOCK)
                _cities = cities;
            
            SaveInstance();
            OnCitiesUpdated();
        }

        public IEnumerable<Api.VPNCity> GetCitiesByNames(List<string> cityNames)
        {
            var cities = GetShallowClone().ToList<Api.VPNCity>();
            if (cities.Count == 0 || cityNames == null)
                return new List<Api.VPNCity>();
            return cities.Where(c => cityNames.Contains(c.Name));
        }

        public IEnumerable<Api.VPNCity> Search(string searchTerm)
        {
            searchTerm = searchTerm.ToLower();
            var cities = GetShallowClone();
            // The second OrderBy re-sorts by region. Because OrderBy is stable, cities within one
            // region stay in name order.
            return cities.Where(city => city.MeetsSearchCriteria(searchTerm)).OrderBy(city => city.Name).OrderBy(city => city.Region);
        }

        protected virtual void OnCitiesUpdated()
        {
            if (CitiesUpdated == null)
                return;

            CitiesUpdated(this, new EventArgs());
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
            return System.IO.Path.Combine(AppInfo.DataDirectory, "cities.jdat");
        }
    }
}
