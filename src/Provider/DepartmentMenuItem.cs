/*
 * Builds department menus as trees of DepartmentMenuItem objects from the department queries
 * inherited from MainDepartmentModel. GetMainDepartmentMenu pairs each top-level department with
 * its direct children. GetLeftMenuDepartment first walks from a given department up to its root,
 * records that path, and then recursively builds the subtree of every main department, marking the
 * path as active. Results are added to instance lists, so calling a method twice on one instance
 * appends the entries again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using E_Commerce.Data;
using E_CommerceLib.Model;
using E_CommerceLib.Helper;

namespace E_CommerceLib.Provider
{
    public class DepartmentMenuItem : MainDepartmentModel
    {
        /// <summary>
        /// Each key is a new one-element list holding a main department. List keys compare by
        /// reference, so every Add has its own key and never collides.
        /// </summary>
        public Dictionary<List<DepartmentMenuItem>, List<DepartmentMenuItem>> DepartmentList { get; set; }
        public List<DepartmentMenuItem> MenuDepartmenList { get; set; }
        public List<string> HierarchicalDepartmentId { get; set; }//hierarchik departmanId
        public bool IsMain { get; set; }
        public bool IsActive { get; set; }
        public DepartmentMenuItem()
        {
            DepartmentList = new Dictionary<List<DepartmentMenuItem>, List<DepartmentMenuItem>>();
            MenuDepartmenList = new List<DepartmentMenuItem>();
            HierarchicalDepartmentId = new List<string>();
        }
        public Dictionary<List<DepartmentMenuItem>, List<DepartmentMenuItem>> GetMainDepartmentMenu()
        {
            try
            {
                var query = GetValidDepartmentList();

                // Top-level departments are those with no parent, and IsFake ones are left out.
                // The child query below does not filter on IsFake.
                var mainMenuDepartments = (from d in query where d.ParentDepartmentId == null && !d.IsFake orderby d.OrderNumber, d.Name select d);//ana menü departmanları
                foreach (var mItem in mainMenuDepartments)
                {
                    var mainDepartment = new List<DepartmentMenuItem>();
                    mainDepartment.Add(new DepartmentMenuItem { DepartmentId = mItem.Id, DepartmentName = mItem.Name });
                    var subDepartment = new List<DepartmentMenuItem>();
                    foreach (var sm in from d in GetValidDepartmentList() where d.ParentDepartmentId == mItem.Id orderby d.OrderNumber, d.Name select d)
                    {
                        var md = new DepartmentMenuItem { DepartmentId = sm.Id, DepartmentName = sm.Name };
                        subDepartment.Add(md);
                    }
                    DepartmentList.Add(mainDepartment, subDepartment);
                }
            }
            catch(Exception exc)
            {
                // On failure the error is logged, and whatever entries were added before it are
                // still returned.
                exc.Log("GetMainDepartmentMenu-DepartmentMenuItem");
            }
            return DepartmentList;
        }
        public List<DepartmentMenuItem> GetLeftMenuDepartment(int Id)
        {
            var departments = (from d in base.GetValidMainDepartmentList() where !d.IsFake orderby d.OrderNumber, d.Name select d).ToList();
            // This call must run before the loop, because it fills HierarchicalDepartmentId, which
            // SetLeftMenu reads to mark active sub departments.
            MainDepartmentId = GetMainDepartmentId(Id);
            foreach (var department in departments)
            {
                var item = new DepartmentMenuItem { DepartmentId = department.Id, DepartmentName = department.Name, IsMain = true, IsActive=department.Id==MainDepartmentId, MenuDepartmenList = SetLeftMenu(department.Id,IsActive) };
                MenuDepartmenList.Add(item);
            }
            
            return MenuDepartmenList;
        }
        private List<DepartmentMenuItem> SetLeftMenu(int Id,bool IsActive)
        {
            var subDepartmentMenu = new List<DepartmentMenuItem>();
            var subDepartments = base.GetSubDepartmentByMainDepartmentList(Id).ToList();

            // A department with no sub departments ends the recursion with an empty list.
            if (subDepartments.Count() > 0)
            {
                foreach (var department in subDepartments)
                {
                    // A sub department is marked active when its id appears in the path recorded
                    // by GetMainDepartmentId.
                    var item = new DepartmentMenuItem { DepartmentId = department.Id, DepartmentName = department.Name, IsMain=false, IsActive=HierarchicalDepartmentId.Contains(department.Id.ToString()), MenuDepartmenList = SetLeftMenu(department.Id,IsActive) };
                    subDepartmentMenu.Add(item);
                }
            }
            return subDepartmentMenu;
        }
        private int GetMainDepartmentId(int Id)
        {
            // Example: for Id 7, whose parent is 3 and whose grandparent is the root 1, the list
            // becomes "7", "7", "3" and 1 is returned. The root id is added only when Id is itself
            // a root.
            HierarchicalDepartmentId.Add(Id.ToString());
            var department = base.GetMainDepartmentById(Id);

            while (department.ParentDepartmentId!=null)
            {
                HierarchicalDepartmentId.Add(department.Id.ToString());
                department = base.GetMainDepartmentById(department.ParentDepartmentId.Value);
            }
            return department.Id;//geldiğimiz son depart. döndüreceğiz.
        }
    }
}
