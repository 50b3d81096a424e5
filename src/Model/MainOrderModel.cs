/*
 * Declares an empty order model class with no members.
 */
using E_Commerce.Data;
using E_CommerceLib.Controller;
using E_CommerceLib.Helper;

namespace E_CommerceLib.Model
{
    public class MainOrderModel
    {

    }
}
