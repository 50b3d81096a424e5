/*
 * Exposes deferred queries over cities, and over the towns of one city, from the shared
 * Repository.dbConnection context.
 */
using System;
using System.Linq;
using E_Commerce.Data;

namespace E_CommerceLib.Controller
{
    public static class ReferenceDataController
    {
        public static IQueryable<City> GetCities()
        {
            return Repository.dbConnection.City;
        }
        
        public static IQueryable<Town> GetTownByCityId(Int32 cityId)
        {
            return Repository.dbConnection.Town.Where(v => v.CityId == cityId);
        }
    }
}
