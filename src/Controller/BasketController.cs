/*
 * Keeps a shopping basket in the web session and mirrors it into Basket and BasketDetail database
 * rows. AddBasket, RemoveBasketItem and UpdateBasketItem change the session list of
 * MainBasketModel entries, which are matched by product barcode. SaveOrUpdateBasket then copies
 * the list to the database, where rows are matched by basket id and ProductId. The basket id is
 * read and written through getBasketId and setBasketId, and the list through getBasketList and
 * setBasketList. SaveOrUpdateBasket inserts the basket, updates it, or invalidates it when the
 * list is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using E_CommerceLib.Model;
using E_Commerce.Data;
using System.Web;

namespace E_CommerceLib.Controller
{
    /// <summary>
    /// Derives from MainBasketModel, so a BasketController is itself a basket entry and can be
    /// stored in BasketList, as AddBasket does.
    /// </summary>
    public class BasketController : MainBasketModel
    {
        public BasketController()
            : base()
        {
            // Starts with an empty list and empty product objects, so a new instance has no null
            // Product or ProductDefinition.
            this.BasketList = new List<MainBasketModel>();
            this.Product = new MainProductModel();
            this.ProductDefinition = new MainProductDefinitionModel();
        }

        /// <summary>
        /// Adds one entry to the basket, or merges it with an entry that has the same barcode, and
        /// then saves the list to the session and the database.
        /// </summary>
        public void AddBasket(BasketController data)
        {
            //eğer sepette aynı product daha önce eklenmiş ise adet toplanıyor.
            getBasketList();
            
            // A product already in the basket is found by barcode, not by ProductId.
            if (BasketList.Any(v => v.Product.ProductBarcode == data.Product.ProductBarcode))
            {
                MainBasketModel b = getBasketList()
                    .Where(v => v.Product.ProductBarcode == data.Product.ProductBarcode)
                    .FirstOrDefault();

                // Stock is checked for the combined quantity: with 2 already in the basket and 3
                // added, availability is asked for 5. If that fails, nothing changes, but the list
                // is still saved below.
                if (MainProductModel.ProductAvailable(data.Product.ProductId, (data.Quantity + b.Quantity)))
                {
                    // Passing false removes the old entry without a database write, because the
                    // single SaveOrUpdateBasket call at the end does that.
                    RemoveBasketItem(data.Product.ProductBarcode, false);

                    // The merged entry goes at the end of the list. Its Amount is the sum of the
                    // two stored amounts, not price times quantity.
                    BasketList.Add(new BasketController 
                    {
                        ProductDefinition = new MainProductDefinitionModel
                        {
                            ProductDefinitionImagePath = data.ProductDefinition.ProductDefinitionImagePath,
                            ProductDefinitionName = data.ProductDefinition.ProductDefinitionName,
                            ProductDefinitionCode = data.ProductDefinition.ProductDefinitionCode,
                            ProductDefinitionId = data.ProductDefinition.ProductDefinitionId
                        }, 
                        Product = new MainProductModel 
                        {
                            ProductBarcode = data.Product.ProductBarcode, 
                            ProductPrice = data.Product.ProductPrice, 
                            ProductId = data.Product.ProductId 
                        },
                        DepartmentId = data.DepartmentId,
                        DepartmentName = data.DepartmentName,
                        Quantity = (b.Quantity + data.Quantity),
                        Amount = b.Amount + data.Amount
                    });
                }
            }
            else
                BasketList.Add(data);

            setBasketList(BasketList);

            // Runs on every path, including when the stock check failed.
            this.SaveOrUpdateBasket();
        }

        /// <summary>
        /// Removes every entry with this barcode. The database is only updated when IsUpdate is
        /// true.
        /// </summary>
        public void RemoveBasketItem(string ProductBarcode, bool IsUpdate)
        {
            getBasketList().RemoveAll(b => b.Product.ProductBarcode == ProductBarcode);

            // Writes BasketList straight to the session key instead of going through
            // setBasketList.
            HttpContext.Current.Session["BasketList"] = BasketList;

            if (IsUpdate) this.SaveOrUpdateBasket();
        }

        /// <summary>
        /// Sets an entry's quantity, and recomputes its amount from the unit price. For example, a
        /// price of 25 and a quantity of 3 give 75.
        /// </summary>
        public void UpdateBasketItem(string ProductBarcode, int ProductQuantity)
        {
            if (MainProductModel.ProductAvaliableByBarcode(ProductBarcode, ProductQuantity))
            {
                MainBasketModel b = getBasketList()
                    .Where(v => v.Product.ProductBarcode == ProductBarcode).FirstOrDefault();
                // If no entry has the barcode, the method returns before saving. When stock is
                // short, it skips the change but still saves.
                if (b == null) return;
                b.Quantity = ProductQuantity;
                b.Amount = b.Product.ProductPrice * ProductQuantity;
            }

            // Saves even when the quantity was not changed.
            this.SaveOrUpdateBasket();
        }

        /// <summary>
        /// Copies the session basket to the database. Any exception is logged and swallowed, so
        /// callers never see a failure.
        /// </summary>
        public void SaveOrUpdateBasket()
        {
            try
            {
                E_Commerce_Data_Entities savebasketdb = Repository.dbConnection;
                E_Commerce_Data_Entities savebasketdetaildb = Repository.dbConnection;
                
                // Anonymous users keep this blank Contact, whose Id stays at its default of 0, so
                // no ContactId is set on a new basket.
                Contact user  = new Contact();

                if (HttpContext.Current.User.Identity.IsAuthenticated)
                    user = UserController.GetUserByUserName(HttpContext.Current.User.Identity.Name) ?? user;

                if (getBasketList() != null && getBasketList().Count() > 0)
                {
                    // The check uses the stored basket id, not the session id that is written into
                    // SessionGuid.
                    if (!IsRecordBasketInDatabase(getBasketId()))
                    {
                        Basket b = new Basket();

                        if (user.Id > 0) b.ContactId = user.Id;

                        b.Amount = BasketList.Sum(v => v.Amount);
                        b.SessionGuid = HttpContext.Current.Session.SessionID;
                        b.IsOrder = false;
                        b.IsValid = true;

                        savebasketdb.Basket.AddObject(b);

                        // Saving before the detail rows are built is what gives b.Id its database
                        // value, which the details and setBasketId need.
                        savebasketdb.SaveChanges();

                        setBasketId(b.Id);

                        foreach (MainBasketModel bItem in BasketList)
                        {
                            BasketDetail bd = new BasketDetail();
                            
                            bd.BasketId = b.Id;
                            bd.ProductId = bItem.Product.ProductId;
                            bd.Price = bItem.Product.ProductPrice;
                            bd.Quantity = bItem.Quantity;
                            
                            savebasketdetaildb.BasketDetail.AddObject(bd);
                        }
                        savebasketdetaildb.SaveChanges();
                    }
                    else
                    { 
                        #region BasketAmount ceredeki Baket üzerindeki Amount sütünü güncelleme
                        
                        E_Commerce_Data_Entities updateBasketDb = Repository.dbConnection;
                        // Loads the basket through updateBasketDb, so the SaveChanges on that same
                        // context stores the new Amount.
                        Basket basketEntity = GetBasketById(getBasketId(), updateBasketDb);
                        basketEntity.Amount = BasketList.Sum(b => b.Amount);

                        updateBasketDb.SaveChanges();
                        #endregion

                        setBasketId(basketEntity.Id);

                        foreach (MainBasketModel bDetailItem in BasketList)
                        {
                            #region BasketDetail edit ve update işlemi

                            E_Commerce_Data_Entities savebasketdetaildb1 = Repository.dbConnection;

                            // An existing detail row is matched by basket id and ProductId.
                            var bdexist = savebasketdetaildb1.BasketDetail.Where(v => 
                                v.BasketId == basketEntity.Id &&
                                v.ProductId == bDetailItem.Product.ProductId).Any();

                            if (!bdexist)
                            { 
                                BasketDetail bd = new BasketDetail();
                                bd.BasketId = basketEntity.Id;
                                bd.ProductId = bDetailItem.Product.ProductId;
                                bd.Quantity = bDetailItem.Quantity;
                                bd.Price = bDetailItem.Product.ProductPrice;

                                savebasketdetaildb.BasketDetail.AddObject(bd);
                                savebasketdetaildb.SaveChanges();
                            }
                            else
                            {
                                E_Commerce_Data_Entities updatebasketdetaildb = Repository.dbConnection;

                                var bDetail = updatebasketdetaildb.BasketDetail.Where(v => 
                                    v.BasketId == basketEntity.Id &&
                                    v.ProductId == bDetailItem.Product.ProductId).FirstOrDefault();

                                // Only Quantity is updated on an existing row. The stored Price is
                                // left unchanged.
                                bDetail.Quantity = bDetailItem.Quantity;

                                updatebasketdetaildb.SaveChanges();
                            }
                            #endregion
                        }
                        
                        //BasketList Session'daki product ile Ceredeki BasketDetail da product tutarlılığı için
                        #region Basket Durum Kontrolü

                        //eğer session doki product sayısıyla ceredeki basket da ki product sayısı tutmuyorsa
                        if (BasketList.Count != basketEntity.BasketDetail.Count)
                        {
                            // Runs when the counts differ. It deletes each database detail whose
                            // product is no longer in the session list, so the rows match the list
                            // again.
                            E_Commerce_Data_Entities removeBasketDetailDb = Repository.dbConnection;

                            //basketEntity product list
                            foreach (BasketDetail bdDetail in basketEntity.BasketDetail)
                            {
                                if (!BasketList.Any(v => v.Product.ProductId == bdDetail.ProductId))
                                {
                                    var r = removeBasketDetailDb.BasketDetail
                                        .Where(v => v.BasketId == basketEntity.Id && v.ProductId == bdDetail.ProductId)
                                        .FirstOrDefault();

                                    // The row is loaded again through removeBasketDetailDb, so the
                                    // deleted object belongs to the context that saves at 203.
                                    removeBasketDetailDb.DeleteObject(r);
                                }
                            }

                            removeBasketDetailDb.SaveChanges();
                        }

                        #endregion
                    }
                }
                else if (getBasketList() != null && getBasketList().Count() == 0 && getBasketId() > 0)
                {
                    // An empty list with a stored id means the basket was emptied. The basket is
                    // kept but marked invalid, and all its detail rows are deleted.
                    E_Commerce_Data_Entities deleteBasketDb = Repository.dbConnection;

                    Basket b = GetBasketById(getBasketId(), deleteBasketDb);
                    b.IsValid = false;

                    deleteBasketDb.SaveChanges();

                    E_Commerce_Data_Entities deleteBasketDetailDb = Repository.dbConnection;

                    // ToList loads all the rows before any deletion starts.
                    foreach (BasketDetail bDetailItem in GetBasketDetailList(b.Id).ToList())
                    {
                        var res = deleteBasketDetailDb.BasketDetail.Where(v => v.BasketId == b.Id && v.ProductId == bDetailItem.ProductId).FirstOrDefault();
                        deleteBasketDetailDb.DeleteObject(res);
                    }

                    deleteBasketDetailDb.SaveChanges();
                    // Resetting the id means the next non-empty save inserts a new basket row.
                    setBasketId(0);
                }
            }
            catch (Exception ex)
            {
                Helper.Extension.Log(ex, "SaveOrUpdateBasket");
            }
        }

        /// <summary>
        /// Guid ile session.Guid karşılaştılarak database kontrolü
        /// </summary>
        public bool IsRecordBasketInDatabase(string guid)
        {
            // Looks a basket up by its SessionGuid value. The int overload below, which
            // SaveOrUpdateBasket uses, looks it up by Id.
            return Repository.dbConnection.Basket.Any(v => v.SessionGuid == guid);
        }

        public bool IsRecordBasketInDatabase(int Id)
        {
            return Repository.dbConnection.Basket.Any(v => v.Id == Id);
        }

        public static Basket GetBasketByGuid(string guid)
        {
            // Returns null when no basket has this guid.
            return Repository.dbConnection.Basket.Where(v => v.SessionGuid == guid).FirstOrDefault();
        }

        public static Basket GetBasketByGuid(string guid, E_Commerce_Data_Entities entity)
        {
            return entity.Basket.Where(v => v.SessionGuid == guid).FirstOrDefault();
        }

        /// <summary>
        /// Takes the caller's context so that changes to the returned entity are saved by that
        /// context's SaveChanges.
        /// </summary>
        public static Basket GetBasketById(int id, E_Commerce_Data_Entities entity)
        {
            return entity.Basket.Where(v => v.Id == id).FirstOrDefault();
        }

        /// <summary>
        /// Id tipinde id bilgisine göre eşleştirildi
        /// </summary>
        public static IQueryable<BasketDetail> GetBasketDetailList(int basketId)
        {
            // Returns a query that has not run yet, so callers that delete rows while looping
            // should call ToList first, as SaveOrUpdateBasket does.
            return Repository.dbConnection.BasketDetail.Where(v=>v.BasketId == basketId);
        }
    }
}
