/*
 * Hands out a new E_Commerce_Data_Entities context on every dbConnection read.
 */
namespace E_Commerce.Data
{
    public static class Repository
    {
        public static E_Commerce_Data_Entities dbConnection
        {
            get { return new E_Commerce_Data_Entities(); }
        }
    }
}
