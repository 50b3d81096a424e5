/*
 * Describes a product definition and reads ProductDefinition and Product rows from the shared
 * Repository.dbConnection context. The constructor creates an empty MainProductModel, so the
 * nested model is never null on a new instance. GetValidProductDefiniton builds on
 * GetProductDefinition, so overriding the latter also changes what the former returns.
 * ProductListingData adds a barcode to the same shape.
 */
using E_Commerce.Data;
using E_CommerceLib.Controller;
using E_CommerceLib.Helper;
using System;
using System.Data.Entity.Validation;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace E_CommerceLib.Model
{
	public class MainProductDefinitionModel
	{
		public MainProductDefinitionModel()
		{
			MainProductModel = new MainProductModel();
		}

		public virtual int ProductDefinitionId { get; set; }
		public virtual string ProductDefinitionName { get; set; }
		public virtual decimal ProductDefinitionPrice { get; set; }
		public virtual decimal ProductDefinitionExPrice { get; set; }
		public virtual string ProductDefinitionImagePath { get; set; }
		public virtual string ProductDefinitionCode { get; set; }
		public virtual decimal ProductDefinitionTaxRate { get; set; }
		public virtual string ProductDefinitionExplanation { get; set; }
		public virtual int ProductDefinitionStock { get; set; }
		public virtual bool ProductDefinitionIsValid { get; set; }
		public virtual MainProductModel MainProductModel { get; set; }

		/// <summary>
		/// Returns null when no row matches, or a new empty ProductDefinition after logging if the
		/// query throws.
		/// </summary>
		public virtual ProductDefinition GetProductDefinitionById(int Id)
		{
			try
			{
				return Repository.dbConnection.ProductDefinition.Where(v => v.Id == Id).FirstOrDefault();
			}
			catch (Exception ex)
			{
				ex.Log("GetProductById-MainProductModel");
				return new ProductDefinition();
			}
		}

		/// <summary>
		/// Exposes the whole table as a query, and no rows load until it is enumerated.
		/// </summary>
		public virtual System.Linq.IQueryable<ProductDefinition> GetProductDefinition()
		{
			return Repository.dbConnection.ProductDefinition;
		}
		public virtual System.Linq.IQueryable<ProductDefinition> GetValidProductDefiniton()
		{
			return GetProductDefinition().Where(v => v.Isvalid);
		}

		public virtual System.Linq.IQueryable<Product> GetValidProduct()
		{
			return Repository.dbConnection.Product.Where(v => v.IsValid);
		}
	}


	public class ProductListingData : MainProductDefinitionModel
	{
		public string Barcode { get; set; }
	}
}
