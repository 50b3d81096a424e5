/*
 * Reads and writes Department rows through the shared Repository.dbConnection context, and builds
 * a readable path of names from a department up to its top ancestor. Lookups by id only see
 * departments with IsValid true, so an invalid ancestor ends a hierarchy walk. The write methods
 * log any exception, and two of them return 0 on failure instead of an id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using E_Commerce.Data;
using E_CommerceLib.Helper;
using E_CommerceLib.Model;

namespace E_CommerceLib.Controller
{
    public class CategoryController
    {

        public static IQueryable<Department> GetValidDepartment()
        {
            // Returns a deferred query, so the filter runs in the database when the result is
            // enumerated.
            return Repository.dbConnection.Department.Where(v => v.IsValid == true);
        }

        public static IQueryable<Department> GetDepartments()
        {
            return Repository.dbConnection.Department;
        }

        /// <summary>
        /// Walks upward from depId, adding each valid parent's name after the given name, then
        /// reverses the list. For example, with name "Phones", department 5 whose parent 2
        /// "Electronics" has no parent, the result is "Electronics--&gt;Phones".
        /// </summary>
        public static string GetDeparmentNameHierarchy(Int32 depId, string name)
        {
            List<string> departments = new List<string>();

            departments.Add(name);

            while (true)
            {
                var dep = CategoryController.GetDepartmetById(depId);
                // A missing or invalid starting department yields just the given name.
                if (dep == null) break;
                Department parentDep;

                if (dep.ParentDepartmentId != null)
                {
                    parentDep = CategoryController.GetParentDepartmetById(dep.ParentDepartmentId.Value);

                    if (parentDep != null)
                    {
                        departments.Add(parentDep.Name);
                        depId = parentDep.Id;
                    }
                    else
                    {
                        break;
                    }
                }

                // A top-level department ends the loop; otherwise depId has moved to the parent
                // for the next pass.
                if (dep.ParentDepartmentId == null)
                {
                    break;
                }
            }
            return string.Join("-->", departments.AsEnumerable().Reverse().ToList());
        }

        public static Department GetDepartmetById(Int32 departmentId)
        {
            return CategoryController.GetValidDepartment().Where(v => v.Id == departmentId).FirstOrDefault();
        }

        /// <summary>
        /// Runs the same valid-only query as GetDepartmetById.
        /// </summary>
        public static Department GetParentDepartmetById(Int32 parDepId)
        {
            return CategoryController.GetValidDepartment().Where(v => v.Id == parDepId).FirstOrDefault();
        }


        public static Int32 UpdateDepartment(MainDepartmentModel model)
        {
            try
            {
                var dbConnection = E_Commerce.Data.Repository.dbConnection;

                var department = dbConnection.Department.Where(v => v.Id == model.DepartmentId).FirstOrDefault();
                department.Name = model.DepartmentName;
                department.IsValid = model.IsValid;
                // A parent id of zero or less is stored as null, making the department top-level.
                if (model.ParentDepartmentId > 0)
                    department.ParentDepartmentId = model.ParentDepartmentId;
                else
                    department.ParentDepartmentId = null;
                dbConnection.SaveChanges();
                return department.Id;
            }
            catch(Exception ex) 
            {
                ex.Log("UpdateDepartment");
                // 0 signals failure to callers, since saved ids are taken from the database.
                return 0;
            }
        }

        public static Int32 AddDepartment(MainDepartmentModel model)
        {
            try
            {
                var dbConnection = E_Commerce.Data.Repository.dbConnection;
                var dep = new Department();
                dep.Name = model.DepartmentName;
                dep.IsValid = model.IsValid;
               
                if (model.ParentDepartmentId > 0)
                    dep.ParentDepartmentId = model.ParentDepartmentId;
                else
                    dep.ParentDepartmentId = null;
                // New departments always start with OrderNumber 1 and IsFake false.
                dep.OrderNumber = 1;
                dep.IsFake = false;
                
                dbConnection.Department.AddObject(dep);
                dbConnection.SaveChanges();
                // The Id is read after SaveChanges, once the database has assigned it.
                return dep.Id;
            }
            catch (Exception ex)
            {
                ex.Log("AddDepartment");
                return 0;
            }
        }


        /// <summary>
        /// Re-parents a department; ids not found are ignored, and errors are logged rather than
        /// thrown.
        /// </summary>
        public static void changeDepartmentHierarchy(int mainId, int parentId)
        {
            try
            {
                if (Repository.dbConnection.Department.Any(d => d.Id == mainId))
                {
                    var dbConnection = E_Commerce.Data.Repository.dbConnection;
                    var dep = dbConnection.Department.Where(d => d.Id == mainId).FirstOrDefault();
                    // parentId is assigned as given, with no conversion of zero to null as in the
                    // add and update methods.
                    dep.ParentDepartmentId = parentId;
                    dbConnection.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                ex.Log("changeDepartmentHierarchy");
            }
        }

   
    }
}
