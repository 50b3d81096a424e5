/*
 * Configures the Entity Framework Core context for the shop's PostgreSQL database through Npgsql,
 * with one DbSet per entity. It also gives callers AddObject and DeleteObject in the style of the
 * older ObjectContext API. Every string column is mapped to citext, so text comparisons in queries
 * run case-insensitively in the database.
 */
using System.Configuration;
using System.Linq;
using Microsoft.EntityFrameworkCore;

namespace E_Commerce.Data
{
    public class E_Commerce_Data_Entities : DbContext
    {
        public virtual DbSet<ProductDefinition> ProductDefinition { get; set; }
        public virtual DbSet<Product> Product { get; set; }
        public virtual DbSet<ProductDefinitionDepartment> ProductDefinitionDepartment { get; set; }
        public virtual DbSet<Department> Department { get; set; }
        public virtual DbSet<ProductDefinitionImage> ProductDefinitionImage { get; set; }
        public virtual DbSet<Contact> Contact { get; set; }
        public virtual DbSet<ContactAddress> ContactAddress { get; set; }
        public virtual DbSet<City> City { get; set; }
        public virtual DbSet<Town> Town { get; set; }
        public virtual DbSet<Sale> Sale { get; set; }
        public virtual DbSet<SaleDelivery> SaleDelivery { get; set; }
        public virtual DbSet<SaleInvoiceAddress> SaleInvoiceAddress { get; set; }
        public virtual DbSet<SaleDetail> SaleDetail { get; set; }
        public virtual DbSet<SalePayment> SalePayment { get; set; }
        public virtual DbSet<Basket> Basket { get; set; }
        public virtual DbSet<BasketDetail> BasketDetail { get; set; }
        public virtual DbSet<Log_Exception> Log_Exception { get; set; }
        public virtual DbSet<ContentType> ContentType { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // Reads the connection string named E_Commerce_Data_Entities from the application
            // config whenever a context is configured; if that entry is missing, the indexer
            // returns null and this line throws.
            optionsBuilder.UseNpgsql(ConfigurationManager.ConnectionStrings["E_Commerce_Data_Entities"].ConnectionString);
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // citext is a PostgreSQL extension type, so the database must have that extension
            // installed. With it, equality and LIKE on these columns ignore case, so "ABC" matches
            // "abc".
            foreach (var entityType in modelBuilder.Model.GetEntityTypes())
                foreach (var property in entityType.GetProperties().Where(p => p.ClrType == typeof(string)))
                    property.SetColumnType("citext");
        }

        public void DeleteObject(object entity)
        {
            // Only marks the entity as Deleted; the row is removed on the next SaveChanges.
            Remove(entity);
        }
    }
}

namespace E_CommerceLib
{
    using Microsoft.EntityFrameworkCore;

    // ObjectSet.AddObject for the EF Core sets; in E_CommerceLib so that every caller, with or without "using E_Commerce.Data", sees it
    public static class ObjectSetExtension
    {
        public static void AddObject<TEntity>(this DbSet<TEntity> set, TEntity entity) where TEntity : class
        {
            // Only starts tracking the entity as Added; nothing is written and no generated Id is
            // set until SaveChanges.
            set.Add(entity);
        }
    }
}
