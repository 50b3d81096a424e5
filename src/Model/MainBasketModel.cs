/*
 * Holds one basket line (amount, quantity, department, product and its definition) and also reads
 * and writes the current user's basket in the ASP.NET session. The session keys "BasketList" and
 * "BasketId" are the state shared between calls: the set methods store values under them, the get
 * methods read them back with fallbacks, and KillBasket clears both. Every session method goes
 * through HttpContext.Current, so it must run inside a web request.
 */
using E_Commerce.Data;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;

namespace E_CommerceLib.Model
{
    public class MainBasketModel
    {
        /// <summary>
        /// Fallback that getBasketList returns when the session holds no basket; the constructor
        /// starts it empty, so a fresh instance yields an empty list rather than null.
        /// </summary>
        protected List<MainBasketModel> BasketList;
        protected int basketId;

        private int _basketId;
        private decimal amount;
        private int quantity;
        private int departmentId;
        private string departmentName;
        private MainProductModel product;
        private MainProductDefinitionModel productDefinition;

        public MainBasketModel() : base()
        {
            BasketList = new List<MainBasketModel>();
        }
        public virtual int BasketId
        {
            get { return _basketId; }
            set { _basketId = value; }
        }
        public virtual decimal Amount
        {
            get { return amount; }
            set { amount = value; }
        }
        public virtual int Quantity
        {
            get { return quantity; }
            set { quantity = value; }
        }
        public virtual int DepartmentId
        {
            get { return departmentId; }
            set { departmentId = value; }
        }
        public virtual string DepartmentName
        {
            get { return departmentName; }
            set { departmentName = value; }
        }
        public virtual MainProductModel Product
        {
            get { return product; }
            set { product = value; }
        }
        public virtual MainProductDefinitionModel ProductDefinition
        {
            get { return productDefinition; }
            set { productDefinition = value; }
        }
        public List<MainBasketModel> getBasketList()
        {
            // A stored session value overwrites the field; because of the as cast, a stored object
            // that is not a List<MainBasketModel> gives null rather than an exception.
            if (HttpContext.Current.Session["BasketList"] != null)
                BasketList = HttpContext.Current.Session["BasketList"] as List<MainBasketModel>;
            return BasketList;
        }
        public void setBasketList(List<MainBasketModel> _basket)
        {
            HttpContext.Current.Session["BasketList"] = _basket;
        }
        public int getBasketId()
        {
            // Gives 0 when nothing is stored, such as before setBasketId or after KillBasket; a
            // stored 5 comes back as 5 through Convert.ToInt32.
            if (HttpContext.Current.Session["BasketId"] != null)
                return Convert.ToInt32(HttpContext.Current.Session["BasketId"]);
            else return 0;
        }
        public void setBasketId(int Id)
        {
            HttpContext.Current.Session["BasketId"] = Id;
        }
        public void KillBasket()
        {
            // With both keys null, getBasketList falls back to this instance's current BasketList
            // field and getBasketId returns 0.
            HttpContext.Current.Session["BasketList"] = null;
            HttpContext.Current.Session["BasketId"] = null;
        }
    }
}
