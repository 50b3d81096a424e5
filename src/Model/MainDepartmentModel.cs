using System.Collections.Generic;
using System.Linq;
using E_Commerce.Data;
using E_CommerceLib.Helper;

namespace E_CommerceLib.Model
{
    /// <summary>
    /// Departman tablosu ile ilgili ortak metotların bulunduğu abstract class
    /// </summary>
    public abstract class MainDepartmentModel
    {
        private int _DepartmentId;

        public virtual int DepartmentId
        {
            get { return _DepartmentId; }
            set { _DepartmentId = value; }
        }
        private int _MainDepartmentId;

        public virtual int MainDepartmentId
        {
            get { return _MainDepartmentId; }
            set { _MainDepartmentId = value; }
        }
        private string _DepartmentName;

        public virtual string DepartmentName
        {
            get { return _DepartmentName; }
            set { _DepartmentName = value; }
        }
        private int _OrderNumber;

        public virtual int OrderNumber
        {
            get { return _OrderNumber; }
            set { _OrderNumber = value; }
        }
        private bool _IsValid;

        public virtual bool IsValid
        {
            get { return _IsValid; }
            set { _IsValid = value; }
        }

        private int _ParentDepartmentId;

        public virtual int ParentDepartmentId
        {
            get { return _ParentDepartmentId; }
            set { _ParentDepartmentId = value; }
        }

        private ProductDefinition _ProductDefinition;

        public virtual ProductDefinition ProductDefinition
        {
            get { return _ProductDefinition; }
            set { _ProductDefinition = value; }
        }

        private IQueryable<ProductDefinition> _ProductDefinitionList;

        public IQueryable<ProductDefinition> ProductDefinitionList
        {
            get { return _ProductDefinitionList; }
            set { _ProductDefinitionList = value; }
        }

        /// <summary>
        /// Aktif tüm departman listesini döndürür
        /// </summary>
        /// <returns>Aktif tüm departmanların bulunduğu List</returns>
        public virtual IQueryable<Department> GetValidDepartmentList()
        {
            return Repository.dbConnection.Department.Where(v => v.IsValid);
        }

        /// <summary>
        /// Aktif tüm ana departman listesini döndürür
        /// </summary>
        /// <returns>Aktif tüm ana departmanların bulunduğu List</returns>
        public virtual IQueryable<Department> GetValidMainDepartmentList()
        {
            return GetValidDepartmentList().Where(d => d.ParentDepartmentId == null && d.IsValid);
        }

        /// <summary>
        /// Gelen Id ile aktif departman bilgisini döndürür
        /// </summary>
        /// <param name="Id">Aktif departman Id si</param>
        /// <returns>Aktif Department objesi</returns>
        public virtual Department GetDepartmentById(int Id)
        {
            return Repository.dbConnection.Department.Where(d => d.IsValid && d.Id == Id).FirstOrDefault();
        }

        /// <summary>
        /// Gelen Id'nin ana departman Id'si varsa ana departman bilgisi döndürülüyor yoksa kendi bilgisi döndürülüyo
        /// </summary>
        /// <param name="Id">Departman Id si</param>
        /// <returns>Ana Department objesi</returns>
        public virtual Department GetMainDepartmentById(int Id)
        {
            var dep = GetDepartmentById(Id);
            if (dep.ParentDepartmentId.HasValue) 
                return Repository.dbConnection.Department.Where(d => d.IsValid && d.Id == dep.ParentDepartmentId).FirstOrDefault();
            else 
                return dep;
        }
   
        /// <summary>
        /// Ana departmanın id si verilince tüm alt departmanları dönen list.
        /// </summary>
        /// <param name="Id">Departman Id si</param>
        /// <returns>Alt Department objesi List</returns>
        public virtual IQueryable<Department> GetSubDepartmentByMainDepartmentList(int Id)
        {
            return Repository.dbConnection.Department.Where(v => v.ParentDepartmentId == Id && v.IsValid);
        }

        /// <summary>
        /// Aktif departmanların isimlerini dönen metot
        /// </summary>
        /// <param name="Id">gönderilecek aktif department Id si</param>
        /// <returns>gönderilen department Id sine göre departmanın ismi</returns>
        public static string GetDepartmentNameById(int Id)
        {
            return Repository.dbConnection.Department.Where(v => v.Id == Id).Select(v => v.Name).FirstOrDefault();
        }
    }
}
